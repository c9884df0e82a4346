/*
 * Lists supported tree files gathered from the project folder and the system temp directory.
 * PopulateTrees joins two file listings, keeps the names that end in a supported extension, and
 * starts one task per file that loads it through ProviderDB and adds it with AddTree. The scan
 * waits until all tasks finish or the token is cancelled. Filters and grouping match the folder
 * view, and every activation reloads the list.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using FTM.UI.PlanModule.SearchManager.DbInfoReader;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel;
using Microsoft.Practices.CompositeUI;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.Views
{
    /// <summary>
    /// Model for TreeFoldersPanel
    /// </summary>
    public class FtmImportViewModel : TreesViewModelBase
    {
        #region public fields
        #region Trees
        /// <summary>
        /// Checked with case-insensitive EndsWith rather than a set lookup, so entries need not be
        /// lower case.
        /// </summary>
        private readonly string[] _extensionsToSearch = Utils.LocalSupportedExtensions.ToArray();
        #endregion
        #endregion

        /// <summary>
        /// Initializes the FtmImportViewModel object. 
        /// </summary>
        public FtmImportViewModel(WorkItem workItem) : base(workItem, false)
        {
            Header = Shared.GlobalStrings.AllTreesLabel;
        }

        /// <summary>
        /// Scan the project folder for .ftm files and add their details to the shortlist
        /// </summary>
        protected override async Task PopulateTrees(CancellationToken cancellationToken)
        {
            var treeVaultOnFlagOnlyForOriginalTree = TryGetExistingOriginalTvTreePath(out var originalTvTreePath);

            // fill full path list
            var filePath = Utils.FullDirList(new System.IO.DirectoryInfo(Shared.Settings.Default.ProjectFolder), "*.*", cancellationToken);
            // The project folder is listed twice, once through FullDirList and once here alongside
            // the system temp directory, and the two results are concatenated before filtering.
            var finalTrees = Utils.GetAllFilesParallel("*.*",
                new[] { Shared.Settings.Default.ProjectFolder, Shared.FileUtils.SystemTempDirectory }, cancellationToken);
            // filter and add tree to store
            // to guaranty that all children trees will be added we wait next embracing task 
            // and to get exception from sub-task we'll wait it explicitly
            var addTreeSubTasks = filePath.Concat(finalTrees).Where(filename => !string.IsNullOrEmpty(filename) && _extensionsToSearch.Any(x => filename.EndsWith(x, System.StringComparison.OrdinalIgnoreCase)))
                .Select(item =>
                {
                    // The Select is lazy, so tasks start only when Task.WhenAll enumerates it, and
                    // a cancellation here stops further tasks from being created; nothing in this
                    // method catches an UnauthorizedAccessException.
                    cancellationToken.ThrowIfCancellationRequested();
                    return Task.Run(async () =>
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        var treeInfo = await new ProviderDB().LoadDtoFamilyTree(item, cancellationToken);
                        // A null result skips the file without adding anything.
                        if (treeInfo == null)
                            return;
                        await AddTree(treeInfo, treeVaultOnFlagOnlyForOriginalTree, originalTvTreePath, cancellationToken);
                    }, cancellationToken);
                });
            cancellationToken.ThrowIfCancellationRequested();
            // Completes when all loads finish or the token is cancelled; WhenAny does not rethrow,
            // so an exception from an individual load is not raised from this await.
            await Task.WhenAny(Task.WhenAll(addTreeSubTasks), Task.Delay(System.Threading.Timeout.Infinite, cancellationToken));
        }

        /// <summary>
        /// Sets the collection view group descriptions.
        /// </summary>
        /// <param name="view">The view.</param>
        protected override void UpdateGrouping(System.ComponentModel.ICollectionView view)
        {
            view.GroupDescriptions.Add(new PropertyGroupDescription("GroupingLabel"));
        }

        protected override ObservableCollection<TreeFilterViewModel> InitializeFilterCollection()
        {
            return new ObservableCollection<TreeFilterViewModel>
            {
                new TreeFilterViewModel(TreeFilters.All),
                new TreeFilterViewModel(TreeFilters.Ftm),
                new TreeFilterViewModel(TreeFilters.Gedcom),
                new TreeFilterViewModel(TreeFilters.AncestryLinked),
                new TreeFilterViewModel(TreeFilters.TreeVaultLinked),
                new TreeFilterViewModel(TreeFilters.Backups),
            };
        }

        public override void OnActivated()
        {
            // Rescans on every activation, before the base activation runs.
            Reload();
            base.OnActivated();
        }
    }
}
