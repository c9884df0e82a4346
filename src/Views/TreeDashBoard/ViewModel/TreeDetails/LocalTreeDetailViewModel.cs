/*
 * Detail view model for a tree file on disk. It builds the statistics panel and the info panel
 * from a local tree model, and can swap both for a newer model. The constructor and Update build a
 * fresh LocalTreeStatistic and LocalTreeInfo in the same way. The grouping label and sort number
 * split local trees into current-version documents, older documents, backups and GEDCOM files. The
 * model is kept in this class as well as in the base class, so that fields only local models have
 * can be read.
 */
using System.Windows;
using FTM.UI.PlanModule.SearchManager;
using FTM.UI.PlanModule.SearchManager.Interfaces;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeInfo;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeStatistic;
using FTM.Shared;
using FTM.UI.PlanModule.Properties;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeDetails
{
    public class LocalTreeDetailViewModel : TreeDetailsViewModelBase
    {       
        private ILocalTreeInfoModel _modelBase;

        public LocalTreeDetailViewModel(ILocalTreeInfoModel modelBase)
            :base(modelBase)
        {
            _modelBase = modelBase;

            var localTreeStatistic = new LocalTreeStatistic
            {
                PeopleInTree = modelBase.PasswordProtected ? (uint?)null : modelBase.PeopleCount,
                MediasInTree = modelBase.PasswordProtected ? (uint?)null : modelBase.MediaCount,
                Size = modelBase.Length,
                TreeStatisticVisibility = modelBase.FtmVersion == FTMFileVersion.None ? Visibility.Collapsed : Visibility.Visible
            };

            TreeStatistic = localTreeStatistic;

            var localTreeInfo = new LocalTreeInfo(modelBase);
            TreeInfo =localTreeInfo;
        }

        /// <summary>
        /// Only a local model rebuilds the panels and replaces the local field. Any model is still
        /// passed to the base class, which stores it and raises a change for all properties.
        /// </summary>
        public override void Update(ITreeInfoModelBase modelBase)
        {
            if (modelBase is ILocalTreeInfoModel localTreeInfoModel)
            {
                _modelBase = localTreeInfoModel;

                var localTreeStatistic = new LocalTreeStatistic
                {
                    PeopleInTree = _modelBase.PasswordProtected ? (uint?)null : localTreeInfoModel.PeopleCount,
                    MediasInTree = _modelBase.PasswordProtected ? (uint?)null : localTreeInfoModel.MediaCount,
                    Size = localTreeInfoModel.Length,
                    TreeStatisticVisibility = localTreeInfoModel.FtmVersion == FTMFileVersion.None ? Visibility.Collapsed : Visibility.Visible
                };

                TreeStatistic = localTreeStatistic;

                var localTreeInfo = new LocalTreeInfo(localTreeInfoModel);
                TreeInfo = localTreeInfo;
            }
          
            // Runs last, after the new TreeStatistic and TreeInfo are assigned. Those
            // auto-properties raise nothing themselves, so the change raised here is what
            // announces them.
            base.Update(modelBase);
        }

        public long Length
        {
            get { return _modelBase?.Length ?? 0; }
        }

        public string TreeFilePath
        {
            get { return _modelBase?.FilePath; }
        }

        public string TreeVaultSyncID
        {
            get { return _modelBase?.TreeVaultSyncID; }
        }

        public string VersionMergedToTreeVault
        {
            get { return _modelBase?.VersionMergedToTreeVault; }
        }

		public FTMFileVersion FtmVersion
		{
			get { return _modelBase.FtmVersion; }
		}
        public override bool IsPasswordProtected
        {
            get { return _modelBase.PasswordProtected; }
        }
        public bool IsBackup
        {
            // False when no model is held.
            get { return _modelBase?.Group == LocalTreeGroup.Backup; }
        }
        
        /// <summary>
        /// Orders the groups as follows: current-version documents 0, older documents 1, backups 2,
        /// GEDCOM 3, anything else -1. For example, a Document tree whose version is not FTM2019
        /// gets 1, so it follows the current-version trees.
        /// </summary>
        public override int GroupingSortNumber
        {
            get
            {
                switch (_modelBase.Group)
                {
                    case LocalTreeGroup.Document:
                        {
                            return _modelBase.FtmVersion != FTMFileVersion.FTM2019 ? 1 : 0;
                        }
                    case LocalTreeGroup.Backup:
                        {
                            return 2;
                        }
                    case LocalTreeGroup.Gedcom:
                        {
                            return 3;
                        }
					default:
		                {
			                // Unlisted groups sort ahead of all others.
			                return -1;
		                }
                }
            }
        }

        /// <summary>
        /// Follows the same split as GroupingSortNumber, with an empty label for groups that are
        /// not listed.
        /// </summary>
        public override string GroupingLabel
        {
            get
            {
                switch (_modelBase.Group)
                {
                    case LocalTreeGroup.Document:
                        {
                            return _modelBase.FtmVersion != FTMFileVersion.FTM2019
                                ? Resources.OlderFtmVersionTrees
                                : Resources.CurrentFtmVersionTrees;
                        }
                    case LocalTreeGroup.Gedcom:
                        {
                            return GlobalStrings.GEDCOM;
                        }
                    case LocalTreeGroup.Backup:
                        {
                            return Resources.Backups;
                        }
                }

                return string.Empty;
            }
        }
    }
}
