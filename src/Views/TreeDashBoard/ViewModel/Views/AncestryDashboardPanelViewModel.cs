/*
 * Drives the Ancestry dashboard panel by exposing online and login state, the user name, a default
 * avatar, a Login command and a DownloadTreeVM that lists downloadable trees. State changes arrive
 * from the panel service's connectivity and login events and from the work item's SyncUIComplete
 * topic. Each one leads to UpdateOnlineState, to a download refresh, or to both. The work item's
 * Disposed event removes all three subscriptions again.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using FTM.Connectivity;
using FTM.Shared;
using FTM.UI.Common.FamilyNode;
using FTM.Shared.ViewModels;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel.ViewModel;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using WebServiceProxies;
using Application = System.Windows.Application;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.Views
{
    /// <summary>
    /// View Model for the Ancestry dashboard panel.
    /// </summary>
    public class AncestryDashboardPanelViewModel : UpdatableViewModel
    {
        /// <summary>
        /// Built on the first read of LoggedUserAvatar, so the bitmap conversion is skipped if the
        /// avatar is never shown; every user gets this same silhouette.
        /// </summary>
        private readonly Lazy<ImageSource> _defaultAvatar;
        private readonly IAncestryPanelService _service;

        private readonly WorkItem _workItem;

        public AncestryDashboardPanelViewModel(WorkItem workItem)
        {
            _workItem = workItem;

            // Reuses the panel service already registered on the work item, so every view model
            // built on that work item shares one instance and its events; only when none exists is
            // one created and registered.
            _service = _workItem.Services.Get<IAncestryPanelService>() ??
                       _workItem.Services.AddNew<AncestryPanelService, IAncestryPanelService>();

            //add event for sync complete, so download tree and backup tree popups are refreshed when another panel tab is open: fix #3861
            var eventTopics = _workItem.EventTopics;
            // The topic is created on demand so AddSubscription below never runs against a missing
            // topic.
            if (eventTopics.Get("SyncUIComplete") == null)
            {
                eventTopics.Add(new EventTopic(), "SyncUIComplete");
            }
            // Subscribes by method name, which is also how WorkItem_Disposed removes it, so both
            // must name the same method; ThreadOption.UserInterface runs the handler on the UI
            // thread.
            eventTopics.Get("SyncUIComplete").AddSubscription(this,
             nameof(HandleSyncComplete), _workItem, ThreadOption.UserInterface);


            _service.ConnectivityChanged += OnConnectivityChanged;
            _service.LoginStateChanged += LoginStateChanged;

            _workItem.Disposed += WorkItem_Disposed;

            _defaultAvatar = new Lazy<ImageSource>(() =>
                new BitmapToImageSourceConverter().Convert(
                    GlobalResources.silhouette_unknown, null, null, null) as ImageSource);

            Login = new RelayCommand(OnLogin, OnCanLogin);

            DownloadTreeViewModel = new DownloadTreeVM(_service) { IsTreeBrowser = true };

            // Raises the state properties once so bindings and the Login command start from the
            // current connection and login state, then loads the tree list.
            UpdateOnlineState();
            DownloadTreeViewModel.RefreshDownload();
        }

        /// <summary>
        /// Name of the current logged in user (or empty if not logged in)
        /// </summary>
        public string LoggedUserName
        {
            get
            {
                // Logged out yields an empty string, but a logged-in session without credentials
                // or a user name yields null through the null-conditional chain.
                if (!FTMSecurity.IsLoggedIn)
                {
                    return string.Empty;
                }

                return FTMSecurity.GetCredentials()?.UserName?.UserName;
            }
        }

        /// <summary>
        /// Avatar of the current logged in user (or a default empty image)
        /// </summary>
        public ImageSource LoggedUserAvatar => _defaultAvatar.Value;

        /// <summary>
        /// ViewModel for the download trees
        /// </summary>
        public DownloadTreeVM DownloadTreeViewModel { get; }

        /// <summary>
        /// Are we online and logged in?
        /// </summary>
        public bool IsOnlineAndLoggedIn => _workItem?.Services.Get<IConnectionManager>()?.ConnectionState == ConnectionState.CONNECTED && FTMSecurity.IsLoggedIn;

        /// <summary>
        /// Are we online and logged out?
        /// </summary>
        public bool IsOnlineAndLoggedOut => _workItem?.Services.Get<IConnectionManager>()?.ConnectionState == ConnectionState.CONNECTED && !FTMSecurity.IsLoggedIn;

        /// <summary>
        /// Are we offline?
        /// </summary>
        public bool IsOffline => _workItem?.Services.Get<IConnectionManager>()?.ConnectionState == ConnectionState.CONNECTED ? false : true;

        /// <summary>
        /// Is the dashboard active?
        /// </summary>
        public bool IsActive { get; set; }

        private void LoginStateChanged(object sender, EventArgs<bool> e)
        {
            UpdateOnlineState();
        }

        private void OnConnectivityChanged(object sender, ConnectionStateChangedEventArgs connectionStateChangedEventArgs)
        {
            UpdateOnlineState();

            // On disconnect any running download is stopped and no refresh happens; on other
            // states the list is refreshed only while IsActive is set.
            if (connectionStateChangedEventArgs.CurrentState == ConnectionState.DISCONNECTED)
            {
                DownloadTreeViewModel?.StopDownloadTreeAsync();
                return;
            }
            if (IsActive)
            {
                DownloadTreeViewModel?.RefreshDownload();
            }
        }
        /// <summary>
        /// Undoes the constructor's subscriptions so the work item, its event topic and the shared
        /// service stop calling into this view model.
        /// </summary>
        private void WorkItem_Disposed(object sender, EventArgs e)
        {
            _workItem.EventTopics.Get("SyncUIComplete")?.RemoveSubscription(this, nameof(HandleSyncComplete));
            _workItem.Disposed -= WorkItem_Disposed;
            if (_service == null) return;

            _service.ConnectivityChanged -= OnConnectivityChanged;
            _service.LoginStateChanged -= LoginStateChanged;
        }
        public void HandleSyncComplete(object sender, EventArgs<FtmSyncState> ftmSyncArgs)
        {
            // Syncs of any other type leave the tree list as it is.
            if (ftmSyncArgs.Data.TaskType == SyncType.Tree)
            {
                DownloadTreeViewModel?.RefreshDownload();
            }
        }

        private void UpdateOnlineState()
        {
            RaisePropertyChanged("IsOffline");
            RaisePropertyChanged("IsOnlineAndLoggedIn");
            RaisePropertyChanged("IsOnlineAndLoggedOut");
            // OnCanLogin reads IsOnlineAndLoggedOut, so CanExecute is re-queried together with the
            // flags; if Login was replaced by a command that is not a RelayCommand, this notice is
            // skipped.
            var cmd = Login as RelayCommand;
            cmd?.RaiseCanExecuteChanged();
        }

        public ICommand Login { get; set; }

        private bool OnCanLogin()
        {
            return IsOnlineAndLoggedOut;
        }

        /// <summary>
        /// Calls FTMSecurity.EnableLoginDialog, then refreshes the tree list and the state flags.
        /// </summary>
        private void OnLogin()
        {
            FTMSecurity.EnableLoginDialog();
            DownloadTreeViewModel.RefreshDownload();
            UpdateOnlineState();
        }
    }
}
