/*
 * Shows a sortable, filterable list of family-tree entries for a dashboard and acts on the
 * selected one. Update calls Reload, which clears the selection and calls LoadTrees; LoadTrees
 * cancels any earlier load, clears Trees and runs the subclass's PopulateTrees on a worker thread
 * with a fresh cancellation token. AddTree wraps one tree model in an item view model, adds it to
 * Trees and selects it if nothing is selected and the view shows it. Sorting, filtering and
 * grouping live on the default collection view of Trees, and UpdateSort rebuilds all three. The
 * open, delete and show-in-folder commands, plus the empty-list and busy flags, all work from
 * SelectedItem and that shared view.
 */
using FTM.Services;
using FTM.Shared;
using FTM.Shared.Interfaces;
using FTM.Shared.Services;
using FTM.Shared.TreeVault;
using FTM.Shared.ViewModels;
using FTM.UI.Common;
using FTM.UI.Common.Services;
using FTM.UI.PlanModule.SearchManager;
using FTM.UI.PlanModule.SearchManager.Interfaces;
using FTM.UI.PlanModule.SearchManager.Models;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeDetails;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeInfo;
using FTM.Sync.Manager;
using FTM.Connectivity;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient;
using Microsoft.Practices.SmartClient.Library.Commands;
using Sync.SMK;
using Sync.SMK.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.Views
{
    /// <summary>
    /// Subclasses supply PopulateTrees and may override UpdateGrouping, InitializeFilterCollection,
    /// the two filter predicates and OpenFile.
    /// </summary>
    public abstract class TreesViewModelBase : UpdatableViewModel, IViewModelActivatable, IHasBusyState
    {
        /// <summary>
        /// Counts LoadTrees calls that have not yet finished, so IsBusy is cleared only when the
        /// last one ends. For example, two quick reloads raise it to 1 and then 2; the cancelled
        /// first load drops it to 1 and IsBusy stays true; the second drops it to 0 and clears
        /// IsBusy.
        /// </summary>
        private volatile int loadingTreesCounter;
        /// <summary>
        /// When true, a Name sort orders by EditDistance before TreeNameNumeric.
        /// </summary>
        private readonly bool _useEditDistanceForSort;

        private TreeDetailsViewModelBase _selectedItem;
        private ObservableCollection<TreeFilterViewModel> _filterCollection;

        public ObservableCollection<TreeDetailsViewModelBase> Trees { get; } = new ObservableCollection<TreeDetailsViewModelBase>();

        protected abstract Task PopulateTrees(CancellationToken cancellationToken);

        protected WorkItem WorkItem { get; }

        /// <summary>
        /// Assigning SortBySelected goes through its setter, so UpdateSort already runs here and
        /// the view has its sort descriptions before any load. SortBy.First() is the first value
        /// declared in SortByOptions.
        /// </summary>
        protected TreesViewModelBase(WorkItem workItem, bool useEditDistanceForSort = false)
        {
            WorkItem = workItem;
            _useEditDistanceForSort = useEditDistanceForSort;

            SortBySelected = SortBy.First();
        }

        public string Header
        {
            get { return Get<string>(); }
            protected set { Set(value); }
        }

        public FolderBrowserViewModel FolderBrowser { get; protected set; }

        /// <summary>
        /// The setter moves the PropertyChanged subscription from the old
        /// AncestryTreeDetailViewModel to the new one, so only the selected Ancestry item can
        /// trigger an open. The old handler is detached before the field is overwritten, because
        /// after that the old reference is lost and its handler would keep firing.
        /// </summary>
        public virtual TreeDetailsViewModelBase SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                var thisTreeItem = _selectedItem as AncestryTreeDetailViewModel;
                if (thisTreeItem != null) thisTreeItem.PropertyChanged -= AncestryTreeDetailViewModelOnPropertyChanged;

                _selectedItem = value;

                var newTreeItem = _selectedItem as AncestryTreeDetailViewModel;
                if (newTreeItem != null) newTreeItem.PropertyChanged += AncestryTreeDetailViewModelOnPropertyChanged;

                RaisePropertyChanged();

                Execute(OnSelectedItemChanged);
            }
        }

        /// <summary>
        /// The command CanExecute states and the properties below all derive from SelectedItem and
        /// raise no change notice of their own, so every selection change must refresh them here.
        /// </summary>
        protected virtual void OnSelectedItemChanged()
        {
            DeleteTree.RaiseCanExecuteChanged();
            ShowInFolder.RaiseCanExecuteChanged();
            OpenTree.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(ShowTreeSource));
            RaisePropertyChanged(nameof(ShowTreeSourceText));
            RaisePropertyChanged(nameof(DownloadTreeSourceText));
            RaisePropertyChanged(nameof(CanDownloadTree));
        }

        /// <summary>
        /// The handler acts only on the "RequestOpenLinked" notification. It returns quietly if the
        /// selection is no longer an Ancestry item or the sync service is not a SyncManager.
        /// Otherwise it opens the client file of the machine's sync record for that tree, and only
        /// when that path is non-empty.
        /// </summary>
        private void AncestryTreeDetailViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "RequestOpenLinked")
            {
                if (!(_selectedItem is AncestryTreeDetailViewModel thisTreeItem)) return;
                if (!(WorkItem.Services.Get<ISyncService>() is SyncManager syncManager)) return;

                var attributes = syncManager.GetSyncAttributes(thisTreeItem.TreeId);
                // we can't just go and sync down everything in the package, there may be multiple files and we only want the FTM (the special "main" one).
                var ftmSyncRecord = syncManager.GetSyncRecordForMachine(attributes);
                var ftmPath = ftmSyncRecord?.ClientFilename;

                if (!string.IsNullOrEmpty(ftmPath))
                    OpenFile(ftmPath);
            }
        }

        /// <summary>
        /// Lists every SortByOptions value in declaration order, for the sort picker.
        /// </summary>
        public IEnumerable<SortByOptions> SortBy =>
            Enum.GetValues(typeof(SortByOptions)).Cast<SortByOptions>();

        /// <summary>
        /// Every assignment re-runs UpdateSort, even when the value is unchanged.
        /// </summary>
        public SortByOptions SortBySelected
        {
            get { return Get<SortByOptions>(); }
            set
            {
                Set(value);
                UpdateSort();
            }
        }

        public bool IsSortAscending
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
                UpdateSort();
            }
        }

        public bool IsBusy
        {
            get { return Get<bool>(); }
            private set { Set(value); }
        }

        /// <summary>
        /// Hidden only for TreeVault items. With no selection the switch falls to default, so it is
        /// Visible.
        /// </summary>
        public Visibility ShowTreeSource
        {
            get
            {
                switch (SelectedItem?.TreeLocation)
                {
                    case TreeLocation.TreeVault:
                        return Visibility.Collapsed;
                    default:
                        return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Explorer wording covers no selection and every local location, and Ancestry has its own
        /// text. Any other enum value throws, so a new TreeLocation member must be added here.
        /// </summary>
        public string ShowTreeSourceText
        {
            get
            {
                switch (SelectedItem?.TreeLocation)
                {
                    case null:
                    case TreeLocation.Recent:
                    case TreeLocation.FtmFolder:
                    case TreeLocation.TreeVault:
                    case TreeLocation.Local:
                        return GlobalStrings.ShowInExplorer;
                    case TreeLocation.Ancestry:
                        return GlobalStrings.ShowAncestryTree;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// The button says "download" for cloud sources and "open" otherwise.
        /// </summary>
        public string DownloadTreeSourceText => CanDownloadTree
            ? GlobalStrings.DownloadTree
            : GlobalStrings.OpenTree;

        /// <summary>
        /// True only for Ancestry and TreeVault items, false with no selection, and it throws on
        /// any TreeLocation not listed.
        /// </summary>
        public bool CanDownloadTree
        {
            get
            {
                switch (SelectedItem?.TreeLocation)
                {
                    case null:
                    case TreeLocation.Recent:
                    case TreeLocation.FtmFolder:
                    case TreeLocation.Local:
                        return false;
                    case TreeLocation.Ancestry:
                    case TreeLocation.TreeVault:
                        return true;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Clearing SelectedItem first lets AddTree and UpdateSort select the first visible item of
        /// the new list.
        /// </summary>
        protected async void Reload()
        {
            await ExecuteTask(async () =>
                              {
                                  SelectedItem = null;

                                  await LoadTrees();
                              });
        }

        /// <summary>
        /// Starts a reload without waiting for it to finish.
        /// </summary>
        public override void Update()
        {
            Reload();
        }

        /// <summary>
        /// Guards the swap of _cts and every change to loadingTreesCounter, because overlapping
        /// loads touch both.
        /// </summary>
        private readonly object loadTreesSyncRoot = new object();

        /// <summary>
        /// Cancelling the previous source makes an older PopulateTrees stop at its next token
        /// check, and the new token belongs to this call only. Trees is cleared and IsBusy set
        /// before the work starts. IsEmptyFolder is forced to false so the empty-folder message
        /// does not flash during loading.
        /// </summary>
        private async Task LoadTrees()
        {
            CancellationToken ct;
            lock (loadTreesSyncRoot)
            {
                _cts?.Cancel();

                _cts = new CancellationTokenSource();
                ct = _cts.Token;

                loadingTreesCounter++;
            }

            Trees.Clear();

            IsBusy = true;
            IsEmptyFolder = false;

            try
            {
                // An early return still runs the finally block, so the counter is decremented.
                if (ct.IsCancellationRequested)
                {
                    return;
                }

                // Passing ct to Task.Run as well means the delegate is never started if the token
                // is already cancelled when the task is scheduled.
                await Task.Run(() => PopulateTrees(ct), ct);
            }
            catch (Exception ex)
                when(ex.Contains<OperationCanceledException>())
            {
                // do nothing
            }
            finally
            {
                // Only the load that brings the counter to 0 clears IsBusy and recomputes
                // emptiness. UpdateIsEmptyFolder must run after IsBusy is false, because it
                // reports empty only when not busy.
                lock (loadTreesSyncRoot)
                {
                    loadingTreesCounter--;

                    if (loadingTreesCounter == 0)
                    {
                        IsBusy = false;
                        UpdateIsEmptyFolder();
                    }
                }
            }
        }

        /// <summary>
        /// Cancels the current load but leaves the source in place; the next LoadTrees replaces it.
        /// </summary>
        public void CancelLoading()
        {
            _cts?.Cancel();
        }

        /// <summary>
        /// Starts with a live source so the first LoadTrees has something to cancel.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();

        /// <summary>
        /// Rebuilds the view from scratch. GroupingSortNumber ascending always comes first, then
        /// the key chosen by SortBySelected in the IsSortAscending direction. For example, Name
        /// descending with edit distance on gives GroupingSortNumber ascending, EditDistance
        /// descending, TreeNameNumeric descending.
        /// </summary>
        protected void UpdateSort()
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(Trees);

            view.GroupDescriptions.Clear();
            view.SortDescriptions.Clear();
            view.Filter = null; // Filter will be reset if necessary by UpdateFiltering()

            view.SortDescriptions.Add(new SortDescription($"{nameof(TreeDetailsViewModelBase.GroupingSortNumber)}", ListSortDirection.Ascending));

            switch (SortBySelected)
            {
                case SortByOptions.Name:
                    if (_useEditDistanceForSort)
                    {
                        view.SortDescriptions.Add(new SortDescription($"{nameof(TreeDetailsViewModelBase.EditDistance)}",
                            IsSortAscending ? ListSortDirection.Ascending : ListSortDirection.Descending));
                    }

                    view.SortDescriptions.Add(new SortDescription($"{nameof(TreeDetailsViewModelBase.TreeNameNumeric)}",
                        IsSortAscending ? ListSortDirection.Ascending : ListSortDirection.Descending));
                    break;
                case SortByOptions.ModificationDate:
                    view.SortDescriptions.Add(new SortDescription($"{nameof(TreeDetailsViewModelBase.DateModification)}",
                        IsSortAscending ? ListSortDirection.Ascending : ListSortDirection.Descending));
                    break;
                case SortByOptions.CreationDate:
                    view.SortDescriptions.Add(new SortDescription($"{nameof(TreeDetailsViewModelBase.DateCreation)}",
                        IsSortAscending ? ListSortDirection.Ascending : ListSortDirection.Descending));
                    break;
            }

            UpdateGrouping(view);
            UpdateFiltering(view);

            // UpdateSort runs many times, so the handler is removed before it is added to keep
            // exactly one subscription.
            view.CollectionChanged -= View_CollectionChanged;
            view.CollectionChanged += View_CollectionChanged;

            view.Refresh();

            // If nothing is selected, the first item in sorted, filtered order is selected. On an
            // empty view CurrentItem is null, so SelectedItem stays null.
            if (SelectedItem == null)
            {
                view.MoveCurrentToFirst();
                SelectedItem = (TreeDetailsViewModelBase)view.CurrentItem;
            }
        }

        /// <summary>
        /// Filtering or reloading changes what the view shows, so emptiness is recomputed on every
        /// view change.
        /// </summary>
        private void View_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateIsEmptyFolder();
        }

        /// <summary>
        /// Default is no grouping; overrides add GroupDescriptions to the view passed in.
        /// </summary>
        protected virtual void UpdateGrouping(ICollectionView view)
        {
        }

        /// <summary>
        /// The TreeVaultLinked filter matches against the watcher's original file only when both
        /// its sync id and its version are non-empty. Otherwise the default predicate is used,
        /// which reads SelectedFilter each time an item is tested. Items that are not
        /// LocalTreeDetailViewModel reach the predicates as null.
        /// </summary>
        protected void UpdateFiltering(ICollectionView view)
        {
            if (SelectedFilter == TreeFilters.TreeVaultLinked)
            {
                var tvFileWatcher = WorkItem.RootWorkItem.Services.Get<IExistenceOriginalFileWatcher>();

                if (!string.IsNullOrEmpty(tvFileWatcher?.OriginalFileSyncId) && !string.IsNullOrEmpty(tvFileWatcher?.OriginalFileVersion))
                {
                    view.Filter = item => CollectionViewFilter_TreeVaultLinked(item as LocalTreeDetailViewModel, tvFileWatcher.OriginalFileSyncId, tvFileWatcher.OriginalFileVersion);
                    return;
                }
            }

            view.Filter = item => CollectionViewFilter_Default(SelectedFilter, item as LocalTreeDetailViewModel);
        }

        /// <summary>
        /// A tree passes only if it has LocalTreeInfo, TreeVault status is on, it is not a backup,
        /// and both its sync id and its merged version equal the watcher's values exactly.
        /// </summary>
        protected virtual bool CollectionViewFilter_TreeVaultLinked(LocalTreeDetailViewModel treeDetails, string syncId, string version)
        {
            if (!(treeDetails?.TreeInfo is LocalTreeInfo localTreeInfo))
                return false;
            if (!localTreeInfo.TreeVaultStatus)
                return false;

            if (treeDetails.IsBackup)
                return false;

            return (treeDetails.TreeVaultSyncID == syncId && treeDetails.VersionMergedToTreeVault == version);
        }

        /// <summary>
        /// Each named filter needs LocalTreeInfo and so rejects non-local items. Any other filter
        /// value accepts everything, including null.
        /// </summary>
        protected virtual bool CollectionViewFilter_Default(TreeFilters currentFilter, LocalTreeDetailViewModel treeDetails)
        {
            switch (currentFilter)
            {
                case TreeFilters.AncestryLinked:
                {
                    if (!(treeDetails?.TreeInfo is LocalTreeInfo localTreeInfo))
                        return false;

                    return localTreeInfo.AncestryInSync;
                }
                case TreeFilters.Backups:
                {
                    if (!(treeDetails?.TreeInfo is LocalTreeInfo localTreeInfo))
                        return false;

                    return localTreeInfo.IsBackup;
                }
                case TreeFilters.Ftm:
                {
                    if (!(treeDetails?.TreeInfo is LocalTreeInfo localTreeInfo))
                        return false;

                    // Only trees in the FTM folder or a local folder qualify; Recent entries are
                    // excluded here even though IsLocalFile counts them as local.
                    return ((treeDetails.TreeLocation == TreeLocation.FtmFolder || treeDetails.TreeLocation == TreeLocation.Local) && !localTreeInfo.IsBackup && !localTreeInfo.IsGedcom);
                }
                case TreeFilters.Gedcom:
                {
                    if (!(treeDetails?.TreeInfo is LocalTreeInfo localTreeInfo))
                        return false;

                    return localTreeInfo.IsGedcom;
                }
                case TreeFilters.TreeVaultLinked:
                {
                    if (!(treeDetails?.TreeInfo is LocalTreeInfo localTreeInfo))
                        return false;

                    return localTreeInfo.TreeVaultStatus && !treeDetails.IsBackup;
                }
                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns false only when the cloud sync service is missing or not logged in. When logged
        /// in it returns true even if no path was found: the path stays null unless the watcher
        /// exists and reports the original file as Present.
        /// </summary>
        protected bool TryGetExistingOriginalTvTreePath(out string originalTvTreePath)
        {
            originalTvTreePath = null;
            if (WorkItem.RootWorkItem.Services.Get<ICloudSyncService>()?.IsLoggedIn != true)
            {
                return false;
            }

            var tvFileWatcher = WorkItem.RootWorkItem.Services.Get<IExistenceOriginalFileWatcher>();

            if (tvFileWatcher != null && tvFileWatcher.OriginalFileStatus == OriginalFileStatus.Present)
            {
                originalTvTreePath = tvFileWatcher.OriginalFilePath;
            }

            return true;
        }

        /// <summary>
        /// When the flag is set, TreeVaultOn stays on only for the tree whose FilePath equals the
        /// original TreeVault path. For example, with original "A", a tree at "B" has TreeVaultOn
        /// set to false on the passed-in model itself. Models that are not LocalTreeInfoModel keep
        /// their flag.
        /// </summary>
        protected async Task AddTree(
            ILocalTreeInfoModel treeDetail, bool treeVaultOnFlagOnlyForOriginalTree, string originalTvTreePath, CancellationToken cancellationToken, int? editDistance = null)
        {
            if (treeVaultOnFlagOnlyForOriginalTree && treeDetail.TreeVaultOn)
            {
                if (treeDetail is LocalTreeInfoModel localTreeInfoModel)
                {
                    if (string.IsNullOrEmpty(originalTvTreePath) || localTreeInfoModel.FilePath != originalTvTreePath)
                    {
                        localTreeInfoModel.TreeVaultOn = false;
                    }
                }
            }

            await AddTree(treeDetail, cancellationToken, editDistance);
        }

        /// <summary>
        /// The token is checked before the add, so a cancelled load throws here and LoadTrees
        /// absorbs it. The view's Contains check keeps an item hidden by the current filter from
        /// becoming the automatic selection.
        /// </summary>
        protected async Task AddTree(ITreeInfoModelBase treeDetail, CancellationToken cancellationToken, int? editDistance)
        {
            TreeDetailsViewModelBase treeDetailsViewModel = TreeDetailsViewModelFactory.Create(treeDetail);

            if (editDistance != null)
            {
                treeDetailsViewModel.EditDistance = editDistance.Value;
            }

            cancellationToken.ThrowIfCancellationRequested();
            await ExecuteTask(
                              () =>
                              {
                                  Trees.Add(treeDetailsViewModel);
                                  if (SelectedItem == null)
                                  {
                                      if (CollectionViewSource.GetDefaultView(Trees).Contains(treeDetailsViewModel))
                                      {
                                          SelectedItem = treeDetailsViewModel;
                                      }
                                  }
                              });
        }

        /// <summary>
        /// Recent, FtmFolder and Local count as local; null and every other location do not.
        /// </summary>
        protected static bool IsLocalFile(TreeLocation? treeLocation)
        {
            switch (treeLocation)
            {
                case TreeLocation.Recent:
                case TreeLocation.FtmFolder:
                case TreeLocation.Local:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// TreeVault items do nothing and leave the dashboard visible; every other case hides it
        /// first. A local tree that is not password-protected and is unsupported or a non-FTM
        /// GEDCOM goes straight to import. Other local trees open, restore or import depending on
        /// the action chosen for the file path. Ancestry trees download only when sync attributes
        /// exist, and the panel service is created if it is not yet registered.
        /// </summary>
        private async void OpenTreeExecuted()
        {
            switch (SelectedItem)
            {
                case TreeVaultTreeDetailViewModel _:
                    break;
                default:
                    HideTreeView();

                    switch (SelectedItem)
                    {
                        case LocalTreeDetailViewModel localTree:
                        {
                            if (!localTree.IsPasswordProtected &&
                                (localTree.FtmVersion == FTMFileVersion.Unsupported ||
                                 localTree.FtmVersion == FTMFileVersion.NONFTM_GEDCOM))
                            {
                                ((MyCommand)WorkItem.Commands["ImportNewDatabase"])
                                        .Execute(new EventArgs<string>(localTree.TreeFilePath));
                                break;
                            }

                            switch (OpenActionUtils.GetOpenActionForFile(localTree.TreeFilePath))
                            {
                                case OpenAction.Open:
                                    OpenFile(localTree.TreeFilePath);
                                    break;
                                case OpenAction.Restore:
                                    var restoreFileName = localTree.TreeFilePath;
                                    // The file name is handed over through shared RootWorkItem
                                    // state, not as an argument, so it is written before the
                                    // command executes.
                                    WorkItem.RootWorkItem.State["RestoreFileName"] = restoreFileName;
                                    WorkItem.RootWorkItem.Commands["RestoreFtmDatabase"].Execute();
                                    break;
                                case OpenAction.Import:
                                    ((MyCommand)WorkItem.Commands["ImportNewDatabase"])
                                        .Execute(new EventArgs<string>(localTree.TreeFilePath));
                                    break;
                            }

                            break;
                        }
                        case AncestryTreeDetailViewModel ancestryTree:
                        {
                            var attributes =
                                (WorkItem.Services.Get<ISyncService>() as SyncManager)?.GetSyncAttributes(
                                    ancestryTree.TreeId);
                            if (attributes != null)
                            {
                                (WorkItem.Services.Get<IAncestryPanelService>() ??
                                 WorkItem.Services.AddNew<AncestryPanelService, IAncestryPanelService>())
                                .DownloadTree(attributes);
                            }

                            break;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Publishes the open request globally with the path and false as the second tuple item.
        /// </summary>
        protected virtual void OpenFile(string filePath)
        {
            WorkItem.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(new Tuple<string, bool>(filePath, false)), WorkItem, PublicationScope.Global);
        }

        protected void HideTreeView()
        {
            WorkItem.Commands["HideTreeDashBoard"].Execute();
        }

        /// <summary>
        /// The setter also notifies both visibility properties, which derive from this value.
        /// </summary>
        public bool IsEmptyFolder
        {
            get => Get<bool>();
            private set
            {
                Set(value);
                RaisePropertyChanged(nameof(IsEmptyFolderVisibility));
                RaisePropertyChanged(nameof(IsNotEmptyFolderVisibility));
            }
        }

        public Visibility IsEmptyFolderVisibility => IsEmptyFolder ? Visibility.Visible : Visibility.Collapsed;

        public Visibility IsNotEmptyFolderVisibility => IsEmptyFolder ? Visibility.Collapsed : Visibility.Visible;

        public TreeFilters SelectedFilter
        {
            get => Get<TreeFilters>();
            set
            {
                Set(value);
                UpdateSort();
            }
        }

        /// <summary>
        /// Built lazily on first read. The base override returns null, so every read calls
        /// InitializeFilterCollection again until an override returns a collection.
        /// </summary>
        public ObservableCollection<TreeFilterViewModel> FilterCollection
        {
            get { return _filterCollection ?? (_filterCollection = InitializeFilterCollection()); }
        }

        protected virtual ObservableCollection<TreeFilterViewModel> InitializeFilterCollection()
        {
            return null;
        }

        /// <summary>
        /// Counts through the view when it is a CollectionView, so hidden items do not count, and
        /// uses Trees.Count otherwise. For example, 5 trees all filtered out give a count of 0 and,
        /// if not busy, IsEmptyFolder is true.
        /// </summary>
        protected void UpdateIsEmptyFolder()
        {
            int? count = (CollectionViewSource.GetDefaultView(Trees) as CollectionView)?.Count;
            int count2 = count ?? Trees.Count;
            IsEmptyFolder = (count2 == 0 && !IsBusy);
        }

        private RelayCommand _openTree;
        /// <summary>
        /// Each command is created once on first access. Its CanExecute is refreshed from
        /// OnSelectedItemChanged.
        /// </summary>
        public RelayCommand OpenTree => _openTree ?? (_openTree = new RelayCommand(OpenTreeExecuted, CanOpenTree));

        private bool CanOpenTree() => SelectedItem != null;

        private RelayCommand _deleteTree;
        public RelayCommand DeleteTree => _deleteTree ?? (_deleteTree = new RelayCommand(DeleteTreeExecuted, CanDeleteTree));

        private bool CanDeleteTree() => SelectedItem != null;

        /// <summary>
        /// A local tree is deleted through the DeleteFtmFile event with (path, true), and the item
        /// stays in the list if the file still exists afterwards. Ancestry and TreeVault deletions
        /// keep the item when they report failure. After removal the previous visible item is
        /// selected, or the new first item when the deleted one was first. For example, deleting
        /// index 3 selects index 2; deleting index 0 with 4 left selects index 0; with none left,
        /// or with an item the view did not show (index -1), the selection becomes null.
        /// </summary>
        private async void DeleteTreeExecuted()
        {
            switch (SelectedItem)
            {
                case LocalTreeDetailViewModel localTree:
                    WorkItem.EventTopics["DeleteFtmFile"].Fire(this, new EventArgs<(string, bool)>((localTree.TreeFilePath, true)), WorkItem,
                                                                             PublicationScope.Global);
                    if (File.Exists(localTree.TreeFilePath)) return;
                    break;
                case AncestryTreeDetailViewModel ancestryTree:
                    if (!AncestryPanelService.RemoveTreeById(WorkItem.Services.Get<ISyncService>() as SyncManager, ancestryTree.TreeId)) return;
                    break;
                case TreeVaultTreeDetailViewModel treeVaultTree:
                    if (!await NewBackupVM.DeleteFromTreeVault(WorkItem, treeVaultTree.DocumentId)) return;
                    break;
                default:
                    return;
            }

            var view = (CollectionView)CollectionViewSource.GetDefaultView(Trees);

            var index = view.IndexOf(SelectedItem);
            Trees.Remove(SelectedItem);
            if (index == 0)
            {
                index = view.Count > 0 ? 0 : -1;
            }
            else
            {
                index -= 1;
            }

            SelectedItem = index < 0 ? null : view.GetItemAt(index) as TreeDetailsViewModelBase;
        }

        private RelayCommand _showInFolder;
        public RelayCommand ShowInFolder => _showInFolder ?? (_showInFolder = new RelayCommand(ShowInFolderExecuted, CanShowInFolder));

        /// <summary>
        /// Enabled for local locations and Ancestry only, matching the two cases
        /// ShowInFolderExecuted handles.
        /// </summary>
        private bool CanShowInFolder()
            => SelectedItem != null && (IsLocalFile(SelectedItem.TreeLocation) || SelectedItem.TreeLocation == TreeLocation.Ancestry);

        /// <summary>
        /// For a local tree, a missing file shows a message; otherwise Explorer opens with /select
        /// so the file is highlighted, and any exception while starting it is ignored. For an
        /// Ancestry tree the online tree is shown instead.
        /// </summary>
        private void ShowInFolderExecuted()
        {
            switch (SelectedItem)
            {
                case LocalTreeDetailViewModel localTree:
                    try
                    {
                        var treeFilePath = localTree.TreeFilePath;
                        if (!File.Exists(treeFilePath))
                        {
                            WorkItem.Services.Get<IFTMMessageBoxService>().ShowCannotFindTreeFileMessage(treeFilePath);
                            break;
                        }

                        System.Diagnostics.Process.Start("explorer.exe", "/select, \"" + treeFilePath + "\"");
                    }
                    catch
                    {
                    }

                    break;
                case AncestryTreeDetailViewModel ancestryTree:
                    AncestryPanelService.ShowOnlineTree(WorkItem.Services.Get<IConnectionManager>(), WorkItem.Services.Get<ILocatorService>(true), ancestryTree.TreeId);
                    break;
            }
        }

        public RelayCommand ViewAncestryTreeOnline => Get<RelayCommand>() ?? CreateCommand(ViewAncestryTreeOnlineExecuted);

        /// <summary>
        /// Needs a selection whose TreeInfo is LocalTreeInfo and opens the Ancestry tree linked to
        /// that local file by its AncestryTreeId.
        /// </summary>
        private void ViewAncestryTreeOnlineExecuted()
        {
            if (SelectedItem == null)
                return;

            if (!(SelectedItem.TreeInfo is LocalTreeInfo localTreeInfo)) return;

            AncestryPanelService.ShowOnlineTree(WorkItem.Services.Get<IConnectionManager>(), WorkItem.Services.Get<ILocatorService>(true), localTreeInfo.AncestryTreeId);
        }

        public bool IsActive { get; private set; }

        /// <summary>
        /// Re-applies sort and filter on activation, so state such as the TreeVault watcher's sync
        /// id is read again.
        /// </summary>
        public virtual void OnActivated()
        {
            IsActive = true;
            UpdateSort();
        }

        /// <summary>
        /// Deactivation cancels any load in progress; IsBusy is cleared when that load unwinds
        /// through its finally block.
        /// </summary>
        public virtual void OnDeactivated()
        {
            IsActive = false;
            CancelLoading();
        }
    }
}
