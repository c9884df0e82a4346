/*
 * Lists the trees from the most-recently-used file list as a dashboard tab, sorted with the newest
 * modification first. The constructor subscribes to the FileMruChanged topic, so any change to
 * that list triggers Reload, including the removal that OpenFile publishes when a file has
 * vanished. Activating the tab also reloads. Each reload runs PopulateTrees, which reads every
 * listed file on the thread pool and passes each loaded tree to AddTree.
 */
using FTM.Shared;
using FTM.UI.PlanModule.SearchManager;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeInfo;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.Views
{
    public class RecentTreesViewModel : TreesViewModelBase
    {
        private readonly WorkItem _workItem;
        public RecentTreesViewModel(WorkItem workItem)
            : base(workItem, useEditDistanceForSort: false)
        {
            Header = GlobalStrings.RecentTrees;

            _workItem = workItem;
            // The handler is named by a string and runs on the UI thread, so renaming
            // HandleMruChanged breaks the subscription without a compile error.
            _workItem.EventTopics["FileMruChanged"].AddSubscription(this, "HandleMruChanged", _workItem, ThreadOption.UserInterface);

            IsSortAscending = false;
            SortBySelected = SortByOptions.ModificationDate;
        }

        public void HandleMruChanged(object sender, EventArgs args)
        {
            Reload();
        }

        protected override async Task PopulateTrees(CancellationToken cancellationToken)
        {
            string originalTvTreePath;
            var treeVaultOnFlagOnlyForOriginalTree = TryGetExistingOriginalTvTreePath(out originalTvTreePath);
            var tasks = Settings.Default.MRU.Select(item =>
                Task.Run(async () =>
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // Entries whose file is gone are skipped silently here; they are only removed
                    // from the list when OpenFile is asked to open one.
                    if (!File.Exists(item.Filename))
                    {
                        return;
                    }
                
                    var local = await new SearchManager.DbInfoReader.ProviderDB().LoadDtoFamilyTree(item.Filename, cancellationToken);
                    
                    cancellationToken.ThrowIfCancellationRequested();
                    if (local == null)
                    {
                        return;
                    }
                    
                    await AddTree(local, treeVaultOnFlagOnlyForOriginalTree, originalTvTreePath, cancellationToken);
                }, cancellationToken));

            cancellationToken.ThrowIfCancellationRequested();
            // The delay never ends on its own and completes only when the token is cancelled.
            // WhenAny therefore returns after every load finishes, or as soon as loading is
            // cancelled, without rethrowing either task's exception. Loads still in flight may
            // keep running in the background.
            await Task.WhenAny(Task.WhenAll(tasks), Task.Delay(Timeout.Infinite, cancellationToken));
        }

        protected override void OpenFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                MessageBox.Show(string.Format(GlobalStrings.PlanOpenDB_FileDoesNotExist, filePath),
                    GlobalStrings.PlanOpenDB_FileDoesNotExistTitle, MessageBoxButtons.OK);

                // Removing the entry and firing FileMruChanged globally makes this view reload
                // through HandleMruChanged, so the missing tree disappears from the list.
                var mruItem = Settings.Default.MRU.Find(filePath);
                Settings.Default.MRU.Remove(mruItem);
                _workItem.EventTopics["FileMruChanged"].Fire(this, EventArgs.Empty,
                    _workItem, PublicationScope.Global);
            }
            else
            {
                base.OpenFile(filePath);
            }
        }

        protected override ObservableCollection<TreeFilterViewModel> InitializeFilterCollection()
        {
            return new ObservableCollection<TreeFilterViewModel>
            {
                new TreeFilterViewModel(TreeFilters.All),
                new TreeFilterViewModel(TreeFilters.Ftm),
                new TreeFilterViewModel(TreeFilters.AncestryLinked),
                new TreeFilterViewModel(TreeFilters.TreeVaultLinked)
            };
        }

        public override void OnActivated()
        {
            // Reloads before base activation so the recent-files list is re-read each time the tab
            // is shown.
            Reload();
            base.OnActivated();
        }
    }
}
