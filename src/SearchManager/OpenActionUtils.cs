using System.IO;
using System.Linq;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel;

namespace FTM.UI.PlanModule.SearchManager
{
    /// <summary>
    /// Tells what to do with a file the user picks, by its kind.
    /// </summary>
    public static class OpenActionUtils
    {
        /// <summary>
        /// Open for a tree file (.ftm, .ftmm), Restore for a backup (.ftmb, .ftmd), Import for any
        /// other file (GEDCOM, older or other programs' files).
        /// </summary>
        public static OpenAction GetOpenActionForFile(string path)
        {
            var extension = Path.GetExtension(path ?? string.Empty).ToLowerInvariant();
            if (Utils.DocumentExtensions.Contains(extension))
                return OpenAction.Open;
            if (Utils.BackupExtensions.Contains(extension))
                return OpenAction.Restore;
            return OpenAction.Import;
        }
    }
}
