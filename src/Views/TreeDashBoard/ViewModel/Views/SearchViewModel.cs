/*
 * Searches for trees matching a text and shows the hits as a grouped, filterable dashboard tab.
 * StartSearch stores the text and reloads. PopulateTrees then drives an event-based SearchManager
 * and adds each found tree together with its edit distance from the search text, so the base class
 * can rank by closeness. Selecting a TreeVault tree exposes the backup view model.
 * FindFtmTreeCommand cancels loading before asking listeners to look for a TreeVault tree.
 */
using FTM.Shared;
using FTM.Shared.ViewModels;
using FTM.Shared.Services;
using FTM.Sync.Manager;
using FTM.UI.PlanModule.SearchManager;
using FTM.UI.PlanModule.SearchManager.Interfaces;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeDetails;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeInfo;
using Microsoft.Practices.CompositeUI;
using Sync.SMK;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using MyFamily.Shared.Extensions;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.Views
{
    public class SearchViewModel : TreesViewModelBase
    {
        private readonly WorkItem _workItem;
        public event Action FindTreeVaultTreeRequested;
        /// <summary>
        /// Stays empty until StartSearch runs, so a reload before any search passes an empty string
        /// to the search manager.
        /// </summary>
        private string _searchText = string.Empty;
        public SearchViewModel(WorkItem workItem)
            : base(workItem, true)
        {
            _workItem = workItem;
            Header = string.Format(GlobalStrings.SearchTreeHeader, string.Empty);
        }

        public void StartSearch(string searchText)
        {
            UpdateSort();
            Header = string.Format(GlobalStrings.SearchTreeHeader, searchText);
            _searchText = searchText;
            Reload();
        }

        protected override Task PopulateTrees(CancellationToken cancellationToken)
        {
            // Bridges the manager's events to the Task the base class awaits; that task completes
            // only when SearchFinished fires.
            var tcs = new TaskCompletionSource<bool>();
            var syncService = _workItem.RootWorkItem.Services.Get<ICloudSyncService>();
            var syncManager = (SyncManager)_workItem.RootWorkItem.Services.Get<ISyncService>(true);
            var searchManager = new SearchManager.SearchManager(syncManager, syncService);
            
            string originalTvTreePath;
            var treeVaultOnFlagOnlyForOriginalTree = TryGetExistingOriginalTvTreePath(out originalTvTreePath);
          
            EventHandler<EventArgs<ITreeInfoModelBase>> onFoundSomething = async (sender, args) =>
            {
                try
                {
                    // A smaller distance means the tree name is closer to the search text; the
                    // value travels with the tree into AddTree.
                    var editDistance = _searchText.EditDistanceLevenshtein(args.Data.TreeName);
                    // Local trees take the overload that also applies the TreeVault flag and path
                    // of the original tree.
                    if (args.Data is ILocalTreeInfoModel local)
                    {
                        await AddTree(local, treeVaultOnFlagOnlyForOriginalTree, originalTvTreePath, cancellationToken, editDistance);
                    }
                    else
                    {
                        await AddTree(args.Data, cancellationToken, editDistance);
                    }
                }
                catch (OperationCanceledException)
                {
                }
            };

            // Declared before it is assigned so the lambda can refer to itself when unsubscribing.
            EventHandler onSearchFinished = null;
            onSearchFinished = (sender, args) =>
            {
                tcs.SetResult(true);
                searchManager.FoundSomething -= onFoundSomething;
                searchManager.SearchFinished -= onSearchFinished;
            };

            // Both handlers are attached before StartSearch, so no result or completion event
            // raised during that call is missed.
            searchManager.FoundSomething += onFoundSomething;
            searchManager.SearchFinished += onSearchFinished;
            searchManager.StartSearch(_searchText, cancellationToken);
            return tcs.Task;
        }

        protected override void UpdateGrouping(ICollectionView view)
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
                new TreeFilterViewModel(TreeFilters.Backups)
            };
        }

        public override TreeDetailsViewModelBase SelectedItem
        {
            get { return base.SelectedItem; }
            set
            {
                var vm = value as TreeVaultTreeDetailViewModel;
                // Only a TreeVault detail view whose tree info is a TreeVaultTreeInfo gets the
                // backup model. The as-cast leaves it null if the registered backup manager is not
                // a NewBackupVM.
                if (vm?.TreeInfo is TreeVaultTreeInfo)
                {
                    TreeVaultBackupModel = WorkItem.RootWorkItem.Services.Get<IBackupManager>() as NewBackupVM;
                }
                else
                {
                    TreeVaultBackupModel = null;
                }

                base.SelectedItem = value;
            }
        }

        public NewBackupVM TreeVaultBackupModel
        {
            get { return Get<NewBackupVM>(); }
            private set { Set(value); }
        }
        
        public RelayCommand FindFtmTreeCommand
        {
            get { return Get<RelayCommand>() ?? CreateCommand(FindFtmTreeExecute); }
        }
        
        private void FindFtmTreeExecute()
        {
            // Pending loads are cancelled before listeners are told to start the TreeVault lookup.
            // The invoke does nothing when no one has subscribed.
            CancelLoading();
            FindTreeVaultTreeRequested?.Invoke();
        }
    }
}
