/*
 * Bundles everything a tree download needs. The caller supplies the owner window, root person id,
 * generation counts and project location. FamilySearchPanelService.DownloadTree fills in the
 * search service, message box service, sync manager and data manager just before handing it over.
 */
using System.Windows.Forms;

using FTM.Shared.Controls.ResearchService;
using FTM.UI.Common;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.FamilySearchPanel
{
    public class TreeDownloaderArgs
    {
        public IWin32Window Parent { get; set; }
        public IFamilySearchService FamilySearchService { get; set; }
        public FTM.UI.Common.Services.IFTMMessageBoxService MessageBoxService { get; set; }
        public string RootId { get; set; }
        // The number of generations to search through
        public int NumberOfAncestorGenerations { get; set; }
        public int NumberOfDescendantGenerations { get; set; }
        // The number of generations of descendants to include
        public int GenerationsOfDescendantsToInclude { get; set; }
        public string ProjectLocationText { get; set; }
        public FTM.Sync.Manager.SyncManager SyncManager { get; set; }
        public FTM.Data.DataManager DbManager { get; set; }
    }
}
