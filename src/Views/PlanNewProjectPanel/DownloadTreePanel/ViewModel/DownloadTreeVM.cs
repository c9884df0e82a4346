/*
 * Drives the list of the user's online trees. A refresh stops any running load, clears the list,
 * and starts a background loop that pulls pages of tree attributes from the sync manager and adds
 * each one as a TreeItem. The list is shown through its default collection view, and that view's
 * single sort description is rebuilt whenever the sort option, the direction or the load state
 * changes. Loading and stopping share the _isCancelDownload flag and a TaskCompletionSource that
 * the loop completes when it exits, so a caller can await a stop before starting again. Login
 * changes restart or stop the load, and Shutdown unhooks that handler.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Data;
using FTM.Connectivity;
using FTM.Services;
using FTM.Shared;
using FTM.Shared.ViewModels;
using FTM.Sync.Manager;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using WebServiceProxies;
using Settings = FTM.Shared.Settings;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel.ViewModel
{
    public class DownloadTreeVM : BaseViewModelWithDispatcher
    {
        /// <summary>
        /// The commands and the load all go through this service. The commands do nothing when it
        /// is null.
        /// </summary>
        private readonly IAncestryPanelService _service;

        #region Trees Collection

        public ObservableCollection<TreeItem> Trees { get; } = new ObservableCollection<TreeItem>();

        /// <summary>
        /// The default view of Trees. Sorting is set on the view, not on Trees, so Trees keeps
        /// insertion order while lists bound to it show the sorted order.
        /// </summary>
        private readonly CollectionView _defaultView;
        private const int kTreeDownloadCount = 10;
        /// <summary>
        /// Keeps DisplayView runs from overlapping. RefreshDownload clears it first so that a
        /// refresh always starts a new run.
        /// </summary>
        private volatile bool _isInDisplayView;
        /// <summary>
        /// The loading loop checks this before each tree and after each page. StopDownloadTreeAsync
        /// sets it and StartDownloadTreeAsync clears it.
        /// </summary>
        private bool _isCancelDownload;
        /// <summary>
        /// Completed in the loading loop's finally block, so awaiting StopDownloadTreeAsync waits
        /// until the loop has exited.
        /// </summary>
        private TaskCompletionSource<bool> _cancelDownloadTreeTask;

        /// <summary>
        /// SelectedFilter is set before _defaultView exists, so any sort rebuild its setter
        /// triggers is skipped by the null check in AddSortDescriptions. The explicit call after
        /// the view is fetched applies the first sort. The login state is cached so OnLoginChanged
        /// can tell when it really changes.
        /// </summary>
        public DownloadTreeVM(IAncestryPanelService callback)
        {
            _service = callback;
            RefreshCanExecute = true;
            SelectedFilter = AncestrySortByOptions.Name;
            _defaultView = (CollectionView)CollectionViewSource.GetDefaultView(Trees);
            AddSortDescriptions();
            _isAncestryUserLogin = FTMSecurity.IsLoggedIn;
            FTMSecurity.LoginChanged += OnLoginChanged;
        }

        /// <summary>
        /// Runs on the loading task's thread. The TreeItem is built there, including the lookup of
        /// the linked client file; only the collection change and the selection go through Execute.
        /// The first tree added clears InitialLoading. If nothing is selected, the first item of
        /// the sorted view is picked, which may not be the tree just added.
        /// </summary>
        private void AddTree(MemberTreeAttributes tree, SyncManager syncService)
        {
            TreeItem item = new TreeItem()
            {
                Tree = tree,
                SyncService = syncService,
                LinkedTree = _service.GetTreeClientFilename(tree),
            };

            Execute(() =>
            {
                Trees.Add(item);

                //выключаем начальную загрузку как только найдено первое дерево
                InitialLoading = false;

                if (SelectedItem == null && _defaultView.Count > 0)
                    SelectedItem = (TreeItem)_defaultView.GetItemAt(0);
            });
        }

        /// <summary>
        /// Raised with false when DisplayView fails, either because sync is unavailable or because
        /// the site can't be reached.
        /// </summary>
        public event EventHandler<FTM.Shared.EventArgs<bool>> AncestryOnlineTreesNotAvailable;

        #endregion




        /// <summary>
        /// Setting it asks the new item, if there is one, to check its details, then refreshes the
        /// open command's enabled state. Null is allowed, and Clear sets it.
        /// </summary>
        public TreeItem SelectedItem
        {
            get { return Get<TreeItem>(); }
            set
            {
                Set(value);
                value?.CheckUpdateDetails();

                OpenTreeCommand.RaiseCanExecuteChanged();
        }
    }

        /// <summary>
        /// Falls back to true when no value is stored. Each change rebuilds the sort in the new
        /// direction.
        /// </summary>
        public bool IsAscending
        {
            get { return Get<bool?>() ?? true; }
            set
            {
                Set(value);
            AddSortDescriptions();
        }
    }

        public bool IsTreeBrowser
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        /// <summary>
        /// True while the loading loop runs: StartDownloadTreeAsync sets it at the start and its
        /// finally block sets it to false. It falls back to true when no value is stored, and each
        /// set rebuilds the sort.
        /// </summary>
        public bool LoadTrees
        {
            get { return Get<bool?>() ?? true; }
            set
            {
                Set(value);
                AddSortDescriptions();
}
}

        /// <summary>
        /// True until the first tree is added or a load ends. OnLoginChanged sets it back to true
        /// when the login state flips.
        /// </summary>
        public bool InitialLoading
        {
            get
            {
                return Get<bool?>() ?? true;
    }
            private set { Set(value); }
        }

        /// <summary>
        /// Only the change matters here, because AddSortDescriptions flips this value every time it
        /// rebuilds the sort.
        /// </summary>
        public bool UpdateSourtGroup
        {
            get { return Get<bool?>() ?? true; }
            set { Set(value); }
        }

        /// <summary>
        /// Setting the current value again does nothing. A new value rebuilds the sort.
        /// </summary>
        public AncestrySortByOptions SelectedFilter
        {
            get { return Get<AncestrySortByOptions>(); }
            set
            {
                if (SelectedFilter != value)
                {
                    Set(value);
                    AddSortDescriptions();
                }

            }
        }

        /// <summary>
        /// Replaces the view's sort with one description, so only one key is used at a time.
        /// Example: SelectedFilter = ModificationDate with IsAscending = false sorts on "Modified",
        /// descending. Does nothing before _defaultView is assigned.
        /// </summary>
        private void AddSortDescriptions()
        {
            if (_defaultView != null)
            {
                _defaultView.SortDescriptions.Clear();

                var column = ListSortDirection.Descending;
                if (IsAscending)
                {
                    column = ListSortDirection.Ascending;
                }

                _defaultView.SortDescriptions.Add(new SortDescription(SortByOptionsToTreeItemPropertyName(SelectedFilter), column));
                UpdateSourtGroup = !UpdateSourtGroup;
            }
        }

        /// <summary>
        /// The returned names are used as property paths on the items, so they must match
        /// TreeItem's property names. An option without a case throws NotImplementedException.
        /// </summary>
        private static string SortByOptionsToTreeItemPropertyName(AncestrySortByOptions sortBy)
        {
            switch (sortBy)
            {
                case AncestrySortByOptions.Name:
                    return "Name";
                case AncestrySortByOptions.CreationDate:
                    return "Created";
                case AncestrySortByOptions.ModificationDate:
                    return "Modified";
                case AncestrySortByOptions.Status:
                    return "Linked";
                default:
                    throw new NotImplementedException();
            }
        }

    #region Download command

        public RelayCommand DownloadCommand
        {
            get
            {
                return Get<RelayCommand>() ?? CreateCommand(DownloadExecute);
    }
        }

        #region Download command

        /// <summary>
        /// Acts only when the login state differs from the cached one, so repeated events for the
        /// same state are ignored. Logging in starts a fresh load through RefreshDownload. Logging
        /// out stops the running load but leaves the list as it is.
        /// </summary>
        private void OnLoginChanged(object sender, EventArgs e)
        {
            Execute(async () =>
            {
                //есть корректировка вида если режим сменился
                if (_isAncestryUserLogin != FTMSecurity.IsLoggedIn)
                {
                    InitialLoading = true;

                    _isAncestryUserLogin = FTMSecurity.IsLoggedIn;


                    if (_isAncestryUserLogin)
                        RefreshDownload();

                    else await StopDownloadTreeAsync();
}
            });
        }

        /// <summary>
        /// Hands the selected tree to the service for download. Does nothing without a service or a
        /// selection.
        /// </summary>
        private void DownloadExecute()
        {
            if (_service == null)
                return;

            if (SelectedItem == null)
                return;

            _service.DownloadTree(SelectedItem.Tree);
}

        #endregion

        #endregion

        #region Preview command

        public RelayCommand ShowOnlineCommand
        {
            get
            {
                return Get<RelayCommand>() ?? CreateCommand(ShowOnlineExecute);
    }
        }

        private void ShowOnlineExecute()
        {
            if (_service == null)
                return;

            if (SelectedItem == null)
                return;

            _service.ShowOnlineTree(SelectedItem.Tree);
}

        #endregion

        #region Delete command

        public RelayCommand DeleteCommand
        {
            get
            {
                return Get<RelayCommand>() ?? CreateCommand(DeleteExecute);
    }
        }

        /// <summary>
        /// The tree leaves the list only if the service reports that removal succeeded. The index
        /// is taken before removal so that the item sliding into that slot gets selected next. With
        /// five trees, deleting index 2 selects the former index 3. Deleting index 4 leaves a count
        /// of 4, which is not above 4, so the selection isn't moved. The index follows Trees'
        /// insertion order, not the sorted view.
        /// </summary>
        private void DeleteExecute()
        {
            if (_service == null)
                return;

            if (SelectedItem == null)
                return;

            var selectedIndexBeforeRemove = Trees.IndexOf(SelectedItem);

            // delete only if the service returns true
            if (_service.RemoveTree(SelectedItem.Tree))
            {
                Trees.Remove(SelectedItem);

                try
                {
                    //взять след по списку элемент, если он есть
                    if (Trees.Count > selectedIndexBeforeRemove)
                        SelectedItem = Trees[selectedIndexBeforeRemove];
                }
                catch (Exception)
                {
                }
            }
}

        #endregion

        #region OpenTree command

        public RelayCommand OpenTreeCommand
        {
            get
            {
                return Get<RelayCommand>() ?? CreateCommand(OpenTreeExecute, OpenTreeCanExecute);
            }
        }

        /// <summary>
        /// Always returns true, so this check never disables the open command. SelectedItem's
        /// setter still raises CanExecuteChanged.
        /// </summary>
        private bool OpenTreeCanExecute()
        {
            return true;
        }

        private void OpenTreeExecute()
        {
            if (_service == null)
                return;

            if (SelectedItem == null)
                return;

            _service.OpenTree(SelectedItem.Tree);
        }

        #endregion

        #region Refresh command

        public bool RefreshCanExecute { get; set; }

        public RelayCommand RefreshCommand
        {
            get
            {
                return Get<RelayCommand>() ?? CreateCommand(RefreshExecute);
            }
        }
        /// <summary>
        /// Awaits the stop before RefreshDownload, so the old loop has exited before Clear empties
        /// the list and a new loop starts.
        /// </summary>
        private async void RefreshExecute()
        {
            // Refresh stays disabled until the paging loop finishes a page or the load ends, which
            // re-enables it.
            RefreshCanExecute = false;
            RaisePropertyChanged(nameof(RefreshCanExecute));

            await StopDownloadTreeAsync();

            RefreshDownload();
        }

        #endregion




        #region Ancestry view

        /// <summary>
        /// The cached login state, compared against FTMSecurity.IsLoggedIn in OnLoginChanged.
        /// </summary>
        private bool _isAncestryUserLogin = false;

        /// <summary>
        /// Raised from DisplayView's finally block, so it fires after every run, including early
        /// returns and failures.
        /// </summary>
        public event EventHandler<EventArgs> OnlineTreesUpdated;

        /// <summary>
        /// Clears the guard first so a new run starts even if an earlier one is still marked as
        /// running.
        /// </summary>
        public void RefreshDownload()
        {
            _isInDisplayView = false;

            DisplayView();
        }        

        /// <summary>
        /// If sync is unavailable it throws deliberately, so the outer catch shows the sync warning
        /// and raises AncestryOnlineTreesNotAvailable. A null sync manager reaches the same branch
        /// through the failed property read. With no endpoint location or no login it returns
        /// quietly. The finally block resets the guard, re-enables Refresh and raises
        /// OnlineTreesUpdated on every path.
        /// </summary>
        private async void DisplayView()
        {
            if (_isInDisplayView)
                return;

            _isInDisplayView = true;

            SyncManager syncService = _service.SyncManager;
            try
            {
                // throw exception if sync service is not available
                if (!syncService.IsSyncAvailable)
                    throw new FTM.Sync.Shared.SyncException(FTM.Sync.Shared.ServiceType.All, FTM.Shared.Settings.Default.SyncNotAvailableMessage);

                if (string.IsNullOrEmpty(_service.EndPoint?.Location) || !FTMSecurity.IsLoggedIn)
                {
                    return;
                }

                // StartDownloadTreeAsync returns the loop's task, so awaiting it brings exceptions
                // from the loop into this catch.
                try
                {
                    await StopDownloadTreeAsync();
                    await StartDownloadTreeAsync(syncService);
                }
                catch (Exception exception)
                {
                    // The error box appears only when the service reports being online. The
                    // exception then goes to the policy, and if the policy rethrows, the outer
                    // catch shows a second warning box.
                    var description = _service.GetConnectionState();
                    if (description == ConnectionState.Online)
                    {
                        string caption = FTM.Shared.GlobalStrings.Error;
                        System.Windows.Forms.MessageBox.Show(FTM.Shared.GlobalStrings.UnableToRetrieveTheListOfYourOnlineTrees, caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }

                    // Policy "Warn Policy" is responsible to handle exception of different types.
                    // If the policy does not have the appropriate handler for some exception then
                    // exception will be rethrown at the end of HandleException method.
                    ExceptionPolicy.HandleException(exception, "Warn Policy");
                }
            }
            catch
            {

                if (syncService == null || !syncService.IsSyncAvailable)
                {
                    System.Windows.Forms.MessageBox.Show(Settings.Default.SyncNotAvailableMessage, FTM.Shared.GlobalStrings.TreeSyncNotAvailable, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    AncestryOnlineTreesNotAvailable?.Invoke(this, new FTM.Shared.EventArgs<bool>(false));
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(UI.PlanModule.Properties.Resources.WebSiteNotAccessible, FTM.Shared.GlobalStrings.Error, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    AncestryOnlineTreesNotAvailable?.Invoke(this, new FTM.Shared.EventArgs<bool>(false));
                }
            }
            finally
            {
                _isInDisplayView = false;
                if (!RefreshCanExecute)
                {
                    RefreshCanExecute = true;
                    RaisePropertyChanged(nameof(RefreshCanExecute));
                }
                OnlineTreesUpdated?.Invoke(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Only raises the flag. The loop sees it before the next tree or at the end of the page,
        /// but a page request already under way finishes first. The returned task completes when
        /// the loop exits. If no loop has ever started, the task is already complete; after a loop
        /// has ended, its completed task is returned.
        /// </summary>
        public Task<bool> StopDownloadTreeAsync()
        {
            _isCancelDownload = true;
            return _cancelDownloadTreeTask?.Task ?? Task.FromResult(true);
        }

        /// <summary>
        /// Clears the list and passes kTreeDownloadCount (10) to the sync manager. Only after that
        /// does it reset the cancel flag and create a fresh TaskCompletionSource, then it runs the
        /// paging loop on a pool thread. The loop stops once it is cancelled or the sync manager
        /// reports the last page.
        /// </summary>
        private Task StartDownloadTreeAsync(SyncManager syncService)
        {
            Clear();

            syncService.StartGetCommonTreeInfoForTreeList(kTreeDownloadCount);
            Execute(() =>
            {
                LoadTrees = true;
            });

            _isCancelDownload = false;
            _cancelDownloadTreeTask = new TaskCompletionSource<bool>();

            return Task.Run(() =>
            {
                try
                {
                    do
                    {
                        // Fetches the next page. A stop requested while this call runs takes
                        // effect only after the call returns.
                        var page = syncService.GetCommonTreeInfoForTreeList();

                        //корректировка режима
                        if (!LoadTrees)
                            Execute(() =>
                            {
                                LoadTrees = true;
                            });

                        foreach (var tree in page)
                        {
                            if (_isCancelDownload)
                                break;

                            AddTree(tree, syncService);
                        }
                        //Если список получен, значит прошли авторизацию
                        if (!RefreshCanExecute)
                        {
                            RefreshCanExecute = true;
                            RaisePropertyChanged(nameof(RefreshCanExecute));
                        }
                    }
                    while (!(_isCancelDownload || syncService.IsLastCommonTreeInfoForTreeList()));
                }
                finally
                {
                    //корректировка режима последним из всех.
                    //режим после инициализации начинать отображения каждого нового дерева
                    Execute(() =>
                    {
                        // InitialLoading is cleared before LoadTrees. The completion source is set
                        // only after both updates are requested, which releases anyone awaiting
                        // StopDownloadTreeAsync.
                        InitialLoading = false;
                    });

                    //Последним отключить 
                    Execute(() =>
                    {
                        LoadTrees = false;
                    });

                    _cancelDownloadTreeTask.TrySetResult(LoadTrees);
                }
            });
        }        

        /// <summary>
        /// Also clears SelectedItem, since the items it could point at are gone.
        /// </summary>
        private void Clear()
        {
            Trees?.Clear();
            SelectedItem = null;
        }

        /// <summary>
        /// Unhooks the login handler first, so later login changes don't start a new load. It then
        /// waits for the loop to exit before clearing the list.
        /// </summary>
        public async void Shutdown()
        {
            FTMSecurity.LoginChanged -= OnLoginChanged;
            await StopDownloadTreeAsync();
            Clear();
        }

        #endregion
    }

    /// <summary>
    /// ToString returns Name, so a list that shows FilterItem objects without a template displays
    /// the name.
    /// </summary>
    public class FilterItem
    {
        public FilterItem(string name, string filter)
        {
            Name = name;
            Filter = filter;
        }

        public string Name { get; set; }
        public string Filter { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
