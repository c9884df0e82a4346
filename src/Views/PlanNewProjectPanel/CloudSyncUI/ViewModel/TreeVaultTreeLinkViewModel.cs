/*
 * Finds the local tree files that are linked to one cloud sync document at the version currently
 * merged into it, and lets the user open one of them, pick a file by hand, or go back. LoadData
 * stores the sync ID that every later lookup uses. The PopulateTrees override reads the document's
 * current version, scans the project folder and the system temp directory, and passes each
 * matching tree to AddTree. The three commands each set IsOpened to false, cancel loading, and
 * report their result through the callback given to the constructor.
 */
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using Sync.SMK.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FTM.Shared;
using FTM.Shared.ViewModels;
using FTM.UI.PlanModule.SearchManager.DbInfoReader;
using FTM.UI.PlanModule.SearchManager.Interfaces;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeDetails;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.Views;
using Sync.SMK;
using Sync.SMK.FTMCloud.Model;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel
{
    public class TreeVaultTreeLinkViewModel : TreesViewModelBase
    {
        /// <summary>
        /// Holds the lower-cased project extension, and each found path's extension is lower-cased
        /// before lookup, so a file with an upper-case extension still matches.
        /// </summary>
        private readonly HashSet<string> _extensionsToSearch = new HashSet<string>(new[] { GlobalStrings.FTMProjectExtension.ToLowerInvariant() });

        /// <summary>
        /// Receives the outcome of every command: a chosen tree path, null, or string.Empty from
        /// Back.
        /// </summary>
        private Action<string> _callBack;
        /// <summary>
        /// Set only by LoadData, and read by both version lookups and every
        /// CheckTreeAndLoadFileInfo call.
        /// </summary>
        private string CurrentTreeVaultSyncID { get; set; }

        private bool IsTreeBrowser { get; }

        public TreeVaultTreeLinkViewModel(WorkItem workItem, Action<string> callBack, bool isTreeBrowser) : base(workItem, false)
        {
            _callBack = callBack;
            Header = "Search for Original FTM trees";
            // When true, FindManuallyExecute calls HideTreeView before it checks the chosen file.
            IsTreeBrowser = isTreeBrowser;
        }

        public void LoadData(string SyncId)
        {
            // An empty or null ID returns early, so the previous ID and list stay in place.
            if (string.IsNullOrEmpty(SyncId)) return;
            CurrentTreeVaultSyncID = SyncId;
            Reload();
        }

        /// <summary>
        /// Stored through the base class's keyed Get/Set, and each command sets it to false.
        /// </summary>
        public bool IsOpened
        {
            get { return Get<bool>("IsOpened"); }
            set { Set(value, "IsOpened"); }
        }

        protected override async Task PopulateTrees(CancellationToken cancellationToken)
        {
            var cloudService = WorkItem.RootWorkItem.Services.Get<ICloudSyncService>();
            string currentTreeVersionMergedToTreeVault = null;
            // The do-while makes at most three attempts with no pause: after each failure the
            // counter goes 1, 2, 3, and at 3 the loop stops. Any exception counts as a failed
            // attempt, including the null await when the cloud service is missing.
            var tryCounter = 0;
            do
            {
                try
                {
                    SyncStatusResponse response = await cloudService?.Documents.GetDocument(CurrentTreeVaultSyncID)
                                                         .GetSyncStatus(TimeSpan.Zero, cancellationToken);
                    currentTreeVersionMergedToTreeVault = response.Version;
                }
                catch 
                {
                }
            } while (currentTreeVersionMergedToTreeVault == null && ++tryCounter < 3);

            // Without a version no file can match, so the list is left unfilled.
            if (currentTreeVersionMergedToTreeVault == null) return;

            var localTreePath = Settings.Default.ProjectFolder;
            // The flag and the out path are computed once and passed unchanged to every AddTree
            // call.
            var treeVaultOnFlagOnlyForOriginalTree = TryGetExistingOriginalTvTreePath(out var originalTvTreePath);
            
            // Both queries are lazy, so no directory scan runs and no task starts until
            // Task.WhenAll enumerates the concatenation. The project folder is searched by both
            // queries.
            var currentTreePathsInSyncData = Utils.FullDirList(new DirectoryInfo(localTreePath), 
                "*" + GlobalStrings.FTMProjectExtension, cancellationToken)
                .Where(treeFilePath => !string.IsNullOrEmpty(treeFilePath) && _extensionsToSearch.Contains(Path.GetExtension(treeFilePath).ToLower()))
                .Select(treeFilePath => Task.Run(async () =>
                {
                    // When cancellation is requested the task ends as cancelled; the resulting
                    // exception from Task.WhenAll is caught below.
                    cancellationToken.ThrowIfCancellationRequested();
                    // open db and get treevaultid property and tree version
                    var treeInfo = await CheckTreeAndLoadFileInfo(treeFilePath, CurrentTreeVaultSyncID, currentTreeVersionMergedToTreeVault, cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    if (treeInfo != null)
                    {
                        // Failures are swallowed one tree at a time, so one bad file does not stop
                        // the others from being added.
                        try
                        {
                            await AddTree(treeInfo, treeVaultOnFlagOnlyForOriginalTree, originalTvTreePath, cancellationToken);
                        }
                        catch
                        {
                        }
                    }
                }, cancellationToken));

            // This second query also searches the system temp directory, in addition to the
            // project folder.
            var allOpenedTreePaths = Utils.GetAllFilesParallel("*" + GlobalStrings.FTMProjectExtension, new[] { localTreePath, FileUtils.SystemTempDirectory }, cancellationToken)
                .Where(treeFilePath => !string.IsNullOrEmpty(treeFilePath) && _extensionsToSearch.Contains(Path.GetExtension(treeFilePath).ToLower()))
                .Select(treeFilePath => Task.Run(async () =>
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // open db and get treevaultid property and tree version
                    var treeInfo = await CheckTreeAndLoadFileInfo(treeFilePath, CurrentTreeVaultSyncID, currentTreeVersionMergedToTreeVault, cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    if (treeInfo != null)
                    {
                        try
                        {
                            await AddTree(treeInfo, treeVaultOnFlagOnlyForOriginalTree, originalTvTreePath, cancellationToken);
                        }
                        catch{}
                    }
                }, cancellationToken));

            try
            {
                // Waiting on both sets together means one cancelled or faulted task does not end
                // the scan early for the rest; their exceptions are discarded.
                await Task.WhenAll(currentTreePathsInSyncData.Concat(allOpenedTreePaths));
            }
            catch
            {
            }
        }

        #region Back Command

        public RelayCommand BackCommand
        {
            get { return Get<RelayCommand>("BackCommand") ?? CreateCommand(BackExecute, "BackCommand"); }
        }

        /// <summary>
        /// This is async void, so exceptions cannot reach the caller. The callback runs 200 ms
        /// after loading is cancelled and receives string.Empty rather than a path.
        /// </summary>
        private async void BackExecute()
        {
            IsOpened = false;
            CancelLoading();
            await Task.Delay(200);
            _callBack?.Invoke(string.Empty);
        }

        #endregion

        #region Navigate Command

        public RelayCommand LinkAndOpenCommand
        {
            get
            {
                // The command can run only while an item is selected; OnSelectedItemChanged
                // re-queries this condition.
                return Get<RelayCommand>("LinkAndOpenCommand")
                    ?? CreateCommand(LinkAndOpenExecute, () => SelectedItem != null, "LinkAndOpenCommand");
            }
        }

        private void LinkAndOpenExecute()
        {
            IsOpened = false;
            CancelLoading();
            // If the selection is not a LocalTreeDetailViewModel, the callback receives null.
            _callBack?.Invoke((SelectedItem as LocalTreeDetailViewModel)?.TreeFilePath);
        }

        #endregion

        #region FindManually Command

        public RelayCommand FindManuallyCommand
        {
            get
            {
                return Get<RelayCommand>("FindManuallyCommand")
                    ?? CreateCommand(FindManuallyExecute, "FindManuallyCommand");
            }
        }

        private async void FindManuallyExecute()
        {
            // Stops the background scan before the dialog opens; the Reload below restarts it if
            // no file is chosen.
            CancelLoading();
            var cloudService = WorkItem.RootWorkItem.Services.Get<ICloudSyncService>();
            string currentTreeVersionMergedToTreeVault = null;
            var tryCounter = 0;
            do
            {
                try
                {
                    // This version lookup is the same three-attempt loop as in PopulateTrees, but
                    // it passes no cancellation token.
                    SyncStatusResponse response = await cloudService?.Documents.GetDocument(CurrentTreeVaultSyncID)
                                                         .GetSyncStatus(TimeSpan.Zero);
                    currentTreeVersionMergedToTreeVault = response.Version;
                }
                catch
                {
                }
            } while (currentTreeVersionMergedToTreeVault == null && ++tryCounter < 3);

            if (currentTreeVersionMergedToTreeVault == null) return;

            try
            {
                var wiChooseFile = WorkItem.WorkItems.AddNew<ControlledWorkItem<ChooseFileController>>();
                try
                {
                    // The file filter is cleared before Run. The chosen path, if any, is read back
                    // from the same State bag.
                    wiChooseFile.State["Plan_FileFilter"] = null;
                    wiChooseFile.Controller.Run();
                    if (wiChooseFile.State["Plan_Filename"] is string treeFilePath)
                    {
                        if (IsTreeBrowser)
                        {
                            HideTreeView();
                        }
                        var treeInfo = await CheckTreeAndLoadFileInfo(treeFilePath, CurrentTreeVaultSyncID,
                            currentTreeVersionMergedToTreeVault, CancellationToken.None);
                        IsOpened = false;
                        // A file that is linked at the current version goes to the callback. Any
                        // other file is handed to the global OpenFtmFile event with the flag
                        // false.
                        if (treeInfo != null)
                        {
                            _callBack?.Invoke(treeFilePath);
                        }
                        else
                        {
                            WorkItem.EventTopics["OpenFtmFile"].Fire(null,
                                new EventArgs<Tuple<string, bool>>(new Tuple<string, bool>(treeFilePath, false)), WorkItem,
                                PublicationScope.Global);
                        }
                    }
                    else
                    {
                        Reload();
                    }
                }
                finally
                {
                    // The chooser work item is terminated even when validation or the callback
                    // throws.
                    wiChooseFile.Terminate();
                }
            }
            catch (Exception x) when (HttpApiExceptionExtension.Contains<OperationCanceledException>(x)) { }
            catch (Exception){ }
        }

        /// <summary>
        /// Returns the loaded tree only when both its stored sync ID and its merged version equal
        /// the requested ones, ignoring case. For example, a stored ID "ABC" matches a requested
        /// "abc". A file that fails to load gives null properties and is rejected by the first
        /// test.
        /// </summary>
        private async Task<ILocalTreeInfoModel> CheckTreeAndLoadFileInfo(string treeFilePath, string treeVaultSyncID,
            string treeVersionMergedToTreeVault, CancellationToken ct)
        {
            var treeInfo = await new ProviderDB().LoadDtoFamilyTree(treeFilePath, ct);
            var existingTreeVaultSyncId =  treeInfo?.TreeVaultSyncID;
            var existingVersionMergedToTreeVault = treeInfo?.VersionMergedToTreeVault;
            if (string.IsNullOrEmpty(existingTreeVaultSyncId) ||
                !existingTreeVaultSyncId.Equals(treeVaultSyncID, StringComparison.OrdinalIgnoreCase))
                return null;
            if (string.IsNullOrEmpty(existingVersionMergedToTreeVault) ||
                !existingVersionMergedToTreeVault.Equals(treeVersionMergedToTreeVault, StringComparison.OrdinalIgnoreCase))
                return null;
            return treeInfo;
        }

        #endregion

        protected override void UpdateGrouping(ICollectionView view)
        {
            // Clears any grouping, so trees are shown as one flat list.
            view.GroupDescriptions.Clear();
        }

        protected override void OnSelectedItemChanged()
        {
            base.OnSelectedItemChanged();
            // Keeps LinkAndOpenCommand's enabled state in step with the selection.
            LinkAndOpenCommand.RaiseCanExecuteChanged();
        }

        protected override ObservableCollection<TreeFilterViewModel> InitializeFilterCollection()
        {
            // Offers only the All filter, so the user cannot narrow the list further.
            return new ObservableCollection<TreeFilterViewModel>
            {
                new TreeFilterViewModel(TreeFilters.All)
            };
        }

        protected override bool CollectionViewFilter_Default(TreeFilters currentFilter, LocalTreeDetailViewModel treeDetails)
        {
            // Backup copies are hidden before the base filter is consulted.
            if (treeDetails.IsBackup) return false;
            return base.CollectionViewFilter_Default(currentFilter, treeDetails);
        }

    }
}
