using System;
using System.ComponentModel;
using FTM.Connectivity;
using FTM.Services.Contracts;
using FTM.Shared;
using FTM.Shared.Interfaces;
using FTM.Shared.TreeVault;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault.ViewModels;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Sync.SMK;
using Sync.SMK.Services;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.Views
{
    /// <summary>
    ///  ViewModel for the Tree and vault panel dashboard window.
    /// </summary>
    public class TreeVaultDashboardPanelViewModel : UpdatableViewModel, IViewModelActivatable, IHasAlertState
    {
        /// <summary>
        /// Kept so the Disposed handler and service lookups can reach the same work item the backup
        /// model and storage indicator were built with.
        /// </summary>
        private readonly WorkItem _workItem;

        private IConnectionManager _connectionManager;
        private bool _isActive;
        /// <summary>
        /// Starts true so the first activation refreshes the backup view even if the backup model
        /// is already loading trees.
        /// </summary>
        private bool _needBackupModelViewRefresh = true;

        /// <summary>
        /// TreeVault ViewModel
        /// </summary>
        public TreeVaultDashboardPanelViewModel(WorkItem workItem)
        {
            _workItem = workItem;
            // The handler detaches itself and every event subscription when the work item is
            // disposed, so the view model does not outlive it through event references.
            _workItem.Disposed += WorkItem_Disposed;

            InitializeServices();

            // Created after InitializeServices, so connection events can arrive before this
            // property is set. RefreshBackupModelView only acts once IsActive is true, which needs
            // a later OnActivated call.
            TreeVaultBackupModel = new NewBackupVM(_workItem)
            {
                IsTreeBrowser = true
            };
            //need subscribe on events to catch state when user linked/unlinked his tree
            TreeVaultBackupModel.PropertyChanged += TreeVaultBackupModel_PropertyChanged;

            StorageIndicator = new TreeVaultStorageIndicatorViewModel(_workItem);
        }

        private void WorkItem_Disposed(object sender, EventArgs e)
        {
            ((WorkItem)sender).Disposed -= WorkItem_Disposed;
            DeinitializeServices();
        }

        private void InitializeServices()
        {
            _connectionManager = _workItem.Services.Get<IConnectionManager>();
            _connectionManager.ConnectionStateChangedEvent += ConnectionStateChanged;
        }

        private void DeinitializeServices()
        {
            //need subscribe on events to catch state when user linked/unlinked his tree
            TreeVaultBackupModel.PropertyChanged -= TreeVaultBackupModel_PropertyChanged;
            if (_connectionManager != null)
            {
                _connectionManager.ConnectionStateChangedEvent -= ConnectionStateChanged;
            }
        }

        private void TreeVaultBackupModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                //has to refresh button and title (HasAlert property) visibility when user selects a different tree
                //later it can be deleted when a dedicite Alert status service will be created
                case nameof(TreeVaultBackupModel.OpenTreeButtonVisible):
                case nameof(TreeVaultBackupModel.DoNotAlertMissingTree):
                    RaisePropertyChanged(nameof(HasAlert));
                    break;
                //must be refreshed on sign in to get billing info while price in model == 0
                //It will be removed later when price will be disabled at all
                case nameof(TreeVaultBackupModel.IsLoggedIn):
                    {
                        if (TreeVaultBackupModel.IsLoggedIn)
                        {
                            // If any link in this chain is null, the banner shows "-" instead of a
                            // price.
                            var basicPlanPrice = _workItem?.Services?.Get<ICloudSyncService>()?.GetUserProfileService()?.SubscriptionService?.BasicPlanPrice ?? "-"; //same as 0.00 for now
                            BasicPlanPrice = basicPlanPrice;
                        }

                        break;
                    }
            }
        }

        private void ConnectionStateChanged(object sender,
            ConnectionStateChangedEventArgs e)
        {
            // Set before the refresh so a connection change always refreshes the backup view, even
            // while it is loading trees.
            _needBackupModelViewRefresh = true;
            //clear current cache requests to TV if user got from online to offline
            if (e.CurrentState == ConnectionState.DISCONNECTED)
            {
                // Queued downloads are dropped on disconnect only. Reconnecting does not restart
                // them here.
                var treeDownloadService = _workItem.Services.Get<ITreeDownloadAggregatorService>();
                if (treeDownloadService != null && treeDownloadService.HasAnyDownloads)
                    treeDownloadService.DropAllDownloads();
            }

            // When the panel is inactive, this only stops the model's refresh timer.
            RefreshBackupModelView();
        }

        public bool IsActive
        {
            get => _isActive;
            private set
            {
                // Repeated OnActivated or OnDeactivated calls with no real change do not trigger a
                // second refresh.
                if (_isActive != value)
                {
                    _isActive = value;
                    RefreshBackupModelView();
                }
            }
        }

        /// <summary>
        /// Price banner price loaded from server when user is authorized
        /// </summary>
        public string BasicPlanPrice
        {
            get => Get<string>();
            private set => Set(value);
        }

        /// <inheritdoc />
        public void OnActivated()
        {
            IsActive = true;
        }

        /// <inheritdoc />
        public void OnDeactivated()
        {
            IsActive = false;
        }

        /// <summary>
        /// Model and ViewModel of the "TreeVault Backup"
        /// </summary>
        public NewBackupVM TreeVaultBackupModel { get; }

        /// <summary>
        /// Model of the TreeVault storage indicator
        /// </summary>
        public TreeVaultStorageIndicatorViewModel StorageIndicator { get; }

        /// <inheritdoc />
        public bool HasAlert
        {
            get
            {
                //not to brake MVVM, Alert state good to be moved to a particular service depending from selected tree in user Trees list
                bool GetAlertStatus() => _workItem?.Services?.Get<IExistenceOriginalFileWatcher>()?.OriginalFileStatus == OriginalFileStatus.AbruptlyRemoved;

                // The alert shows only for a logged-in user who has not turned off missing-tree
                // alerts. The pattern is also false when the model is null.
                if (TreeVaultBackupModel is { DoNotAlertMissingTree: false } && TreeVaultBackupModel.IsLoggedIn)
                    return GetAlertStatus();

                return false;
            }
        }

        /// <summary>
        /// Rise HasAlertChanged property rise event outside (called after annoying popup handling finished)
        /// </summary>
        public void RiseHasAlertChanged()
        {
            RaisePropertyChanged(nameof(HasAlert));
        }

        /// <summary>
        /// Locate tree after alert
        /// </summary>
        public void FindLocalTreeVaultTree()
        {
            TreeVaultBackupModel.FindFtmTreeCommand?.Execute(null);
        }

        private void RefreshBackupModelView()
        {
            //Prevent model from frequent refreshing by DownloadTreePanel
            if (IsActive)
            {
                // A refresh already in progress is left alone unless a connection change or the
                // first activation has forced one.
                if (_needBackupModelViewRefresh ||
                    !TreeVaultBackupModel.LoadingTrees)
                {
                    //OnRefreshView shows alert, but raised event we use for update TV status string only
                    //that's why on activation (TrewVault tab click) do not refresh TV status, but only TV tree list
                    TreeVaultBackupModel.OnRefreshView(this, Tuple.Create<bool, string>(false, string.Empty));
                    // Cleared after the first forced refresh, so later activations during a load
                    // do not restart it.
                    _needBackupModelViewRefresh = false;
                    // The refresh can change login and missing-tree state, so HasAlert is
                    // re-evaluated here.
                    RiseHasAlertChanged();
                }
            }
            else
            {
                TreeVaultBackupModel?.StopRefreshTimerIfNeed();
            }
        }

        /// <summary>
        /// The topic string must match the publisher's topic exactly, or this handler never runs.
        /// </summary>
        [EventSubscription("standard/tv/TVMRUChanged")]
        internal void MRUChanged() => TreeVaultBackupModel?.MRUChanged();

        /// <inheritdoc />
        public override void Update()
        {
            // Storage usage is updated before the base update, so anything the base update raises
            // sees the new values.
            StorageIndicator.UpdateStorageIndicatorUsage();
            base.Update();
        }
    }
}
