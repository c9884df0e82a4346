/*
 * Runs the cloud backup widget. It combines login state, network state, subscription flags, the
 * linked-original-file watcher, initial upload progress and incremental sync progress into one
 * TextStatus value, and from that value it derives the caption, the hint, the selected child view
 * model and which commands are enabled. Events from the cloud sync service, the connection
 * manager, the file watcher, the settings and, when always present, root work item service changes
 * all lead into UpdateTextStatus or SetTextStatus. UpdateTextStatus first checks asynchronously,
 * under a fresh cancellation token, whether the open tree is already in the cloud, and then calls
 * SetTextStatus, which walks an ordered chain of checks. Menu commands mostly forward to named
 * work item commands or event topics, and Dispose detaches the cloud, sharing, settings, work
 * item, connection and file watcher handlers.
 */
namespace FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.TreeVault
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Threading;

    using FTM.Connectivity;

    using FTM.Data;
    using FTM.Data.DF.DataObjectProvider.Journal;
    using FTM.Data.DF.SQLiteImpl.DataObjects;
    using FTM.Data.NextDB;
    using FTM.Shared;
    using FTM.Shared.Helpers;
    using FTM.Shared.Services;
    using FTM.Shared.TreeVault;
    using FTM.Shared.ViewModels;
    using FTM.UI.Common;
    using FTM.UI.Common.CustomMessageBoxes;
    using FTM.UI.Common.Services;
    using FTM.UI.Common.TreeVault;
    using FTM.UI.Common.TreeVaultAccountCreate;
    using FTM.UI.Common.TreeVaultAccountManagerDialog;
    using FTM.UI.Common.TreeVaultTreeSetup;
    using FTM.UI.PlanModule.Properties;
    using FTM.UI.PlanModule.Services;
    using FTM.UI.PlanModule.Services.SnapshotServices;
    using FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI;
    using FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault;
    using FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault.ViewModels;
    using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel;

    using Microsoft.Practices.CompositeUI;
    using Microsoft.Practices.CompositeUI.EventBroker;
    using Microsoft.Practices.CompositeUI.Utility;

    using MyFamily.Shared.Interfaces;

    using global::Sync.SMK;
    using global::Sync.SMK.CloudServices;
    using global::Sync.SMK.FTMCloud.Model;
    using global::Sync.SMK.Services.GeneralClient;
    using global::Sync.SMK.Utils;

    using MyFamily.Shared.LocationConfiguration;

    public class TreeVaultWidgetViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Can be null. Every read goes through null-conditional access or a null check, and the
        /// constructor only subscribes to its events when it is set.
        /// </summary>
        private readonly ICloudSyncService _cloudSyncService;
        private readonly ICloudSyncManagementService _cloudSyncManService;

        /// <summary>
        /// Backing field of the UserProfileService property. Assign through the property so the
        /// IsExpiredChanged handler moves to the new instance and the profile-derived properties
        /// are raised.
        /// </summary>
        private IUserProfileService _userProfileService;
        /// <summary>
        /// Child view model that SelectedMode returns for every status except NotCopied. It owns
        /// the file sync service, the upload service and its own cancellation source, and it
        /// reports back through NotifyParent and the three upload callbacks.
        /// </summary>
        private readonly TreeVaultActiveViewModel _activeModel;
        /// <summary>
        /// Child view model that SelectedMode returns while TextStatus is NotCopied. It receives
        /// this object's CopyCommand so its button starts the same upload or reupload flow.
        /// </summary>
        private readonly TreeVaultWidgetNotUploadedViewModel _notUploadedViewModel;
        private readonly ITreeVaultSharingService _treeSharingManager;

        private DataManager _dataManager;
        private WorkItem _workItem;
        /// <summary>
        /// Replaced on every ResetCancellationTokenSource call. The previous source is cancelled,
        /// so only the most recent UpdateTextStatus run can reach SetTextStatus.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Guards _cts so that two threads resetting at once cannot both dispose the same source or
        /// leave one source undisposed.
        /// </summary>
        private readonly object _ctsLockObject = new object();
        /// <summary>
        /// When true, the widget follows root work item service additions and removals so it can
        /// pick up or drop the DataManager and the file sync service by itself.
        /// </summary>
        private bool _isAlwaysPresent;

        private IExistenceOriginalFileWatcher _tvExistenceFileWatcher;
        /// <summary>
        /// Remembers the kind of the last incremental upload failure.
        /// AnalyzeExceptionFromSyncFailed compares against it to tell a first database error from a
        /// repeated one, and an Updated notification resets it to None.
        /// </summary>
        private IncrementalUploadErrorType _lastSyncErrorType;
        /// <summary>
        /// Job id taken from the last database-type sync failure.
        /// IncrementalUploadFailedSendReportExecuted passes it on.
        /// </summary>
        private string _lastErrorJobId;
        /// <summary>
        /// Number of sharing operations started but not yet completed. It is changed only through
        /// Interlocked and read by IsSharingOperationInProgress.
        /// </summary>
        private volatile int _sharingOpsCounter;

        public TreeVaultWidgetViewModel(
            ICloudSyncService cloudSyncService,
            ICloudSyncManagementService cloudSyncManService,
            ISmkCloudTreeUploadService cloudTreeUploadService,
            ConnectionManager connectionManager,
            IExistenceOriginalFileWatcher tvExistenceFileWatcher,
            ITreeVaultSharingService treeSharingManager,
            WorkItem workItem,
            bool isAlwaysPresent = false)
        {
            _workItem = workItem;
            _cloudSyncService = cloudSyncService;
            _cloudSyncManService = cloudSyncManService;
            _treeSharingManager = treeSharingManager;
            _treeSharingManager.GuestCountChanged += _treeSharingManager_GuestCountChanged;
            // The active model must exist before UpdateIsLoggedIn runs below, because
            // UpdateTextStatus and SetTextStatus read its upload and file sync services.
            _activeModel = new TreeVaultActiveViewModel(
                workItem,
                cloudTreeUploadService,
                _treeSharingManager,
                tvExistenceFileWatcher,
                this,
                NotifyParent,
                UploadStarted,
                UploadFinished,
                UploadFailed);
            // CopyCommand is created lazily in the property bag here, so the not-uploaded view and
            // this widget share the same command instance.
            _notUploadedViewModel = new TreeVaultWidgetNotUploadedViewModel(this.CopyCommand);
            ConnectionManager = connectionManager;
            SubscribeToConnectionManager();
            // While this stays false, SetTextStatus holds ConnectingToTreeVault. It turns true on
            // the first CloudServiceRequestCompleted event.
            IsFirstRequestOccurred = false;

            // Raises the login properties and starts the first status computation. When not logged
            // in, SetTextStatus stops at NotLoggedIn before it reads the file watcher, which is
            // assigned further down.
            UpdateIsLoggedIn();
            if (_cloudSyncService != null)
            {
                _cloudSyncService.ServiceRequestCompleted += this.CloudSyncService_ServiceRequestCompleted;
                _cloudSyncService.CloudServiceRequestCompleted += this.CloudSyncService_CloudServiceRequestCompleted;
                _cloudSyncService.HttpApiException += this.CloudSyncService_HttpApiException;
                _cloudSyncService.LoginStateChanged += CloudSyncServiceOnLoginStateChanged;
                _cloudSyncService.HasConnectionErrorChanged += CloudSyncServiceOnHasConnectionErrorChanged;
                _cloudSyncService.DocumentsChanged += CloudSyncService_DocumentsChanged;
                _cloudSyncService.LogoutedByCloud += CloudSyncService_LogoutedByCloud;

            }

            // Going through the property attaches IsExpiredChanged and raises IsExpired,
            // IsGuestAccount, IsClientOutOfDate and IsMediaSyncAllowed. The value is null when
            // there is no cloud sync service.
            UserProfileService = _cloudSyncService?.GetUserProfileService();
            FTM.Shared.Settings.Default.PropertyChanged += Default_PropertyChanged;
            _isAlwaysPresent = isAlwaysPresent;
            // Only an always-present widget reacts to services being added to or removed from the
            // root work item. Otherwise the owner must set DataManager and
            // FileSyncJaltalorCloudService itself.
            if (_isAlwaysPresent)
            {
                _workItem.RootWorkItem.Services.Added += Services_Added;
                _workItem.RootWorkItem.Services.Removed += Services_Removed;
            }

            _tvExistenceFileWatcher = tvExistenceFileWatcher;
            // A change in the original file's existence or in the first-connection state changes
            // which branch SetTextStatus takes, so both events lead into a status update.
            _tvExistenceFileWatcher.OriginalFileStatusChanged += this.TvExistenceFileWatcherOriginalFileStatusChanged;
            _tvExistenceFileWatcher.IsFirstConnectingInProcessChanged +=
                this.TvExistenceFileWatcherIsFirstConnectingInProcessChanged;
        }

        /// <summary>
        /// Returns true only when opening subscription management led to more free cloud space. It
        /// switches to the plan view, reads the user size, runs the subscription command and reads
        /// the size again. For example, 100 free before and 250 free after gives true; equal
        /// values, a missing profile service, a null size or any exception give false.
        /// </summary>
        private async Task<bool> HandleSizeLimitError()
        {
            try
            {
                // Invoke is synchronous, so both plan view commands finish before the size is
                // read. With no Dispatcher set, this step is skipped and the sizes are still
                // compared.
                Dispatcher?.Invoke(() =>
                {
                    _workItem.Commands["Plan_View"].Execute();
                    _workItem.Commands["Plan_View_Current"].Execute();
                });

                // The service is looked up again from the root work item instead of reusing
                // _cloudSyncService, so the check uses whatever service is registered at this
                // moment.
                var cloudSyncService = _workItem.RootWorkItem.Services.Get<ICloudSyncService>();
                var userProfileService = cloudSyncService?.GetUserProfileService();
                if (userProfileService == null)
                {
                    return false;
                }

                var beforeSize = await userProfileService.GetUserSizeAsync(TimeSpan.Zero, CancellationToken.None);
                // ManageTreeVaultSubscription runs the command synchronously on the dispatcher, so
                // the second size read happens only after that command's Execute has returned.
                ManageTreeVaultSubscription();

                var newSize = await userProfileService.GetUserSizeAsync(TimeSpan.Zero, CancellationToken.None);
                var newFreeSize = newSize?.GetFreeSize();
                var beforeFreeSize = beforeSize?.GetFreeSize();
                // Both free sizes are nullable. A lifted comparison with a null operand is false,
                // and the explicit null checks state the same rule: an unknown size on either side
                // never counts as growth.
                return newFreeSize > beforeFreeSize && newFreeSize != null && beforeFreeSize != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the root subscription-management command on the UI thread and waits for it. Nothing
        /// happens when Dispatcher is null.
        /// </summary>
        private void ManageTreeVaultSubscription()
        {
            Dispatcher?.Invoke(() =>
            {
                _workItem.RootWorkItem.Commands["ManageTreeVaultSubscription"].Execute();
            });
        }

        private void CloudSyncService_LogoutedByCloud(object sender, EventArgs e)
        {
            UpdateIsLoggedIn();
        }

        /// <summary>
        /// Set by the owner so that cloud events raised on other threads can be moved to the UI
        /// thread. When it is null, the BeginInvoke work in the request-completed and HTTP-error
        /// handlers does not run.
        /// </summary>
        public Dispatcher Dispatcher { get; set; }

        private void CloudSyncServiceOnHasConnectionErrorChanged(object sender, bool e)
        {
            UpdateIsLoggedIn();
        }

        /// <summary>
        /// Attached by the FileSyncJaltalorCloudService setter to whichever file sync service is
        /// current. A connection error on that service makes IsConnected false, so the login and
        /// connection properties are raised again.
        /// </summary>
        private void FileSyncJaltalorCloudServiceHasConnectionErrorChanged(object sender, bool e)
        {
            UpdateIsLoggedIn();
        }

        /// <summary>
        /// Callback from the active model. Autodetect recomputes the status and derives
        /// IsMediaUploading from it. NotCopied clears IsBackedUp but is shown only when no initial
        /// upload is running. Updated recomputes the status unless auto backup is explicitly off
        /// and clears the last error kind. Any other status is applied only while logged in and
        /// connected, and a ToBeUpdated with an exception is then classified.
        /// </summary>
        private async void NotifyParent(TreeVaultTextStatus textStatus, Exception ex)
        {
            if (textStatus == TreeVaultTextStatus.Autodetect)
            {
                SetTextStatus();
                IsMediaUploading = (TextStatus == TreeVaultTextStatus.UploadingMedia)
                                   || (TextStatus == TreeVaultTextStatus.UploadingServiceData);
            }
            else if (textStatus == TreeVaultTextStatus.NotCopied)
            {
                IsBackedUp = false;
                if (_activeModel?.CloudTreeUploadService?.IsUploading != true)
                {
                    TextStatus = TreeVaultTextStatus.NotCopied;
                }
            }
            else if (textStatus == TreeVaultTextStatus.Updated)
            {
                // The value is true only when the settings exist and auto backup is exactly false.
                // Null settings, null auto backup and true all lead to SetTextStatus.
                var allowed = TVSettings?.TreeVaultAutoBackup == false;
                if (!allowed)
                {
                    SetTextStatus();
                }

                // A successful update ends any failure sequence, so the next database error counts
                // as a first failure again.
                _lastSyncErrorType = IncrementalUploadErrorType.None;
            }
            else if (IsLoggedInAndConnected)
            {
                TextStatus = textStatus;
                if (textStatus == TreeVaultTextStatus.ToBeUpdated)
                {
                    // Runs after TextStatus is set to ToBeUpdated. The analysis may replace that
                    // status with a failure status, and an unrecognised exception leaves
                    // ToBeUpdated in place.
                    AnalyzeExceptionFromSyncFailed(ex);
                }
            }
            else if (textStatus == TreeVaultTextStatus.Autodetect)
            {
                TextStatus = textStatus;
                _lastSyncErrorType = IncrementalUploadErrorType.ConnectionFailed;
            }
        }

        /// <summary>
        /// Sorts a sync failure by its error content. A media size limit only records the error
        /// kind. A database error that carries a job id turns auto sync off and escalates from
        /// first to second failure. An HTTP service error shows Failure. A null or unmatched
        /// exception changes nothing.
        /// </summary>
        private void AnalyzeExceptionFromSyncFailed(Exception ex)
        {
            if (ex == null)
            {
                return;
            }
            if (ex.HasErrorCode(global::Sync.SMK.FTMCloud.Model.Error.CodeEnum.REACH_TREE_MEDIA_SIZE_LIMIT))
            {
                _lastSyncErrorType = IncrementalUploadErrorType.MediaLimitExceeded;
            }
            else if (ex.HasSequelizeError() && ex.TryGetJobId(out var jobId))
            {
                // With auto sync off, SetTextStatus returns early at its auto-sync check and
                // leaves the status as it is, so the failure status set just below stays visible
                // until something turns auto sync back on.
                FileSyncJaltalorCloudService.AutoSyncEnabled = false;
                // Two database errors in a row without an Updated between them give SecondTime.
                // For example, None becomes FirstTime, and then SequelizeError becomes SecondTime.
                TextStatus = (_lastSyncErrorType != IncrementalUploadErrorType.SequelizeError) ?
                                 TreeVaultTextStatus.IncrementalUpdateFailedFirstTime :
                                 TreeVaultTextStatus.IncrementalUpdateFailedSecondTime;
                _lastSyncErrorType = IncrementalUploadErrorType.SequelizeError;

                _lastErrorJobId = jobId;
            }
            else if (ex.Contains<HttpServiceException>())
            {
                TextStatus = TreeVaultTextStatus.Failure;
                _lastSyncErrorType = IncrementalUploadErrorType.ServerError;
            }
        }

        /// <summary>
        /// Stored on the active model rather than here, so it reads null when there is no active
        /// model. The setter cancels the outgoing service when it is replaced by null, moves the
        /// connection-error handler to the new service and recomputes the status.
        /// </summary>
        public IFileSyncSmkCloudService FileSyncJaltalorCloudService
        {
            get
            {
                return _activeModel?.FileSyncJaltalorCloudService;
            }
            set
            {
                if (_activeModel != null)
                {
                    if (value == null)
                    {
                        _activeModel.HideUploadingStatus();
                        var oldService = _activeModel.FileSyncJaltalorCloudService;
                        // Cancellation of the old service runs on the thread pool and is not
                        // awaited, so the setter returns before that service has stopped syncing.
                        Task.Run(
                            () =>
                                {
                                    return CancelUpdate(oldService);
                                });
                    }
                    // The handler is removed before assignment and added after it. Assigning the
                    // same instance again therefore leaves exactly one subscription.
                    if (_activeModel.FileSyncJaltalorCloudService != null)
                    {
                        _activeModel.FileSyncJaltalorCloudService.HasConnectionErrorChanged -=
                            FileSyncJaltalorCloudServiceHasConnectionErrorChanged;
                    }
                    _activeModel.FileSyncJaltalorCloudService = value;
                    if (_activeModel.FileSyncJaltalorCloudService != null)
                    {
                        _activeModel.FileSyncJaltalorCloudService.HasConnectionErrorChanged +=
                            FileSyncJaltalorCloudServiceHasConnectionErrorChanged;
                    }
                }
                // Runs even when there is no active model, because login and connection state
                // alone can still decide the status.
                UpdateTextStatus();
            }
        }

        /// <summary>
        /// Clears both backup flags. Callers then set a status or recompute it.
        /// </summary>
        private void ResetState()
        {
            IsBackedUp = false;
            IsBackingUp = false;
        }

        /// <summary>
        /// Start of an initial upload. Setting IsBackingUp also tells the active model, and Copying
        /// is shown at once without walking the SetTextStatus chain.
        /// </summary>
        private void UploadStarted()
        {
            IsBackedUp = false;
            IsBackingUp = true;
            TextStatus = TreeVaultTextStatus.Copying;
        }

        /// <summary>
        /// After a finished upload the tree counts as backed up, so SetTextStatus can move on to
        /// the sync and change checks.
        /// </summary>
        private void UploadFinished()
        {
            IsBackedUp = true;
            IsBackingUp = false;
            SetTextStatus();
        }

        /// <summary>
        /// The exception is not inspected. Any failed initial upload returns the widget to
        /// NotCopied, which makes SelectedMode show the not-uploaded view.
        /// </summary>
        private void UploadFailed(Exception ex)
        {
            IsBackedUp = false;
            IsBackingUp = false;
            TextStatus = TreeVaultTextStatus.NotCopied;
        }

        /// <summary>
        /// Only two settings affect the status: the feature switch and the option that hides the
        /// missing-original-file alert. Changes to other settings are ignored.
        /// </summary>
        private void Default_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(FTM.Shared.Settings.TreeVaultEnabled):
                    UpdateTextStatus();
                    break;
                case nameof(FTM.Shared.Settings.DoNotAlertAboutMissingTVLinkedTree):
                    UpdateTextStatus();
                    break;
            }
        }

        /// <summary>
        /// The profile service is refreshed first because IsExpired, IsGuestAccount and
        /// IsClientOutOfDate, which SetTextStatus reads, come from it. The email from the event is
        /// lower-cased while logged in and cleared otherwise.
        /// </summary>
        private void CloudSyncServiceOnLoginStateChanged(object sender, Tuple<bool, string> e)
        {
            UserProfileService = _cloudSyncService?.GetUserProfileService();

            UpdateIsLoggedIn();
            UserEmail = IsLoggedIn ? e.Item2?.ToLower() : null;
            if (!IsLoggedInAndConnected)
            {
                _activeModel?.HideUploadingStatus();
            }
            else
            {
                // Once logged in and connected again, the file sync service re-evaluates whether
                // automatic sync may run.
                FileSyncJaltalorCloudService?.UpdateAutoSyncEnabled();
            }
        }
        /// <summary>
        /// Becomes true after the first cloud service request completes and is never reset here.
        /// </summary>
        private bool IsFirstRequestOccurred { get; set; }

        /// <summary>
        /// The menu is disabled while the first connection is pending and during server
        /// maintenance. CopyCommand also checks this.
        /// </summary>
        public bool IsDisabledMenuItem => TextStatus == TreeVaultTextStatus.ConnectingToTreeVault || TextStatus == TreeVaultTextStatus.ServerMaintenance;

        /// <summary>
        /// HasFailedConnection comes from the TextStatus setter, so a NoConnection, Failure or
        /// ServerMaintenance status makes this false even when the other two checks pass.
        /// </summary>
        public bool IsLoggedInAndConnected => IsLoggedIn && IsConnected && !HasFailedConnection;

        public bool IsLoggedIn => _cloudSyncService?.IsLoggedIn ?? false;

        /// <summary>
        /// The sticky notes item is enabled when the open file is the existing linked original,
        /// compared with the default case-sensitive string equality, or when the tree already has
        /// sticky notes.
        /// </summary>
        public bool IsShowStickyNotesMenuItemEnabled
        {
            get
            {
                return DataManager != null
                       && ((_tvExistenceFileWatcher.OriginalFileStatus == OriginalFileStatus.FileExist
                            && DataManager.FileName.Equals(_tvExistenceFileWatcher.OriginalFilePath))
                           || DataManager.StickyNoteManager.HasItems);
            }
        }

        public bool HasSyncAntennaTree => _tvExistenceFileWatcher.OriginalFileStatus == OriginalFileStatus.FileExist;

        /// <summary>
        /// All three login and connection properties are raised before the status is recomputed, so
        /// bindings read the new values together with the new status.
        /// </summary>
        private void UpdateIsLoggedIn()
        {
            RaisePropertyChanged(nameof(IsLoggedIn));
            RaisePropertyChanged(nameof(IsConnected));
            RaisePropertyChanged(nameof(IsLoggedInAndConnected));
            UpdateTextStatus();
        }

        /// <summary>
        /// Cancels both the active model's source and this one, then hands out a fresh token. If
        /// UpdateTextStatus is called twice in quick succession, the first run's token is cancelled
        /// while it waits on the cloud, so it never reaches SetTextStatus and only the second run
        /// writes the status.
        /// </summary>
        private CancellationToken ResetCancellationTokenSource()
        {
            _activeModel?.ResetCancellationTokenSource();
            lock (_ctsLockObject)
            {
                // Cancel comes before Dispose so that anyone still holding the old token sees it
                // cancelled. The whole swap happens under the lock.
                _cts?.Cancel();
                _cts?.Dispose();
                // ReSharper disable once SyncChecker_AccessToModifiedClosure
                _cts = new CancellationTokenSource();
                return _cts.Token;
            }
        }

        /// <summary>
        /// Fire-and-forget status refresh. When logged out or offline it goes straight to
        /// SetTextStatus. Otherwise it first asks UpdateIsBackedUp and calls SetTextStatus only
        /// when that returns true and this run has not been superseded. Cancellation and other
        /// exceptions end the run without changing the status.
        /// </summary>
        private async void UpdateTextStatus()
        {
            var token = ResetCancellationTokenSource();
            // If another reset happens between creating this token and this check, the token is
            // already cancelled and this run stops without touching any state.
            if (token.IsCancellationRequested)
            {
                return;
            }
            // Taken from the upload service before the cloud check, so the IsBackingUp branch in
            // SetTextStatus sees the current initial-upload state.
            IsBackingUp = _activeModel?.CloudTreeUploadService?.IsUploading == true;

            try
            {
                // ConfigureAwait(true) resumes on the captured context, because the code after the
                // await sets bound properties.
                if (!IsLoggedInAndConnected || await UpdateIsBackedUp(token).ConfigureAwait(true))
                {
                    // A newer reset may have happened during the await. Throwing here keeps a
                    // stale run from overwriting the status that the newer run computes.
                    token.ThrowIfCancellationRequested();
                    SetTextStatus();
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Exceptions from the cloud check are swallowed so that this async void method
                // cannot fault the caller's context. The status keeps its previous value.
                var _ = ex.Contains<OperationCanceledException>();
            }
        }

        ///<Summary>
        /// Set correct value of TextStatus, depends on current state.
        ///</Summary>
        private void SetTextStatus()
        {
            // The checks run in priority order and the first match wins: login, cloud connection
            // error, network, maintenance, client version, subscription, first connection, initial
            // upload, missing original file, auto backup setting, backup state, auto sync, media
            // errors, pending changes, an active sync, and finally Updated.
            if (!IsLoggedIn)
            {
                TextStatus = TreeVaultTextStatus.NotLoggedIn;
                return;
            }

            if (_cloudSyncService?.HasConnectionError ?? false)
            {
                TextStatus = TreeVaultTextStatus.Failure;
                return;
            }

            if (!this.IsConnected)
            {
                TextStatus = TreeVaultTextStatus.NoConnection;
                return;
            }

            // Server maintenance is kept as it is. Only CloudSyncService_ServiceRequestCompleted
            // clears it, by switching to ConnectingToTreeVault and recomputing.
            if (TextStatus == TreeVaultTextStatus.ServerMaintenance)
            {
                return;
            }

            if (IsClientOutOfDate)
            {
                TextStatus = TreeVaultTextStatus.ClientOutOfDate;
                return;
            }
            // An expired guest account has never had a subscription, so it gets NoSubscription
            // instead of SubscriptionExpired.
            if (IsExpired)
            {
                if (IsGuestAccount)
                {
                    TextStatus = TreeVaultTextStatus.NoSubscription;
                    return;
                }

                TextStatus = TreeVaultTextStatus.SubscriptionExpired;
                return;
            }

            // While the first connection is running, or before any cloud request has completed,
            // sync-progress statuses and Updated stay as they are and anything else becomes
            // ConnectingToTreeVault. For example, Copying becomes ConnectingToTreeVault, while
            // UploadingMedia stays.
            if (_tvExistenceFileWatcher.IsFirstConnectingInProcess || !IsFirstRequestOccurred)
            {
                if (TextStatus != TreeVaultTextStatus.CopyingChanges
                    && TextStatus != TreeVaultTextStatus.UploadingServiceData
                    && TextStatus != TreeVaultTextStatus.UploadingMedia
                    && TextStatus != TreeVaultTextStatus.Updated)
                {
                    TextStatus = TreeVaultTextStatus.ConnectingToTreeVault;
                }

                return;
            }

            if (IsBackingUp)
            {
                // IsBackingUp is true only when an upload service exists, so the dereference here
                // follows from that. A queued initial upload shows a waiting status instead of
                // Copying.
                TextStatus = _activeModel.CloudTreeUploadService.IsWaitingForUploading ?
                                    TreeVaultTextStatus.InitialUploadWaiting :
                                    TreeVaultTextStatus.Copying;
                return;
            }

            // The user can turn off this alert in the settings, and then a missing original file
            // falls through to the backup checks.
            if (_tvExistenceFileWatcher.OriginalFileStatus == OriginalFileStatus.FileNotExist && !FTM.Shared.Settings.Default.DoNotAlertAboutMissingTVLinkedTree)
            {
                // The tree info is refreshed only on the transition into OriginalTreeNotFound, not
                // on each re-evaluation while the file stays missing.
                if (TextStatus != TreeVaultTextStatus.OriginalTreeNotFound)
                {
                    TextStatus = TreeVaultTextStatus.OriginalTreeNotFound;
                    _activeModel?.UpdateTreeInfo();
                }

                return;
            }

            MyFamily.Shared.ITreeVaultSettings settings = DataManager?.Settings;
            // Null when no tree is open or when the auto backup setting holds no value. IsBackedUp
            // is cleared, and NotCopied is shown only when the active model reports no running
            // upload.
            if (settings?.TreeVaultAutoBackup == null)
            {
                IsBackedUp = false;
                if (_activeModel?.CloudTreeUploadService.IsUploading == false)
                {
                    TextStatus = TreeVaultTextStatus.NotCopied;
                }

                return;
            }

            if (settings.TreeVaultAutoBackup == false)
            {
                TextStatus = TreeVaultTextStatus.NotCopied;
                return;
            }

            // IsBackedUp is set by UpdateIsBackedUp from the cloud document check, or by the
            // upload callbacks.
            if (!IsBackedUp)
            {
                TextStatus = TreeVaultTextStatus.NotCopied;
                return;
            }

            // With auto sync disabled or no file sync service, the current status is left
            // unchanged. This keeps a failure status set by AnalyzeExceptionFromSyncFailed on
            // screen. It also means the service is not null in the checks below.
            if (!(FileSyncJaltalorCloudService?.AutoSyncEnabled ?? false))
            {
                return;
            }

            // Media errors are checked before ordinary pending changes, and only when
            // IsMediaSyncEnabled is exactly true, which needs both media syncing started and media
            // included.
            if (FileSyncJaltalorCloudService?.IsSyncing != true && IsMediaSyncEnabled == true && HasMediaThatExceededSizeLimit())
            {
                TextStatus = TreeVaultTextStatus.MediaToBeUpdated;
                return;
            }

            // Pending changes show as ToBeUpdated only while no sync is running. A running sync is
            // reported by the block below instead.
            if (FileSyncJaltalorCloudService?.IsSyncing != true && HasChanges())
            {
                TextStatus = TreeVaultTextStatus.ToBeUpdated;
                return;
            }

            if (FileSyncJaltalorCloudService.IsSyncing)
            {
                // Initial service-data syncing takes priority over the other sync kinds. A sync of
                // no recognised kind still shows CopyingChanges.
                if (FileSyncJaltalorCloudService.IsInitialServiceDataSyncing)
                {
                    TextStatus = TreeVaultTextStatus.CopyingChanges;
                }
                else if (FileSyncJaltalorCloudService.IsServiceDataSyncing)
                {
                    TextStatus = TreeVaultTextStatus.UploadingServiceData;
                }
                else if (FileSyncJaltalorCloudService.IsMediaSyncing)
                {
                    TextStatus = TreeVaultTextStatus.UploadingMedia;
                }
                else
                {
                    TextStatus = TreeVaultTextStatus.CopyingChanges;
                }

                return;
            }
            TextStatus = TreeVaultTextStatus.Updated;
        }

        /// <summary>
        /// True when the journal has unsent changes, or when the media counterpart for the current
        /// media mode is not uploaded yet. For example, with no journal changes, media allowed and
        /// media not uploaded, the result is true. With media not allowed, only the service media
        /// flag counts.
        /// </summary>
        private bool HasChanges()
        {
            var changes = DataManager?.NextDB?.TreeVaultJournalJournalProvider;
            if (changes is null)
            {
                return false;
            }

            var isMediaAllowed = IsMediaAllowed(changes);

            return changes.HasChanges || (isMediaAllowed && !changes.IsMediaUploadedToTreeVault) || (!isMediaAllowed && !changes.IsServiceMediaUploaded);
        }

        /// <summary>
        /// True when any media item in the tree's media folder is reported in the Error state with
        /// its second flag set. A missing provider or folder, or any exception while reading, gives
        /// false.
        /// </summary>
        private bool HasMediaThatExceededSizeLimit()
        {
            var provider = DataManager?.NextDB?.Storage?.IDatabaseManager()?.GetCloudMediaProvider();
            if (provider == null)
            {
                return false;
            }
            try
            {
                // The media folder comes from FileUtils.FtmTreeDataFilePath rather than from
                // DataManager.FileName.
                var directory = FileUtils.GetMediaDirectory(FileUtils.FtmTreeDataFilePath);
                if (string.IsNullOrEmpty(directory))
                {
                    return false;
                }
                return provider.GetAllMediaExistanceInfo(
                                          directory,
                                          CloudMediaType.AllMedia,
                                          CloudMediaState.Error)
                               .Where(x => x.Item2).Any();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns whether SetTextStatus should run afterwards. A tree with no sync id is not
        /// backed up and returns true. A tree found in the cloud refreshes the tree info. A tree
        /// not found is checked for cloud space, and if it does not fit, NotCopied is shown and
        /// false is returned. Any exception, including cancellation, returns false.
        /// </summary>
        private async Task<bool> UpdateIsBackedUp(CancellationToken token)
        {
            var docId = DataManager?.NextDB?.TreeVaultJournalJournalProvider?.SyncId ?? Guid.Empty;
            // Guid.Empty stands for a tree that has never been linked, so there is nothing to look
            // up in the cloud. SetTextStatus then shows NotCopied.
            if (docId == Guid.Empty)
            {
                IsBackedUp = false;
                return true;
            }

            try
            {
                // Without a file sync service the tree never counts as backed up, and the cloud is
                // not queried.
                IsBackedUp = FileSyncJaltalorCloudService != null
                             && await this.IsTreeInCloud(
                                 docId.ToString(),
                                 FileSyncJaltalorCloudService.LocalFileLocationURI,
                                 token).ConfigureAwait(true);
                if (IsBackedUp)
                {
                    _activeModel?.UpdateTreeInfo();
                }
                else
                {
                    // Only the first element of the result, whether the tree fits, is used. The
                    // second element is discarded.
                    var (fits, _) = await TreeVaultAccountUtils
                                                .WillTreeFit(
                                                    _cloudSyncService,
                                                    DataManager.FileName,
                                                    DataManager.MediaDirectory,
                                                    token)
                                                .ConfigureAwait(true);
                    // Returning false keeps UpdateTextStatus from running SetTextStatus, which
                    // could otherwise replace the NotCopied set here.
                    if (!fits)
                    {
                        TextStatus = TreeVaultTextStatus.NotCopied;
                        return false;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True only when the document exists, its database is uploaded, and its last recorded file
        /// location equals this file's location URI. For example, a document last uploaded from a
        /// different file location gives false even though it exists. Each cloud call is limited to
        /// 30 seconds.
        /// </summary>
        private async Task<bool> IsTreeInCloud(string documentId, Uri fileLocationUri, CancellationToken token)
        {
            if (_cloudSyncService?.Documents == null)
            {
                return false;
            }
            var document = _cloudSyncService.Documents.GetDocument(documentId);
            var status = await document.GetDocumentStatus(TimeSpan.FromSeconds(30), token);
            var isInCloud = status.Exists && status.DatabaseAlreadyUploaded;
            if (isInCloud)
            {
                // This call takes the timeout but not the cancellation token, so cancellation is
                // only seen during the status request.
                isInCloud = (await document.GetModel(TimeSpan.FromSeconds(30))).LastFileLocationURI
                            == fileLocationUri.AbsoluteUri;
            }
            return isInCloud;
        }

        /// <summary>
        /// Stored in the property bag. Assigning a different instance moves the two sharing
        /// handlers from the old service to the new one, and assigning the same instance does
        /// nothing.
        /// </summary>
        private IDocumentCloudService DocumentCloudService
        {
            get => Get<IDocumentCloudService>();
            set
            {
                if (DocumentCloudService != value)
                {
                    if (DocumentCloudService != null)
                    {
                        DocumentCloudService.SharingOperationExecuted -= DocumentCloudService_SharingOperationExecuted;
                        DocumentCloudService.SharingOperationCompleted -= DocumentCloudService_SharingOperationCompleted;
                    }

                    if (value != null)
                    {
                        value.SharingOperationExecuted += DocumentCloudService_SharingOperationExecuted;
                        value.SharingOperationCompleted += DocumentCloudService_SharingOperationCompleted;
                    }

                    Set(value);
                }
            }
        }

        /// <summary>
        /// The counter rises at once, but the change is announced only after two seconds. Work that
        /// completes within one second raises false on completion and false again at two seconds,
        /// so no busy state shows. Work lasting five seconds shows busy from two seconds to five.
        /// </summary>
        private async void DocumentCloudService_SharingOperationExecuted(object sender, EventArgs e)
        {
            Interlocked.Increment(ref _sharingOpsCounter);
            await Task.Delay(TimeSpan.FromSeconds(2)).ConfigureAwait(true);
            RaisePropertyChanged(nameof(this.IsSharingOperationInProgress));
        }

        /// <summary>
        /// Decrements and announces at once. A later delayed announcement from the matching start
        /// then reads the lowered counter.
        /// </summary>
        private void DocumentCloudService_SharingOperationCompleted(object sender, TreeSharingOperationCompletedEventArgs e)
        {
            Interlocked.Decrement(ref _sharingOpsCounter);
            RaisePropertyChanged(nameof(this.IsSharingOperationInProgress));
        }

        /// <summary>
        /// Read from a volatile field, so a binding sees the latest count without a lock.
        /// </summary>
        public bool IsSharingOperationInProgress => _sharingOpsCounter > 0;

        #region TreeVaultMenuItem public API

        /// <summary>
        /// Written by the TextStatus setter from the stored status. It feeds
        /// IsLoggedInAndConnected.
        /// </summary>
        public bool HasFailedConnection
        {
            get => Get<bool>();
            set
            {
                if (Get<bool>() != value)
                {
                    Set(value);
                }
            }
        }

        /// <summary>
        /// Gain or set backup state.
        /// </summary>
        public bool IsBackedUp
        {
            get => Get<bool>();
            set
            {
                if (Get<bool>() != value)
                {
                    Set(value);
                }
            }
        }

        /// <summary>
        /// Gain or set IsBackingUp.
        /// </summary>
        public bool IsBackingUp
        {
            get => Get<bool>();
            set
            {
                // Unlike the other flags, this setter stores the value even when it has not
                // changed, and always copies it to the active model.
                Set(value);
                if (_activeModel != null)
                {
                    _activeModel.IsBackingUp = value;
                }
            }
        }

        public bool IsMediaUploading
        {
            get => Get<bool>();
            set
            {
                if (IsMediaUploading != value)
                {
                    Set(value);
                }
            }
        }

        public bool? IsMediaSyncAllowed => this.UserProfileService?.IsMediaAllowed;

        /// <summary>
        /// Has three states. It is null while media syncing has not started or no tree is open, and
        /// otherwise follows the include-media setting. The setter writes the setting and
        /// recomputes the status only when the current status is now stale: media turned off while
        /// MediaToBeUpdated, or turned on while Updated.
        /// </summary>
        public bool? IsMediaSyncEnabled
        {
            get
            {
                MyFamily.Shared.ITreeVaultSettings settings = DataManager?.Settings;
                if ((settings?.TreeVaultMediaStartSyncing ?? false) == false)
                {
                    return null;
                }

                return settings?.TreeVaultIncludeMedia == true;
            }

            set
            {
                MyFamily.Shared.ITreeVaultSettings settings = DataManager?.Settings;
                if (settings == null)
                {
                    return;
                }
                // Writing the value it already holds is a no-op, and no property change is raised.
                if (settings.TreeVaultIncludeMedia == value)
                {
                    return;
                }

                settings.TreeVaultIncludeMedia = value;
                RaisePropertyChanged(nameof(IsMediaSyncEnabled));
                
                // Turning media off removes the reason for MediaToBeUpdated, and turning it on may
                // bring back media errors hidden behind Updated. Other statuses do not depend on
                // this flag.
                if (settings.TreeVaultIncludeMedia == false && TextStatus == TreeVaultTextStatus.MediaToBeUpdated
                || settings.TreeVaultIncludeMedia == true && TextStatus == TreeVaultTextStatus.Updated)
                {
                    this.SetTextStatus();
                }
                
            }
        }

        /// <summary>
        /// Enabled only when the open file is the existing linked original tree.
        /// </summary>
        public ICommand IncludeMediaCommand =>
            Get<ICommand>()
            ?? CreateCommand(() => IncludeMediaCommandExecuted(), () => IncludeMediaCommandCanExecute(), "IncludeMediaCommand");

        /// <summary>
        /// Works only before media syncing has started. It runs the add-media step of the setup
        /// wizard, and only an explicit yes enables media and shows the background-upload notice
        /// owned by the main process window. Exceptions from the wizard or the dialog are
        /// swallowed.
        /// </summary>
        private void IncludeMediaCommandExecuted()
        {
            MyFamily.Shared.ITreeVaultSettings settings = DataManager?.Settings;
            if (settings == null)
            {
                return;
            }

            if (settings.TreeVaultMediaStartSyncing)
            {
                return;
            }

            try
            {
                var setup = TreeSetupWizard.AddMedia(_workItem);
                if (setup.IncludeMedia == true)
                {
                    IsMediaSyncEnabled = true;
                    var closeButton = MessageBoxPredefinedButtonInfoFactory.CreateClose();
                    _workItem.Services.Get<IFTMMessageBoxService>()
                              .CreateStandardDialog(
                                  GlobalStrings.TreeVaultCloudServices,
                                  GlobalStrings.UploadingMediaInBackgroundTitleWindow,
                                  GlobalStrings.UploadingMediaInBackgroundTVMessage,
                                  MessageBoxService.Image.Information,
                                  new[] { closeButton },
                                  closeButton,
                                  Process.GetCurrentProcess().MainWindowHandle).Show();
                }
            }
            catch (Exception)
            {
            }
        }

        private bool IncludeMediaCommandCanExecute()
        {
            // The backing field is checked directly. The comparison below ignores case.
            if (_dataManager == null)
            {
                return false;
            }

            return _tvExistenceFileWatcher.OriginalFileStatus == OriginalFileStatus.FileExist
                   && DataManager.FileName.Equals(_tvExistenceFileWatcher.OriginalFilePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Each profile flag falls back to false when there is no profile service.
        /// </summary>
        public bool IsExpired => _userProfileService?.IsExpired == true;

        public bool IsClientOutOfDate => _userProfileService?.IsClientOutOfDate ?? false;

        public bool IsGuestAccount => _userProfileService?.IsGuestAccount == true;

        /// <summary>
        ///     Gets the selected mode's view model.
        /// </summary>
        public ViewModelBase SelectedMode =>
            TextStatus == TreeVaultTextStatus.NotCopied ?
                (ViewModelBase)_notUploadedViewModel :
                _activeModel;

        /// <summary>
        /// Always enabled. It runs the root login command.
        /// </summary>
        public ICommand LoginCommand =>
            Get<ICommand>() ?? CreateCommand(() => LoginCommandExecuted(), "LoginCommand");

        /// <summary>
        /// True for the always-present instance, which follows work item services itself.
        /// </summary>
        public bool IsToolbarButton => _isAlwaysPresent;

        private void LoginCommandExecuted()
        {
            _workItem.RootWorkItem.Commands["LoginWindowTreeVault"].Execute();
        }

        /// <summary>
        /// True while no DataManager is assigned.
        /// </summary>
        public bool IsDatabaseClosed => _dataManager == null;

        public ICommand LogoutCommand =>
            Get<ICommand>() ?? CreateCommand(() => LogoutCommandExecuted(), "LogoutCommand");

        /// <summary>
        /// Pattern matching picks the branch by service type. An IDataService is cast with as, so
        /// an IDataService that is not a DataManager sets DataManager to null. The document service
        /// is looked up by the linked original file's sync id.
        /// </summary>
        private void Services_Added(object sender, DataEventArgs<object> e)
        {
            if (!_isAlwaysPresent)
            {
                return;
            }

            switch (e.Data)
            {
                case IFileSyncSmkCloudService _:
                    FileSyncJaltalorCloudService = (IFileSyncSmkCloudService)e.Data;
                    break;
                case IDataService _:
                    DataManager = e.Data as DataManager;
                    RaisePropertyChanged(nameof(IsDatabaseClosed));
                    DocumentCloudService = _cloudSyncService?.Documents?.GetDocument(_tvExistenceFileWatcher.OriginalFileSyncId);
                    break;
            }
        }

        /// <summary>
        /// Clearing the file sync service runs its setter, which cancels the old service's sync.
        /// Clearing DataManager abandons pending status checks and detaches the journal handler.
        /// </summary>
        private void Services_Removed(object sender, DataEventArgs<object> e)
        {
            if (!_isAlwaysPresent)
            {
                return;
            }

            switch (e.Data)
            {
                case IFileSyncSmkCloudService _:
                    FileSyncJaltalorCloudService = null;
                    break;
                case IDataService _:
                    DataManager = null;
                    RaisePropertyChanged(nameof(IsDatabaseClosed));
                    DocumentCloudService = null;
                    break;
            }
        }

        private void LogoutCommandExecuted()
        {
            _workItem.RootWorkItem.Commands["LogoutTreeVault"].Execute();
        }

        /// <summary>
        /// Enabled for guest accounts, or when a tree is open, and never while the first connection
        /// or server maintenance disables the menu.
        /// </summary>
        public RelayCommand CopyCommand =>
            Get<RelayCommand>() ?? CreateCommand(this.CopyCommandExecuted, this.CopyCommandCanExecuted, "CopyCommand");

        private bool CopyCommandCanExecuted()
        {
            return (this.IsGuestAccount || !IsDatabaseClosed) && !this.IsDisabledMenuItem;
        }

        /// <summary>
        /// Offers an upload when the file is not linked to a cloud copy, and a reupload in every
        /// other file state.
        /// </summary>
        public string CopyCommandHeader
        {
            get
            {
                return _tvExistenceFileWatcher?.OriginalFileStatus == OriginalFileStatus.NotLinked 
                            ? GlobalStrings.UploadToTreeVaultButton
                            : GlobalStrings.ReuploadToTreeVaultButton;
            }
        }

        /// <summary>
        /// Guest and expired accounts are sent to subscription management. An unlinked file starts
        /// a first upload through the sync event, and a linked one runs the reupload command.
        /// </summary>
        private void CopyCommandExecuted()
        {
            if (IsDatabaseClosed)
            {
                return;
            }

            if (IsGuestAccount || IsExpired)
            {
                ShowTreeVaultPage(TreeVaultManagerView.ManageSub);
                return;
            }

            if (_tvExistenceFileWatcher?.OriginalFileStatus == OriginalFileStatus.NotLinked)
            {
                UploadTree();
            }
            else
            {
                _workItem.Commands["REUploadToTreeVault"].Execute();
            }
        }

        public RelayCommand OptionsCommand =>
            Get<RelayCommand>() ?? CreateCommand(this.OptionsCommandExecuted, "OptionsCommand");

        /// <summary>
        /// Needs an open tree with a sync id. After the options dialog is confirmed, it writes and
        /// commits the settings and starts an immediate sync when a setting changed from exactly
        /// false to on. For example, auto backup going from false to true syncs, true to false does
        /// not, and include media going from unset to true does not.
        /// </summary>
        private async void OptionsCommandExecuted()
        {
            if (DataManager != null)
            {
                var uploadJournal = DataManager?.NextDB?.TreeVaultJournalJournalProvider;
                if ((uploadJournal?.SyncId ?? Guid.Empty) == Guid.Empty)
                {
                    return;
                }

                MyFamily.Shared.ITreeVaultSettings settings = DataManager?.Settings;

                var viewModel = new TreeVaultUploadOptionsViewModel(
                    DataManager?.NextDB?.TreeVaultJournalJournalProvider,
                    this.ManageTreeVaultSubscription,
                    settings.TreeVaultAutoBackup == true,
                    settings.TreeVaultIncludeMedia == true);

                var dlg = new PlanNewProjectPanel.NewTreeVault.TreeVaultUploadOptionsDialog { DataContext = viewModel };
                // The dialog is owned by the first open Windows Forms form, so it stays on top of
                // the main window while it is modal.
                var mainFormHnd = System.Windows.Forms.Application.OpenForms[0].Handle;
                var wnd = new WindowInteropHelper(dlg);
                wnd.EnsureHandle();
                wnd.Owner = mainFormHnd;
                if (dlg.ShowDialog() == true)
                {
                    // Each flag is true when the old setting was exactly false. Together with the
                    // new value, they detect a switch from off to on.
                    var previousAutoBackup = settings.TreeVaultAutoBackup == false;
                    var previousIncludeMedia = settings.TreeVaultIncludeMedia == false;
                    var somethingChanged = previousAutoBackup && viewModel.AutoBackup;
                    if (previousIncludeMedia && viewModel.IncludeMedia)
                    {
                        somethingChanged = true;
                    }

                    settings.TreeVaultAutoBackup = viewModel.AutoBackup;
                    settings.TreeVaultIncludeMedia = viewModel.IncludeMedia;
                    // Runs after the new include-media value is stored, so the journal's
                    // media-allowed state is re-evaluated against it before the commit.
                    DataManager?.NextDB?.TreeVaultJournalJournalProvider?.ResetIsMediaAllowed();
                    DataManager?.NextDB?.DbSettingsManager.SettingsProvider.Commit();
                    if (somethingChanged)
                    {
                        if (_activeModel?.FileSyncJaltalorCloudService != null)
                        {
                            await _activeModel.FileSyncJaltalorCloudService.SyncNow(true).ConfigureAwait(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the auto backup choice, then fires a global event asking for the tree to be
        /// uploaded. The handler of that event does the actual upload.
        /// </summary>
        private void UploadTree()
        {
            MyFamily.Shared.ITreeVaultSettings settings = DataManager?.Settings;
            settings?.ResetTreeVaultAutoBackup();
            _workItem.RootWorkItem.EventTopics["UpdateTreeVaultSync"].Fire(
                this,
                new TreeVaultEventArgs { HasToBeUploaded = true },
                _workItem,
                PublicationScope.Global);
        }

        public RelayCommand OpenTreesExplorerCommand => Get<RelayCommand>() ?? CreateCommand(this.OpenTreesExplorerExecute, "OpenTreesExplorerCommand");

        /// <summary>
        /// The dashboard opens on the cloud tab, and then the previously stored tab value is put
        /// back. If the stored value was not a tab value, Recent is put back instead.
        /// </summary>
        private void OpenTreesExplorerExecute()
        {
            object state = _workItem.RootWorkItem.State["TreeDashBoardView"];
            TreeDashBoardViewModel.TreeDashBoardView tab;
            if (state is TreeDashBoardViewModel.TreeDashBoardView)
            {
                tab = (TreeDashBoardViewModel.TreeDashBoardView)state;
            }
            else
            {
                tab = TreeDashBoardViewModel.TreeDashBoardView.Recent;
            }
            this._workItem.RootWorkItem.State["TreeDashBoardView"] = TreeDashBoardViewModel.TreeDashBoardView.TreeVault;
            this._workItem.RootWorkItem.Commands["OpenTreeDashBoard"].Execute();
            this._workItem.RootWorkItem.State["TreeDashBoardView"] = tab;
        }

        public RelayCommand OpenAlbumWalkGalleryCommand => this.Get<RelayCommand>()
                                                           ?? CreateCommand(
                                                               this.OpenAlbumWalkGalleryExecute,
                                                               this.OpenAlbumWalkGalleryCanExecute,
                                                               "OpenAlbumWalkGalleryCommand");

        private bool OpenAlbumWalkGalleryCanExecute()
        {
            return !IsDatabaseClosed;
        }

        private void OpenAlbumWalkGalleryExecute()
        {
            this._workItem.RootWorkItem.Commands["OpenAlbumWalkGallery"].Execute();
        }

        public RelayCommand UnlinkTreeCommand =>
            Get<RelayCommand>() ?? CreateCommand(() => UnlinkTreeExecute(), "UnlinkTreeCommand");

        /// <summary>
        /// Only an explicit confirmation runs the unlink command. Closing the window, which returns
        /// false or null, cancels.
        /// </summary>
        private void UnlinkTreeExecute()
        {
            var result = new ConfirmationTreeVaultWindow(
                System.Windows.Forms.Application.OpenForms[0].Handle,
                NewTreeVaultResources.UnlinkTitle,
                NewTreeVaultResources.UnlinkMessage,
                NewTreeVaultResources.UnlinkWindowTitle).ShowDialog();
            if (result != true)
            {
                return;
            }

            _workItem.RootWorkItem.Commands["UnlinkTree"].Execute();
        }

        public RelayCommand HistoricalWeatherCommand =>
            Get<RelayCommand>() ?? CreateCommand(() => HistoricalWeatherExecute(), "HistoricalWeatherCommand");

        private void HistoricalWeatherExecute()
        {
            // Expired and guest accounts are sent to subscription management instead of the
            // requested feature.
            var command = IsExpired || IsGuestAccount ? "ManageTreeVaultSubscription" : "HistoricalWeather";
            _workItem.RootWorkItem.Commands[command].Execute();
        }

        public RelayCommand ManageAccountCommand =>
            Get<RelayCommand>() ?? CreateCommand(() => ManageAccountCommandExecute(), "ManageAccountCommand");

        private void ManageAccountCommandExecute()
        {
            // Expired and guest accounts are sent to subscription management instead of the
            // account page.
            var command = IsExpired || IsGuestAccount ? "ManageTreeVaultSubscription" : "ManageTreeVault";
            _workItem.RootWorkItem.Commands[command].Execute();
        }

        public RelayCommand ShowNextOfKinViewCommand => Get<RelayCommand>() ?? CreateCommand(() => ShowNextOfKinPageExecute(), "ShowNextOfKinViewCommand");

        private void ShowNextOfKinPageExecute()
        {
            // Guest accounts see the registration page instead of the account page.
            var view = TreeVaultManagerView.ManageAccount;
            if (this.IsGuestAccount)
            {
                view = TreeVaultManagerView.Register;
            }

            this.ShowTreeVaultPage(view);
        }

        public RelayCommand FTMDownloadFamousTreesCommand =>
            Get<RelayCommand>()
            ?? CreateCommand(() => FTMDownloadFamousTreesExecute(), "FTMDownloadFamousTreesCommand");

        private void FTMDownloadFamousTreesExecute()
        {
            // Opens the URL configured for the current location set in the default browser.
            Utils.OpenUrlInBrowser(((ILocationSet)LocationProvider.Current).TreeVaultDownloadFamousTreesURL.AbsoluteUri);
        }

        public RelayCommand ShowFTMConnectViewCommand =>
            Get<RelayCommand>()
            ?? CreateCommand(() => ShowFTMConnectPageExecute(), "ShowFTMConnectViewCommand");

        private void ShowFTMConnectPageExecute()
        {
            this.ShowTreeVaultPage(TreeVaultManagerView.FtmConnect);
        }

        public RelayCommand ShowFTMAWalkViewCommand => Get<RelayCommand>()
                                                       ?? CreateCommand(
                                                           () => ShowFTMAwalkPageExecute(),
                                                           "ShowFTMAWalkViewCommand");

        private void ShowFTMAwalkPageExecute()
        {
            this.ShowTreeVaultPage(TreeVaultManagerView.FtmAWalk);
        }

        /// <summary>
        /// Asks the account manager window to show the given page by firing a global event topic.
        /// If the topic indexer returns null, nothing is fired.
        /// </summary>
        private void ShowTreeVaultPage(TreeVaultManagerView view)
        {
            this._workItem.RootWorkItem.EventTopics["ShowUrlOnManageTreeVaultWindow"]?.Fire(this, new EventArgs<TreeVaultManagerView>(view), this._workItem.RootWorkItem, PublicationScope.Global);
        }

        /// <summary>
        /// Gets or sets the selected status.
        /// </summary>
        public TreeVaultTextStatus TextStatus
        {
            get => _textStatus;
            // Setter rule: while signed in, any value is stored. While signed out, only Autodetect
            // and NotLoggedIn are stored and every other value is dropped. The dependent properties below are still
            // raised either way, so bindings re-read them even when the value was rejected.
            set
            {
                if (_cloudSyncService?.IsLoggedIn ?? false )
                {
                    _textStatus = value;
                    if (value == TreeVaultTextStatus.NotCopied)
                    {
                        // Going back to NotCopied clears the tree info shown by the active model.
                        _activeModel?.ResetTreeInfo();
                    }
                    RaisePropertyChanged(nameof(TextStatus));
                }
                else if (value == TreeVaultTextStatus.Autodetect || value == TreeVaultTextStatus.NotLoggedIn)
                {
                    _textStatus = value;
                    RaisePropertyChanged(nameof(TextStatus));
                }

                // Derived from the stored status, not from the requested one. A dropped value
                // while logged out leaves HasFailedConnection based on the previous status.
                HasFailedConnection = FailTreeVaultConnectionStates.Contains(_textStatus);
                RaisePropertyChanged(nameof(IsDisabledMenuItem));
                RaisePropertyChanged(nameof(CaptionText));
                RaisePropertyChanged(nameof(CaptionTextHint));
                RaisePropertyChanged(nameof(this.SelectedMode));
                RaisePropertyChanged(nameof(this.IsLoggedInAndConnected));
            }
        }

        /// <summary>
        /// A fresh iterator on every read, holding the three statuses that count as a failed
        /// connection.
        /// </summary>
        private IEnumerable<TreeVaultTextStatus> FailTreeVaultConnectionStates
        {
            get
            {
                yield return TreeVaultTextStatus.NoConnection;
                yield return TreeVaultTextStatus.Failure;
                yield return TreeVaultTextStatus.ServerMaintenance;
            }
        }

        /// <summary>
        /// Looks up the caption for the current status. A status with no entry in the table gives
        /// an empty string.
        /// </summary>
        public string CaptionText
            => _textStatusToString.TryGetValue(TextStatus, out var result) ? result.Header : string.Empty;

        public string CaptionTextHint
            => _textStatusToString.TryGetValue(TextStatus, out var result) ? result.Hint : string.Empty;

        /// <summary>
        /// A new value first cancels pending checks for the old tree. The journal handler is
        /// detached only when the value becomes null. Then the active model receives the new
        /// manager and the status is recomputed, and for a non-null manager the journal handler is
        /// attached and the tree info refreshed.
        /// </summary>
        public DataManager DataManager
        {
            get => _dataManager;
            set
            {
                if (value != _dataManager)
                {
                    ResetCancellationTokenSource();
                    if (value == null)
                    {
                        DetachDataManagerHandlers(_dataManager);
                    }

                    _dataManager = value;

                    if (_activeModel != null)
                    {
                        _activeModel.DataManager = _dataManager;
                        // The asynchronous check starts before the journal handler is attached.
                        // Later journal changes then run SetTextStatus directly.
                        UpdateTextStatus();
                        _activeModel.IsIndeterminate = false;
                    }

                    if (_dataManager != null)
                    {
                        AttachDataManagerHandlers(_dataManager);
                        _activeModel?.UpdateTreeInfo();
                    }
                }
            }
        }

        private void AttachDataManagerHandlers(DataManager dm)
        {
            if (dm?.NextDB?.TreeVaultJournalJournalProvider == null)
            {
                return;
            }

            dm.NextDB.TreeVaultJournalJournalProvider.HasChangesChanged += this.HasChangesChanged;
        }

        private void DetachDataManagerHandlers(DataManager dm)
        {
            if (dm?.NextDB?.TreeVaultJournalJournalProvider == null)
            {
                return;
            }

            dm.NextDB.TreeVaultJournalJournalProvider.HasChangesChanged -= this.HasChangesChanged;
        }

        /// <summary>
        /// Runs SetTextStatus directly, with no cloud lookup, each time the journal's
        /// pending-change flag flips.
        /// </summary>
        private void HasChangesChanged(object sender, bool e)
        {
            SetTextStatus();
        }

        /// <summary>
        /// Gain or set error title. 
        /// </summary>
        public string ErrorTitle
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// Gain or set error message.
        /// </summary>
        public string ErrorMessage
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// A missing or disposed DataManager counts as read-only.
        /// </summary>
        public bool IsDatabaseReadOnly => (_dataManager?.IsDisposed ?? true) || _dataManager.IsReadOnly;

        /// <summary>
        /// Moves the IsExpiredChanged handler to the new service and raises every property derived
        /// from the profile. Assigning the same instance returns early.
        /// </summary>
        private IUserProfileService UserProfileService
        {
            get => this._userProfileService;
            set
            {
                if (this._userProfileService == value)
                {
                    return;
                }
                if (this._userProfileService != null)
                {
                    this._userProfileService.IsExpiredChanged -= this.UserProfileServiceOnIsExpiredChanged;
                }

                this._userProfileService = value;
                if (this._userProfileService != null)
                {
                    this._userProfileService.IsExpiredChanged += this.UserProfileServiceOnIsExpiredChanged;
                }
                RaisePropertyChanged(nameof(IsExpired));
                RaisePropertyChanged(nameof(IsGuestAccount));
                RaisePropertyChanged(nameof(IsClientOutOfDate));
                RaisePropertyChanged(nameof(IsMediaSyncAllowed));
            }
        }

        /// <summary>
        /// Re-evaluates the status and turns auto backup off when the account has expired and the
        /// tree is not backed up. IsBackedUp is read before the asynchronous cloud check in
        /// UpdateTextStatus has finished, so it may still hold its earlier value.
        /// </summary>
        private void UserProfileServiceOnIsExpiredChanged(object sender, bool? e)
        {
            RaisePropertyChanged(nameof(IsExpired));
            this.UpdateTextStatus();
            if (!this.IsBackedUp && this.IsExpired)
            {
                MyFamily.Shared.ITreeVaultSettings settings = DataManager?.Settings;
                if (settings != null)
                {
                    settings.TreeVaultAutoBackup = false;
                }
            }
        }

        /// <summary>
        /// A guest count change can enable or disable sharing and changes the tree info shown.
        /// </summary>
        private void _treeSharingManager_GuestCountChanged(object sender, EventArgs e)
        {
            this.ShareAntenaTreeCommand?.RaiseCanExecuteChanged();
            _activeModel?.UpdateTreeInfo();
        }

        public RelayCommand ShareAntenaTreeCommand =>
            Get<RelayCommand>() ?? CreateCommand(() => TreeSharingCommandExecute(), () => TreeSharingCommandCanExecute(), "ShareAntenaTreeCommand");

        /// <summary>
        /// Enabled for the existing linked original tree, compared without regard to case, or for
        /// any guest account when a tree is open.
        /// </summary>
        private bool TreeSharingCommandCanExecute()
        {
            if (DataManager == null)
            {
                return false;
            }

            return (this._tvExistenceFileWatcher.OriginalFileStatus == OriginalFileStatus.FileExist
                    && this.DataManager.FileName.Equals(this._tvExistenceFileWatcher.OriginalFilePath, StringComparison.OrdinalIgnoreCase))
                   || this.IsGuestAccount;
        }

        private void TreeSharingCommandExecute()
        {
            // Expired and guest accounts go to subscription management instead of the invitation.
            if (this.IsExpired || this.IsGuestAccount)
            {
                _workItem.RootWorkItem.Commands["ManageTreeVaultSubscription"].Execute();
                return;
            }

            this._treeSharingManager?.SendInvitationEmail();
        }

        public ICommand ViewSharingDetailsCommand => Get<ICommand>() ?? CreateCommand(() => ViewSharingDetailsCommandExecute(), () => ViewSharingDetailsCommandCanExecute(), "ViewSharingDetailsCommand");

        /// <summary>
        /// Enabled when the open tree is the linked original and has at least one guest. A guest
        /// account also enables it. No tree open always disables it.
        /// </summary>
        private bool ViewSharingDetailsCommandCanExecute()
        {
            if (DataManager == null)
            {
                return false;
            }

            var canBeExecuted = (this._tvExistenceFileWatcher.OriginalFileStatus == OriginalFileStatus.FileExist
                    && this.DataManager.FileName.Equals(this._tvExistenceFileWatcher.OriginalFilePath, StringComparison.OrdinalIgnoreCase))
                   && (this._treeSharingManager?.GuestCount ?? 0) > 0;
            if (!canBeExecuted)
            {
                canBeExecuted = IsGuestAccount;
            }

            return canBeExecuted;
        }

        private void ViewSharingDetailsCommandExecute()
        {
            if (this.IsGuestAccount)
            {
                this._workItem.RootWorkItem.Commands["ManageTreeVaultSubscription"].Execute();
            }
            else
            {
                this._treeSharingManager?.ShowInvitedPersonDetailsDlg();
            }
        }

        #endregion

        #region IDisposable support.

        /// <summary>
        /// The active model is disposed first. Assigning null to FileSyncJaltalorCloudService then
        /// cancels sync through its setter, and the file watcher is released last.
        /// </summary>
        public void Dispose()
        {
            _activeModel?.Dispose();
            // Disconnect from cloud services events.
            if (_cloudSyncService != null)
            {
                _cloudSyncService.LoginStateChanged -= CloudSyncServiceOnLoginStateChanged;
                _cloudSyncService.HasConnectionErrorChanged -= CloudSyncServiceOnHasConnectionErrorChanged;
                _cloudSyncService.HttpApiException -= this.CloudSyncService_HttpApiException;
                _cloudSyncService.CloudServiceRequestCompleted -= this.CloudSyncService_CloudServiceRequestCompleted;
                _cloudSyncService.ServiceRequestCompleted -= this.CloudSyncService_ServiceRequestCompleted;
                _cloudSyncService.DocumentsChanged -= this.CloudSyncService_DocumentsChanged;
                _cloudSyncService.LogoutedByCloud -= CloudSyncService_LogoutedByCloud;
            }

            _treeSharingManager.GuestCountChanged -= _treeSharingManager_GuestCountChanged;
            if (_isAlwaysPresent)
            {
                _workItem.RootWorkItem.Services.Added -= Services_Added;
                _workItem.RootWorkItem.Services.Removed -= Services_Removed;
            }

            // Goes through the setter, which hides the uploading status, cancels the old service's
            // sync on the thread pool and detaches its connection-error handler.
            FileSyncJaltalorCloudService = null;

            FTM.Shared.Settings.Default.PropertyChanged -= Default_PropertyChanged;
            this.UnsubscribeToConnectionManager();

            if (_tvExistenceFileWatcher != null)
            {
                _tvExistenceFileWatcher.OriginalFileStatusChanged -= this.TvExistenceFileWatcherOriginalFileStatusChanged;
                _tvExistenceFileWatcher.IsFirstConnectingInProcessChanged -=
                    this.TvExistenceFileWatcherIsFirstConnectingInProcessChanged;
            }

            _tvExistenceFileWatcher = null;
        }

        /// <summary>
        /// Can be null. In that case no connection events arrive and IsConnected is false.
        /// </summary>
        private ConnectionManager ConnectionManager { get; }

        private void SubscribeToConnectionManager()
        {
            if (ConnectionManager == null)
            {
                return;
            }

            ConnectionManager.ConnectionStateChangedEvent += ConnectionManager_ConnectionStateChangedEvent;
        }

        /// <summary>
        /// Backup is offered only while connected. A connection change abandons pending checks,
        /// raises the login properties, cancels any upload or sync when offline, re-evaluates auto
        /// sync when online, and ends with a synchronous SetTextStatus.
        /// </summary>
        private async void ConnectionManager_ConnectionStateChangedEvent(
            object sender,
            ConnectionStateChangedEventArgs e)
        {
            if (_activeModel != null)
            {
                _activeModel.CanBackupNow = e.CurrentState == ConnectionState.Connected;
            }

            ResetCancellationTokenSource();
            UpdateIsLoggedIn();
            if (!this.IsConnected)
            {
                _activeModel?.HideUploadingStatus();
                try
                {
                    // HTTP service errors during cancellation are swallowed, so losing the
                    // connection while a call is running does not break the status update that
                    // follows.
                    await CancelUploadAndSync(CancellationReason.ConnectionChange);
                }
                catch (HttpServiceException)
                {
                    // No exception in ConnectionStateChangedEvent
                }
            }
            else
            {
                FileSyncJaltalorCloudService?.UpdateAutoSyncEnabled();
            }

            SetTextStatus();
        }

        /// <summary>
        /// The initial upload is cancelled only while it is running, with the given reason.
        /// Incremental sync is cancelled afterwards either way.
        /// </summary>
        private async Task CancelUploadAndSync(CancellationReason reason = CancellationReason.None)
        {
            if (_activeModel != null)
            {
                var cloudTreeUploadService = _activeModel.CloudTreeUploadService;
                if (cloudTreeUploadService != null && cloudTreeUploadService.IsUploading)
                {
                    await cloudTreeUploadService.Cancel(reason);
                }

                await CancelUpdate(_activeModel.FileSyncJaltalorCloudService);
            }
        }

        /// <summary>
        /// Static, so it can run on the thread pool with only the service passed in. Auto sync is
        /// always turned off, and Cancel is awaited only while a sync is running.
        /// </summary>
        private static async Task CancelUpdate(IFileSyncSmkCloudService fileSyncJaltalorCloudService)
        {
            if (fileSyncJaltalorCloudService != null)
            {
                fileSyncJaltalorCloudService.AutoSyncEnabled = false;
                if (fileSyncJaltalorCloudService.IsSyncing)
                {
                    await fileSyncJaltalorCloudService.Cancel();
                }
            }
        }

        private void UnsubscribeToConnectionManager()
        {
            if (ConnectionManager == null)
            {
                return;
            }

            ConnectionManager.ConnectionStateChangedEvent -= ConnectionManager_ConnectionStateChangedEvent;
        }

        /// <summary>
        /// All three must hold: the network state is Connected, the cloud service reports no
        /// connection error, and the file sync service reports none. For example, a connected
        /// network with a cloud connection error gives false. A missing service counts as having no
        /// error.
        /// </summary>
        public bool IsConnected => ConnectionManager?.ConnectionState == ConnectionState.Connected
                                              && _cloudSyncService?.HasConnectionError != true
                                              && FileSyncJaltalorCloudService?.HasConnectionError != true;

        /// <summary>
        /// Set only when the login state changes, lower-cased.
        /// </summary>
        public string UserEmail
        {
            get => Get<string>();
            private set => Set(value);
        }

        /// <summary>
        /// Besides recomputing the status, the sticky notes item and the linked-tree flag depend on
        /// the file status.
        /// </summary>
        private void TvExistenceFileWatcherOriginalFileStatusChanged(object sender, OriginalFileStatus e)
        {
            this.UpdateTextStatus();
            RaisePropertyChanged(nameof(HasSyncAntennaTree));
            RaisePropertyChanged(nameof(IsShowStickyNotesMenuItemEnabled));
        }

        /// <summary>
        /// A change in the first-connection state only affects the branch that holds
        /// ConnectingToTreeVault, so no cloud lookup is needed.
        /// </summary>
        private void TvExistenceFileWatcherIsFirstConnectingInProcessChanged(object sender, bool e)
        {
            this.SetTextStatus();
        }

        public ICommand ClientOutOfDateCommand =>
            this.Get<ICommand>() ?? this.CreateCommand(() => ClientOutOfDateExecuted(), "ClientOutOfDateCommand");

        /// <summary>
        /// Opens the client-update details page in the account manager window, owned by the main
        /// form. A missing or relative URL does nothing.
        /// </summary>
        private void ClientOutOfDateExecuted()
        {
            if (!Uri.TryCreate(_userProfileService?.ClientOutOfDateDetailsUrl, UriKind.Absolute, out var url))
            {
                return;
            }

            var window = new TreeVaultAccountManager(url, ConnectionManager);
            var wnd = new WindowInteropHelper(window);
            wnd.EnsureHandle();
            wnd.Owner = FTMApplicationContext.Instance.MainForm.Handle;
            window.ShowDialog();
        }

        public ICommand FindOriginalTreeCommand =>
            this.Get<ICommand>() ?? this.CreateCommand(() => FindOriginalTreeExecuted(), "FindOriginalTreeCommand");

        /// <summary>
        /// Opens the dashboard on the cloud tab and then clears the stored tab value. A later
        /// OpenTreesExplorerExecute will then put back Recent.
        /// </summary>
        private void FindOriginalTreeExecuted() {
            _workItem.RootWorkItem.State["TreeDashBoardView"] = TreeDashBoardViewModel.TreeDashBoardView.TreeVault;
            this._workItem.RootWorkItem.Commands["OpenTreeDashBoard"].Execute();
            this._workItem.RootWorkItem.State["TreeDashBoardView"] = null;
        }

        public ICommand IncrementalUploadFailedResolve =>
            this.Get<ICommand>()
            ?? this.CreateCommand(this.IncrementalUploadFailedResolveExecuted, "IncrementalUploadFailedResolve");

        /// <summary>
        /// After the user agrees in the compaction prompt, the tree is compacted, auto sync is
        /// re-evaluated, the error timer is stopped and a sync is started. SyncNow is not awaited,
        /// and exceptions raised synchronously are swallowed.
        /// </summary>
        private void IncrementalUploadFailedResolveExecuted()
        {
            var result =
                TreeVaultDbExceptionHelper.UpdateTryCompactDialog(
                    this._workItem.Services.Get<IFTMMessageBoxService>());
            if (!result)
            {
                return;
            }
            
            try
            {
                new CompactHelper(this._workItem.RootWorkItem).CompactTree();
                this.FileSyncJaltalorCloudService?.UpdateAutoSyncEnabled();
                this.FileSyncJaltalorCloudService?.StopErrorTimer();
                this.FileSyncJaltalorCloudService?.SyncNow(true);
            }
            catch (Exception)
            {
            }
        }

        public ICommand IncrementalUploadFailedSendReport =>
            this.Get<ICommand>()
            ?? this.CreateCommand(this.IncrementalUploadFailedSendReportExecuted, "IncrementalUploadFailedSendReport");

        /// <summary>
        /// Sends the error report with the job id of the last recorded database error, which is
        /// null if none was recorded.
        /// </summary>
        private void IncrementalUploadFailedSendReportExecuted()
        {
            TreeVaultDbExceptionHelper.HandleUpdateSendErrorReport(
                this._workItem.Services.Get<IFTMMessageBoxService>(),
                this._cloudSyncService,
                this._lastErrorJobId);
        }

        public ICommand EmergencyTreeRestoreCommand =>
            this.Get<ICommand>()
            ?? this.CreateCommand(this.EmergencyTreeRestoreExecuted, "EmergencyTreeRestoreCommand");

        private void EmergencyTreeRestoreExecuted()
        {
            // Expired and guest accounts are sent to subscription management instead of the
            // restore command.
            var command = IsExpired || IsGuestAccount ?
                              "ManageTreeVaultSubscription" :
                              "CloudSync";

            _workItem.RootWorkItem.Commands[command].Execute();
        }

        public ICommand ClickOnStateButtonCommand =>
            this.Get<ICommand>() ?? this.CreateCommand(this.ClickOnStateButtonCommandExecuted, "ClickOnStateButtonCommand");

        /// <summary>
        /// The first completed cloud service request ends the ConnectingToTreeVault hold in
        /// SetTextStatus. After that it is handled like any other completed request.
        /// </summary>
        private void CloudSyncService_CloudServiceRequestCompleted(object sender, (bool Success, FtmServiceId Id) e)
        {
            IsFirstRequestOccurred = true;
            this.CloudSyncService_ServiceRequestCompleted(sender, e);
        }

        /// <summary>
        /// Used to recover. Failed requests and general data sync are ignored, and so is every
        /// request when the tree is backed up and no maintenance or failure status is showing.
        /// Otherwise, on the UI thread, a maintenance or failure status becomes
        /// ConnectingToTreeVault, the state is reset and the status recomputed. A tree that is not
        /// backed up is simply rechecked.
        /// </summary>
        private void CloudSyncService_ServiceRequestCompleted(object sender, (bool Success, FtmServiceId Id) e)
        {
            var (success, id) = e;
            if (!success)
            {
                return;
            }
            if (id == FtmServiceId.GeneralDataSync)
            {
                return;
            }
            if (this.TextStatus != TreeVaultTextStatus.ServerMaintenance
                && this.TextStatus != TreeVaultTextStatus.Failure
                && IsBackedUp)
            {
                return;
            }

            Dispatcher?.BeginInvoke(
                DispatcherPriority.Normal,
                new Action(
                    () =>
                        {
                            // The status is checked again inside the dispatched action, because it
                            // may have changed between queuing and running.
                            if (TextStatus == TreeVaultTextStatus.ServerMaintenance
                                || TextStatus == TreeVaultTextStatus.Failure)
                            {
                                TextStatus = TreeVaultTextStatus.ConnectingToTreeVault;
                                ResetState();
                                FileSyncJaltalorCloudService?.UpdateAutoSyncEnabled();
                                UpdateTextStatus();
                            }
                            else if (!IsBackedUp)
                            {
                                UpdateTextStatus();
                            }
                        }));
        }

        /// <summary>
        /// A 503 carrying the maintenance code leads to ServerMaintenance with its explanation URL,
        /// and a server-unavailable error leads to Failure. Other HTTP errors are ignored. Each
        /// handler returns true only on the transition, so repeated errors cancel uploads and sync
        /// just once. For example, a second maintenance error finds ServerMaintenance already set
        /// and does nothing.
        /// </summary>
        private void CloudSyncService_HttpApiException(object sender, (HttpApiException Exception, FtmServiceId Id) e)
        {
            var (httpEx, id) = e;
            Func<bool> errorHandlerAction = null;
            if (httpEx.ErrorCode == 503
                && httpEx.HasErrorCode(global::Sync.SMK.FTMCloud.Model.Error.CodeEnum.SERVER_UNDER_MAINTENANCE))
            {
                errorHandlerAction = () =>
                    {
                        if (TextStatus == TreeVaultTextStatus.ServerMaintenance)
                        {
                            return false;
                        }

                        // The URL is stored before the status changes, so the state button can
                        // open it as soon as maintenance shows.
                        ServerMaintenanceExplanationUrl = (httpEx.ErrorContent as global::Sync.SMK.FTMCloud.Model.Error).ExplanationURL;
                        TextStatus = TreeVaultTextStatus.ServerMaintenance;
                        return true;
                    };
            }
            else if (httpEx.IsServerUnavailableError())
            {
                errorHandlerAction = () =>
                    {
                        if (TextStatus == TreeVaultTextStatus.Failure)
                        {
                            return false;
                        }

                        TextStatus = TreeVaultTextStatus.Failure;
                        return true;
                    };
            }

            if (errorHandlerAction == null)
            {
                return;
            }

            Dispatcher?.BeginInvoke(
                DispatcherPriority.Normal,
                new Action(
                    async () =>
                        {
                            // The status is changed on the UI thread first. Only when it actually
                            // changed are the uploading status hidden and uploads and sync
                            // cancelled, with errors ignored.
                            if (errorHandlerAction())
                            {
                                try
                                {
                                    _activeModel?.HideUploadingStatus();
                                    await this.CancelUploadAndSync();
                                }
                                catch
                                {
                                    // ignored
                                }
                            }
                        }));
        }

        /// <summary>
        /// A delete operation on any cloud document, whichever id it carries, resets the backup
        /// flags and shows NotCopied. Other operations are ignored.
        /// </summary>
        private void CloudSyncService_DocumentsChanged(object sender, (string documentId, CloudDocumentOperation operation) e)
        {
            if (e.operation == CloudDocumentOperation.Delete)
            {
                this.ResetState();
                this.TextStatus = TreeVaultTextStatus.NotCopied;
            }
        }

        /// <summary>
        /// Filled from the latest maintenance error and read by the state button.
        /// </summary>
        private string ServerMaintenanceExplanationUrl { get; set; }

        /// <summary>
        /// During maintenance with a valid absolute URL, the account manager opens on that page.
        /// For NoConnection or Failure it opens on the login view. For every other status nothing
        /// opens. The window is owned by the main form.
        /// </summary>
        private void ClickOnStateButtonCommandExecuted()
        {
            TreeVaultAccountManager window = null;
            if (TextStatus == TreeVaultTextStatus.ServerMaintenance
                && Uri.TryCreate(this.ServerMaintenanceExplanationUrl, UriKind.Absolute, out var uri))
            {
                window = new TreeVaultAccountManager(uri, _workItem.Services.Get<IConnectionManager>());
            }
            else
            {
                NoConnectionTreeVaultState? connectionState = null;
                if (TextStatus == TreeVaultTextStatus.NoConnection)
                {
                    connectionState = NoConnectionTreeVaultState.NoConnection;
                }
                else if (TextStatus == TreeVaultTextStatus.Failure)
                {
                    connectionState = NoConnectionTreeVaultState.ServerUnavailable;
                }

                if (connectionState != null)
                {
                    window = new TreeVaultAccountManager(
                        _workItem,
                        TreeVaultManagerView.Login);
                }
            }

            if (window == null)
            {
                return;
            }
            var wnd = new WindowInteropHelper(window);
            wnd.EnsureHandle();
            wnd.Owner = FTMApplicationContext.Instance.MainForm.Handle;
            window.ShowDialog();
        }

        /// <summary>
        /// Null when no tree is open.
        /// </summary>
        private MyFamily.Shared.ITreeVaultSettings TVSettings => DataManager?.Settings;

        private bool IsMediaAllowed(ITreeVaultJournalProvider journalProvider)
        {
            // Both operands are always evaluated. With no settings the include-media part defaults
            // to true. For example, a journal allowing media with no settings gives true, and
            // include media set to false gives false.
            return journalProvider.IsMediaAllowed
                   & (TVSettings?.TreeVaultIncludeMedia ?? true);
        }

        /// <summary>
        /// Caption text and hint text for one status, kept in the table below.
        /// </summary>
        private struct Headers
        {
            public Headers(string header, string hint)
            {
                this.Header = header;
                this.Hint = hint;
            }

            public string Header { get; set; }

            public string Hint { get; set; }
        }

        /// <summary>
        /// Backing field of TextStatus. Only the TextStatus setter writes it.
        /// </summary>
        private TreeVaultTextStatus _textStatus;

        /// <summary>
        /// Maps each status to its caption and hint. UploadingServiceData reuses the CopyingChanges
        /// texts, both incremental failure statuses share the upload-failed texts, Autodetect maps
        /// to empty strings, and ConnectingToTreeVault has no hint.
        /// </summary>
        private readonly IDictionary<TreeVaultTextStatus, Headers> _textStatusToString = new Dictionary<TreeVaultTextStatus, Headers>
                                                                                {
                                                                                    {
                                                                                        TreeVaultTextStatus.Copying,
                                                                                        new Headers(
                                                                                            NewTreeVaultResources.Copying,
                                                                                            NewTreeVaultResources.CopyingHint)
                                                                                    },
                                                                                    {
                                                                                        TreeVaultTextStatus.InitialUploadWaiting,
                                                                                        new Headers(
                                                                                            NewTreeVaultResources.InitialUploadWaiting,
                                                                                            NewTreeVaultResources.InitialUploadWaitingHint)
                                                                                    },
                                                                                    {
                                                                                        TreeVaultTextStatus.CopyingChanges,
                                                                                        new Headers(
                                                                                            NewTreeVaultResources.CopyingChanges,
                                                                                            NewTreeVaultResources.CopyingChangesHint)
                                                                                    },
                                                                                    {
                                                                                        TreeVaultTextStatus.UploadingMedia,
                                                                                        new Headers(
                                                                                            NewTreeVaultResources.UploadingMedia,
                                                                                            NewTreeVaultResources.UploadingMediaHint)
                                                                                    },
                                                                                    {
                                                                                        TreeVaultTextStatus.UploadingServiceData,
                                                                                        new Headers(
                                                                                            NewTreeVaultResources.CopyingChanges,
                                                                                            NewTreeVaultResources.CopyingChangesHint)
                                                                                    },
                                                                                    {
                                                                                        TreeVaultTextStatus.Failure,
                                                                                        new Headers(
                                                                                            NewTreeVaultResources.Failure,
                                                                                            NewTreeVaultResources.FailureHint)
                                                                                    },
                                                                                    {
                                                                                        TreeVaultTextStatus.IncrementalUpdateFailedFirstTime,
                                                                                        new Headers(
                                                                                            NewTreeVaultResources.UploadFailed,
                                                                                            NewTreeVaultResources.UploadFailedHint)
                                                                                    },
                                                                                    {
                                                                                        TreeVaultTextStatus.IncrementalUpdateFailedSecondTime,
                                                                                        new Headers(
                                                                                            NewTreeVaultResources.UploadFailed,
                                                                                            NewTreeVaultResources.UploadFailedHint)
                                                                                    },
                                                                                    {
                                                                                        TreeVaultTextStatus.NoConnection,
                                                                                        new Headers(
                                                                                            NewTreeVaultResources
                                                                                                .NoConnection,
                                                                                            NewTreeVaultResources
                                                                                                .NoConnectionHint)
                                                                                    },
                                                                                    {
                                                                                        TreeVaultTextStatus.NotCopied,
                                                                                        new Headers(
                                                                                            NewTreeVaultResources
                                                                                                .NotCopied,
                                                                                            NewTreeVaultResources
                                                                                                .NotCopiedHint)
                                                                                    },
                                                                                    {
                                                                                        TreeVaultTextStatus.NotLoggedIn,
                                                                                        new Headers(
                                                                                            NewTreeVaultResources
                                                                                                .NotLoggedIn,
                                                                                            NewTreeVaultResources
                                                                                                .NotLoggedInHint)
                                                                                    },
                                                                                    {
                                                                                        TreeVaultTextStatus.Updated,
                                                                                        new Headers(
                                                                                            NewTreeVaultResources
                                                                                                .Updated,
                                                                                            NewTreeVaultResources
                                                                                                .UpdatedHint)
                                                                                    },
                                                                                    {
                                                                                        TreeVaultTextStatus.ToBeUpdated,
                                                                                        new Headers(
                                                                                            NewTreeVaultResources
                                                                                                .WaitingUpload,
                                                                                            NewTreeVaultResources
                                                                                                .WaitingUploadHint)
                                                                                    },
                                                                                    {
                                                                                        TreeVaultTextStatus.MediaToBeUpdated,
                                                                                        new Headers(
                                                                                            NewTreeVaultResources
                                                                                                .WaitingUploadSomeMedia,
                                                                                            NewTreeVaultResources
                                                                                                .WaitingUploadSomeMediaHint)
                                                                                    },
                                                                                    {
                                                                                        TreeVaultTextStatus.Autodetect,
                                                                                        new Headers(
                                                                                            string.Empty,
                                                                                            string.Empty)
                                                                                    },
                                                                                    {
                                                                                        TreeVaultTextStatus.OriginalTreeNotFound,
                                                                                        new Headers(
                                                                                            NewTreeVaultResources
                                                                                                .OriginalTreeNotFound,
                                                                                            NewTreeVaultResources
                                                                                                .OriginalTreeNotFoundHint)
                                                                                    },
                                                                                    {
                                                                                        TreeVaultTextStatus.ConnectingToTreeVault,
                                                                                        new Headers(
                                                                                            NewTreeVaultResources
                                                                                                .ConnectingToTreeVault,
                                                                                            string.Empty)
                                                                                    },
                                                                                    {
                                                                                        TreeVaultTextStatus.SubscriptionExpired,
                                                                                        new Headers(
                                                                                            NewTreeVaultResources
                                                                                                .SubscriptionExpired,
                                                                                            NewTreeVaultResources
                                                                                                .SubscriptionExpiredHint)
                                                                                    },
                                                                                    {
                                                                                        TreeVaultTextStatus.NoSubscription,
                                                                                        new Headers(
                                                                                            NewTreeVaultResources
                                                                                                .NoSubscription,
                                                                                            NewTreeVaultResources
                                                                                                .NoSubscriptionHint)
                                                                                    },
                                                                                    {
                                                                                        TreeVaultTextStatus.ServerMaintenance,
                                                                                        new Headers(
                                                                                            NewTreeVaultResources
                                                                                                .ServerMaintenance,
                                                                                            NewTreeVaultResources
                                                                                                .ServerMaintenanceHint)
                                                                                    },
                                                                                    {
                                                                                        TreeVaultTextStatus.ClientOutOfDate,
                                                                                        new Headers(
                                                                                            NewTreeVaultResources
                                                                                                .ClientOutOfDate,
                                                                                            NewTreeVaultResources
                                                                                                .ClientOutOfDateHint)
                                                                                    }
                                                                                };
        #endregion
    }
}
