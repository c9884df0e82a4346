/*
 * Info panel for a local tree file. It turns the model's sync and link flags into status strings
 * and decides which sections are visible. Each status text treats a missing model like an unset
 * flag, so the not-synced or not-linked text is shown.
 */
using System.Windows;
using FTM.Shared;
using FTM.Shared.Interfaces;
using FTM.UI.PlanModule.SearchManager;
using FTM.UI.PlanModule.SearchManager.Interfaces;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeInfo
{
    public class LocalTreeInfo : TreeInfoBase
    { 		
		private readonly ILocalTreeInfoModel _modelBase;

        public LocalTreeInfo(ILocalTreeInfoModel modelBase) : base(modelBase)
        {
            _modelBase = modelBase;
        }

        public string TreeFilePath
        {
            get { return _modelBase.FilePath; }
        }

        /// <summary>
        /// A null model reads as not in sync.
        /// </summary>
        public bool AncestryInSync
        {
            get { return _modelBase?.AncestryInSync ?? false; }
        }

        public string AncestryTreeName
        {
            get { return _modelBase.AncestryTreeName; }
        }

		public int AncestryTreeId
		{
			get { return _modelBase.AncestryTreeId; }
		}

		public string AncestryStatusText
        {
            get { return !(_modelBase?.AncestryInSync ?? false) ? GlobalStrings.AncestryStatusNotInSync : GlobalStrings.AncestryStatusInSync; }
        }

        public string FamilySearchStatusText
        {
            get { return !(_modelBase?.FamilySearchLinked ?? false) ? GlobalStrings.FamilySearchStatusNotLinked : GlobalStrings.FamilySearchStatusLinked; }
        }

        public string TreeVaultStatusText
        {
            get { return !(_modelBase?.TreeVaultOn ?? false) ? GlobalStrings.TreeVaultStatusNotLinked : GlobalStrings.TreeVaultStatusLinked; }
        }

        public bool TreeVaultStatus
        {
            get { return _modelBase?.TreeVaultOn ?? false; }
        }

        public Visibility TreeStatisticVisibility
        {
            get
            {
                // Collapsed only when all three conditions hold: the old non-SQL format, no home
                // person recorded, and no password. For example, an old non-SQL file that has a
                // home person stays visible.
                if (
                    _modelBase?.FtmVersion == FTMFileVersion.OLD_NONSQLVERSION
                    && string.IsNullOrEmpty(_modelBase.PersonHome)
                    && !_modelBase.PasswordProtected)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility TreeSyncInfoVisibility
        {
            // Sync details are hidden only for GEDCOM files not made by FTM.
            get { return _modelBase.FtmVersion != FTMFileVersion.NONFTM_GEDCOM ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool IsBackup
        {
            get { return _modelBase.Group == LocalTreeGroup.Backup; }
        }

        public bool IsGedcom
        {
            get { return _modelBase.Group == LocalTreeGroup.Gedcom; }
        }
    }
}
