/*
 * Downloads an online family tree into a new local project file and opens it, and offers helpers
 * to find, open, unlink and view trees that are already linked. DownloadTree runs the whole flow:
 * it checks preconditions, shows the download options dialog, closes the current database and then
 * shows a modal progress dialog. After that it either opens the new file, retries from the start,
 * or reports the error and cleans up. The progress dialog and the tree being downloaded are kept
 * in fields, so the Canceled and offline handlers can reach them while the dialog is modal. Sync
 * state is looked up in a newer sync-projects store first, with an older store as a fallback.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using static FTM.Shared.Utils;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.ObjectBuilder;
using FTM.Connectivity;
using FTM.Data.DB;
using FTM.Services;
using FTM.Shared;
using FTM.Shared.Helpers;
using FTM.Shared.Interfaces;
using FTM.Shared.Services;
using FTM.UI.Common.CustomMessageBoxes;
using FTM.UI.Common.Services;
using FTM.UI.Extra.BulkDownloadDialog.Views;
using FTM.UI.PlanModule.Views.SyncUI;
using FTM.UI.PlanModule.Views.WeatherChecker;
using MyFamily.Shared.Interfaces;
using MyFamily.Shared.LocationConfiguration;
using WPFWindowHelper = WebServiceProxies.WPFWindowHelper;
using FTM.Sync.Manager;
using FTM.Sync.Shared;
using WebServiceProxies.API3.Exception;
using WebServiceProxies.FTMSMKEventStat;
using WorkItem = Microsoft.Practices.CompositeUI.WorkItem;
using Application = System.Windows.Forms.Application;
using MessageBox = System.Windows.Forms.MessageBox;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel
{
    public partial class AncestryPanelService : IAncestryPanelService, IBuilderAware
    {
        /// <summary>
        /// Progress dialog of the current or most recent download. It stays alive after
        /// DownloadTree returns and is disposed only by RetrySync or at teardown, so a later
        /// offline event can still reach it.
        /// </summary>
        private BulkDownloadProgressDialog _progressDlg;
        /// <summary>
        /// Set only while the progress dialog is modal, which is the only time its Canceled handler
        /// can run CancelSync; it is cleared as soon as the dialog closes.
        /// </summary>
        private MemberTreeAttributes _treeToDownload;

        public event EventHandler<ConnectionStateChangedEventArgs> ConnectivityChanged;
        public event EventHandler<EventArgs<bool>> LoginStateChanged;

        /// <summary>
        /// Injected container, and every service property below resolves through it. Nothing here
        /// is usable before injection.
        /// </summary>
        [ServiceDependency]
        public WorkItem WorkItem { private get; set; }

        /// <summary>
        /// The payload holds the file path and a flag: true when the file comes from a finished
        /// download, false when OpenTree opens an existing linked file.
        /// </summary>
        [EventPublication("OpenFtmFile")]
        public event EventHandler<EventArgs<Tuple<string, bool>>> OpenFtmFile;

        /// <summary>
        /// Raised with the same path immediately before OpenFtmFile, in both DownloadTree and
        /// OpenTree.
        /// </summary>
        public event EventHandler<EventArgs<string>> OpeningFtmFile;

        [EventPublication("SyncUIComplete")]
        public event EventHandler<EventArgs<FtmSyncState>> SyncUIComplete;

        /// <summary>
        /// Runs on the UI thread, passes the broker event on to local subscribers, and tells any
        /// live progress dialog to go into its offline handling with retry still allowed.
        /// </summary>
        [EventSubscription("ConnectivityChanged", ThreadOption.UserInterface)]
        public void HandleConnectivityChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            ConnectivityChanged?.Invoke(sender, e);
            if (e.CurrentState == ConnectionState.Offline)
            {
                _progressDlg?.HandleOfflineState(donotRetry: false);
            }
        }

        [EventSubscription("UserLoggedIn", ThreadOption.UserInterface)]
        public void HandleLoginStateChanged(object sender, EventArgs<bool> e)
        {
            LoginStateChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Each property fetches its service again on every access instead of caching it, so it
        /// reflects whatever the container holds at that moment.
        /// </summary>
        private IDataService DataService => WorkItem.Services.Get<IDataService>();
        private ILocatorService LocatorService => WorkItem.Services.Get<ILocatorService>(true);
        private IConnectionManager ConnectionManager => WorkItem.Services.Get<IConnectionManager>();
        private IHintService HintService => WorkItem.Services.Get<IHintService>(true);
        private IWeatherChecker WeatherChecker => WorkItem.Services.Get<IWeatherChecker>();
        private ISyncErrorLogManager SyncErrorLogManager => WorkItem.Services.Get<ISyncErrorLogManager>();
        private ISyncService SyncService => WorkItem.Services.Get<ISyncService>();

        /// <summary>
        /// Null when the registered sync service is not this concrete manager type. DownloadTree
        /// returns early in that case, but the other members use it without a check.
        /// </summary>
        public Sync.Manager.SyncManager SyncManager => SyncService as Sync.Manager.SyncManager;

        private void CancelDownload(object sender, EventArgs e)
        {
            CancelSync();
        }
        /// <summary>
        /// Looks up state only in the newer store (use2012 false). When no entry exists there,
        /// nothing is removed. A failing RemoveSync is swallowed by its own catch so that the state
        /// entry and the partly downloaded file are still deleted.
        /// </summary>
        private void CancelSync()
        {
            try
            {
                FtmSyncState syncState = GetSyncState(_treeToDownload.TreeId, false);
                if (syncState == null)
                    return;

                try
                {
                    SyncManager.RemoveSync(syncState.SyncId, syncState.TreeId);
                }
                catch (Exception)
                {
                }
                DeleteGlobalSyncStateEntry(syncState);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each early return before the progress dialog leaves the open database and settings
        /// untouched. Only the paths that reach the end close the sync log.
        /// </summary>
        public void DownloadTree(MemberTreeAttributes treeToDownload)
        {
            // A missing weather checker counts as permission to continue, through "?? true". Only
            // an explicit false stops the download.
            if (!(WeatherChecker?.CanContinueSync() ?? true))
                return;

            var syncManager = SyncManager;
            if (syncManager == null)
                return;

            // A tree id of 0 marks a tree that is missing online. A null result does not trigger
            // the alert, because null?.TreeId compared with 0 is false, so the flow goes on.
            if (syncManager.GetTreeAttributes(treeToDownload.TreeId, true)?.TreeId == 0)
            {
                AncestryCustomMessageBoxHelper.ShowMissingTreeAlert(WorkItem.Services.Get<IFTMMessageBoxService>(), treeToDownload.Name);
                return;
            }

            SyncLog.CreateSyncLog(treeToDownload.TreeId);

            BulkDownloadDialog download = new BulkDownloadDialog(treeToDownload, Settings.Default)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            WPFWindowHelper.AddOwner(download, Application.OpenForms[0]?.Handle ?? IntPtr.Zero);

            if (download.ShowDialog() != true)
                return;

            // Pre-sets the shared result to true so the CloseFtmDatabase command can veto by
            // writing false. Only a stored Boolean false aborts; a missing or non-Boolean value
            // lets the download proceed.
            WorkItem.RootWorkItem.State["CommandExecutionResult"] = true;
            WorkItem.Commands["CloseFtmDatabase"].Execute();
            if (WorkItem.RootWorkItem.State["CommandExecutionResult"] is Boolean
                && ((Boolean)WorkItem.RootWorkItem.State["CommandExecutionResult"]) == false)
                return;

            Settings.Default.SyncAuto = download.AutoSync;
            string ftmFile = download.FtmFilePath;

            // True only for the lifetime of the modal progress dialog. It is reset right after the
            // dialog closes, whatever the outcome.
            syncManager.SyncIsInProgress = true;

            TreeStats projectRecord;
            // The attempt counter goes up before every download, and the success counter below
            // goes up only on success. For example, three attempts with one failure leave 3
            // attempts and 2 successes. A project with no statistics record is skipped silently.
            using (var treeStats = new TreeStatistics()) //initialize instance  
            {
                projectRecord = treeStats.FindProject(treeToDownload.TreeId, true);
                if (projectRecord != null) //pick up project record and adjust stats  
                {
                    projectRecord.BulkAttemptCount += 1;
                    treeStats.UpdateProject(projectRecord);
                }
            }
            var timer = Stopwatch.StartNew();

            _progressDlg = new BulkDownloadProgressDialog(WorkItem.Services.Get<IFTMMessageBoxService>());
            // Gives the dialog the services it needs to perform the download into ftmFile. The
            // dialog runs the download, and this method only reads its result flags afterwards.
            _progressDlg.InitBulkDownload(DataService, syncManager, LocatorService, treeToDownload, LinkAction, ftmFile);

            _treeToDownload = treeToDownload;
            _progressDlg.StartPosition = FormStartPosition.CenterParent;
            // Each new dialog instance gets its own Canceled subscription, so a user cancel
            // reaches CancelSync while _treeToDownload is still set.
            _progressDlg.Canceled += CancelDownload;

            if (InstrumentationTracer.InstrumentationOn)
            {
                //track BulkDownloadDialog opened
                InstrumentationTracer.TraceEvent(TraceEventType.Information, 9, "Sync.BulkDownStart");
            }
            // Blocks here until the download finishes, fails or is cancelled. The form that owns
            // the dialog is the first open form.
            DialogResult result = _progressDlg.ShowDialog(Application.OpenForms[0]);
            _treeToDownload = null;
            syncManager.SyncIsInProgress = false;

            // Success needs both an OK dialog result and the dialog's own Success flag. An OK
            // result with Success false falls through to the retry and error branches.
            if (result == DialogResult.OK && _progressDlg.Success)
            {
                using (var treeStats = new TreeStatistics()) //initialize instance  
                {
                    projectRecord = treeStats.FindProject(treeToDownload.TreeId, true);
                    if (projectRecord != null)
                    {
                        projectRecord.BulkSuccessCount += 1;
                        treeStats.UpdateProject(projectRecord);
                    }
                }
                if (InstrumentationTracer.InstrumentationOn)
                {
                    //track bulk download success event
                    InstrumentationTracer.TraceEvent(TraceEventType.Information, 9, "Sync.BulkDownSuccess");
                }

                // The sync manager's database is closed before the open events are raised for the
                // new file.
                syncManager.CloseDatabase();
                OpeningFtmFile?.Invoke(this, new EventArgs<string>(ftmFile));
                OpenFtmFile?.Invoke(this, new EventArgs<Tuple<string, bool>>(new Tuple<string, bool>(ftmFile, true)));

                // LastTreeAttributes may be null, and then the online tree id sent is a null
                // string.
                SendSMKEventDownloadOK(syncManager.LastTreeAttributes?.TreeId.ToString(), FileUtils.FtmProjectId.ToString());

                // Media is queued only when the manager is the composite subtype. Otherwise any
                // collected media infos are ignored.
                if (_progressDlg.MediaDownloadInfos != null)
                {
                    var syncmanager = syncManager as FTM.Sync.Composite.SyncManager;
                    if (syncmanager != null)
                    {
                        SyncLog.AddLogEntry(GlobalStrings.AddingMediaToDownloadQueue + _progressDlg.MediaDownloadInfos.Count);
                        syncmanager.LocatorService = LocatorService;
                        syncmanager.AddMediaToDownload(_progressDlg.MediaDownloadInfos, true);
                    }
                }

                timer.Stop();
                SyncLog.AddLogEntry(GlobalStrings.SuccessWillShowSuccessDialogAndOpenFile + ftmFile);
                if (this.DataService != null)
                {
                    // Falls back to an empty state when none is current. The tree id is then the
                    // default, so ExternalId becomes "0".
                    var state = syncManager.GetCurrentState() ?? new FtmSyncState();
                    state.TaskType = SyncType.InitialDownload;
                    SyncUIComplete?.Invoke(null, new EventArgs<FtmSyncState>(state));
                    MyProject.Current.ExternalId = state.TreeId.ToString();
                    AncestryTreeSuccessLinkedDialog download2 = new AncestryTreeSuccessLinkedDialog { StartPosition = FormStartPosition.CenterParent };
                    download2.ShowDialog(Application.OpenForms[0]);
                    // The success dialog has already been shown. When offline, a no-network alert
                    // follows instead of opening the online view, even though the download itself
                    // succeeded.
                    if (ConnectionManager.ConnectionState == ConnectionState.Online)
                    {
                        if (download2.ViewOnlineTree)
                        {
                            ShowOnlineTree(treeToDownload);
                        }
                    }
                    else
                    {
                        AncestryCustomMessageBoxHelper.ShowNoNetworkAlert(WorkItem.Services.Get<IFTMMessageBoxService>());
                    }
                }
                else
                {
                    //downloading problem, log it
                    SyncLog.AddLogEntry("After BulkDownload->OpenNewFile: IDataService equals to null");
                }
            }
            else if (_progressDlg.ShouldRetrySync)
            {
                RetrySync(treeToDownload);
            }
            else if (_progressDlg.IsNoConnection || !_progressDlg.IsCancelling)
            {
                // showDialog serves twice: it goes to LogAndDisplayError and also decides whether
                // RemoveSync may unlink the tree when no recorded sync exists.
                var (showDialog, message, detailedMessage, syncException, viewModel) = GetSyncError(syncManager);
                LogAndDisplayError(syncManager, message, detailedMessage, syncException, viewModel);
                RemoveSync(treeToDownload, syncManager, showDialog);
                CloseSyncSession(syncManager);
            }
            SyncLog.Close();
        }

        /// <summary>
        /// The branches are checked in order and the first match wins. A DirectoryNotFoundException
        /// gives the destination message with showDialog false. An EmptyTreeException is reached
        /// only when the error level is not Critical, because the Critical branch above catches any
        /// non-null exception first. viewModel is always returned as null.
        /// </summary>
        private (bool showDialog, string message, string detailedMessage, Exception exception, SyncErrorDialogVM viewModel) GetSyncError(Sync.Manager.SyncManager syncManager)
        {
            bool showDialog = true;
            string message;
            string detailedMessage = GlobalStrings.SyncError;
            Exception syncException = syncManager?.Error;
            SyncErrorDialogVM viewModel = null;

            if (!string.IsNullOrEmpty(_progressDlg.AuthorizeErrorMessage))
            {
                showDialog = false;
                message = _progressDlg.AuthorizeErrorMessage;
            }
            else if (syncException != null && syncException.ToString().Contains("MFN.Trees.Service.TreeOfflineException"))
            {
                message = GlobalStrings.ItAppearsThatThisOnlineTreeIsCurrentlyUnavailableDueToASyncOperation;
            }
            else if (syncException is InvalidDataException)
            {
                message = GlobalStrings.UnableToSynchronizeYourTree;
            }
            else if (syncException is DirectoryNotFoundException)
            {
                message = GlobalStrings.CannotAccessDefaultProjectDestination;
                showDialog = false;
            }
            else if (syncException is AggregateException || syncException is API3ResponseException || syncException is RestServiceProviderException)
            {
                // Network-type failures also replace the default detailed message with the
                // cannot-sync text.
                showDialog = false;
                detailedMessage = GlobalStrings.CannotSyncTrees;
                message = GlobalStrings.MakeSureYourComputerIsConnectedToTheInternetAndThenTryAgain;
            }
            else if (syncException != null && _progressDlg.ErrorLevel == SyncErrorLevel.Critical)
            {
                message = GlobalStrings.AnErrorOccurredWhileSynchronizingThisTree2;
            }
            else if (syncException is EmptyTreeException)
            {
                showDialog = false;
                message = GlobalStrings.UnableToSyncYourTreeItAppearsThatYourTreeOnAncestryIsEmpty;
            }
            else if (!string.IsNullOrEmpty(_progressDlg.CurrentStepLabel))
            {
                message = String.Format(GlobalStrings.TheLastSyncFailed, _progressDlg.CurrentStepLabel);
            }
            else if (string.IsNullOrEmpty(_progressDlg.LastErrorMessage))
            {
                message = GlobalStrings.AnErrorOccurredWhileSynchronizingThisTreeTryAgainLater;
            }
            else
            {
                message = _progressDlg.LastErrorMessage;
            }

            return (showDialog, message, detailedMessage, syncException, viewModel);
        }
        /// <summary>
        /// Swallows every failure, so cleanup after an error never throws back into DownloadTree.
        /// If ClearMappings fails, the database is left open.
        /// </summary>
        private static void CloseSyncSession(Sync.Manager.SyncManager syncManager)
        {
            try
            {
                syncManager.ClearMappings();
                syncManager.CloseDatabase();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Prefers removing a recorded sync, which needs a non-empty SyncId and a positive TreeId.
        /// The tree is unlinked only when no such record was removed and the caller allowed it. Any
        /// exception is swallowed.
        /// </summary>
        private static void RemoveSync(MemberTreeAttributes treeToDownload, Sync.Manager.SyncManager syncManager, bool doUnlinkTree)
        {
            try
            {
                bool removed = false;

                using (var syncProjects = new SyncProjects(false))
                {
                    FtmSyncState state = syncProjects.FindProject(treeToDownload.TreeId);
                    if (state != null && state.SyncId != Guid.Empty && state.TreeId > 0)
                    {
                        removed = true;
                        syncManager.RemoveSync(state.SyncId, state.TreeId);
                    }
                }
                if (!removed && doUnlinkTree)
                {
                    syncManager.UnlinkTree(treeToDownload, false, false, false, false);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Disposes the finished dialog before recursing; DownloadTree then creates a fresh one.
        /// Each retry adds one more nested call to the stack.
        /// </summary>
        private void RetrySync(MemberTreeAttributes treeToDownload)
        {
            //close the current dialog and call download again
            _progressDlg.Dispose();
            _progressDlg = null;
            _treeToDownload = null;

            this.DownloadTree(treeToDownload);
        }

        public string GetTreeClientFilename(MemberTreeAttributes tree)
        {
            return GetTreeClientFilename(tree, this.SyncManager);
        }
        /// <summary>
        /// A file name is returned only when the machine record shows a real last sync and its
        /// SyncId matches the stored state. Example: with no record, dateSync stays at the 1970
        /// epoch, so the result is null and the cleanup of failed downloads below is attempted.
        /// </summary>
        public static string GetTreeClientFilename(MemberTreeAttributes tree, Sync.Manager.SyncManager syncManager)
        {
            FtmSyncState state = GetSyncState(tree.TreeId, true);
            bool use2012Db = state != null;
            SyncAttributes record = syncManager.GetSyncRecordForMachine(tree, use2012Db, false);

            // The Unix epoch stands for "never synced" when the record or its date is missing.
            DateTime minValue = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTime dateSync = record?.DateLastSync ?? minValue;
            Guid syncId = record?.SyncId ?? Guid.Empty;

            CheckForFailedDownloads(dateSync, minValue, state, syncId, syncManager);

            bool haveFtmFile = dateSync != minValue && (state != null && state.SyncId == syncId);
            return haveFtmFile ? Path.GetFileName(record == null ? state.FtmFilePath : record.ClientFilename) : null;
        }
        /// <summary>
        /// Only for trees that were never synced. A state entry is treated as a leftover aborted
        /// download when it was started but is not syncing, has no last-sync or end time, was
        /// user-started, and its SyncId differs from the machine record. Such an entry and its file
        /// are deleted and the sync is removed, with errors swallowed.
        /// </summary>
        private static void CheckForFailedDownloads(DateTime dateSync, DateTime minValue, FtmSyncState state, Guid syncId, Sync.Manager.SyncManager syncManager)
        {
            if (dateSync != minValue)
            {
                return;
            }

            // cleanup erroneously created FtmSyncState entry when download was unexpectedly aborted
            if (state == null || state.SyncId == syncId || state.IsSyncing ||
                state.SyncStart == minValue || state.LastSync != minValue || state.SyncEnd != minValue ||
                state.TaskType != SyncType.UserStarted)
            {
                return;
            }

            try
            {
                DeleteGlobalSyncStateEntry(state, deleteFile: true);
                syncManager.RemoveSync(state.SyncId, state.TreeId);
            }
            catch (Exception)
            {
            }
        }

        public Endpoint EndPoint => LocatorService.GetEndpoint(Location.TreeService);

        public ConnectionState? GetConnectionState()
        {
            return ConnectionManager?.ConnectionState;
        }

        /// <summary>
        /// Reads the newer store first and falls back to the older store only when use2012 is true
        /// and the newer store has no entry.
        /// </summary>
        private static FtmSyncState GetSyncState(long treeId, bool use2012)
        {
            var state2013 = new SyncProjects(readOnly: true).FindProject(treeId);
            if (state2013 != null || !use2012)
                return state2013;

            // backward compatibility: use old GlobalSyncState only
            var state2012 = new SyncProjects(readOnly: true, use2012Db: true).FindProject(treeId);
            return state2012;
        }

        /// <summary>
        /// The file path is captured before the record is removed. Only the newer store is edited.
        /// The file is deleted only when the path is non-empty and exists. An exception after the
        /// record is saved leaves the file in place.
        /// </summary>
        private static void DeleteGlobalSyncStateEntry(FtmSyncState syncState, bool deleteFile = true)
        {
            if (syncState == null)
                return;

            try
            {
                var ftmFilePath = syncState.DownloadFile;
                // new DB
                    var syncProjects = new SyncProjects();
                    var projectRecord = syncProjects.FindProject(syncState.TreeId);
                    if (projectRecord != null)
                    {
                        syncProjects.RemoveProject(projectRecord);
                        syncProjects.SaveChanges();
                    }

                // delete FTM file
                if (deleteFile && !string.IsNullOrEmpty(ftmFilePath) && File.Exists(ftmFilePath))
                {
                    File.Delete(ftmFilePath);
                }
            }
            catch (Exception)
            {
                // ignore exceptions
            }
        }
        /// <summary>
        /// Compares paths with string equality, so the same file written with different casing or
        /// separators counts as not open.
        /// </summary>
        public bool IsTreeNowOpen(MemberTreeAttributes tree)
        {
            if (tree == null || DataService == null)
                return false;
            FtmSyncState state = GetSyncState(tree.TreeId, true);
            if (state == null)
                return false;

            return DataService.FileName == state.FtmFilePath;
        }

        /// <summary>
        /// Uses the newer-store machine record. It refuses with a warning when that file is already
        /// the open database, then raises the open events with the flag false and switches to the
        /// people view. Any exception is swallowed, so a failed open is silent.
        /// </summary>
        public void OpenTree(MemberTreeAttributes tree)
        {
            try
            {
                string clientFilename = SyncManager.GetSyncRecordForMachine(tree, false, false)?.ClientFilename;
                if (string.IsNullOrEmpty(clientFilename))
                    return;

                if (clientFilename == DataService?.FileName)
                {
                    MessageBox.Show(
                        string.Format(GlobalStrings.FailedToOpenFile, Path.GetFileName(clientFilename) + "\r\n" + GlobalStrings.FileInUse),
                        GlobalStrings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                OpeningFtmFile?.Invoke(this, new EventArgs<string>(clientFilename));
                OpenFtmFile?.Invoke(this, new EventArgs<Tuple<string, bool>>(new Tuple<string, bool>(clientFilename, false)));

                WorkItem.Commands["People_View"].Execute();
            }
            catch (Exception)
            {
            }
        }



        public bool RemoveTree(MemberTreeAttributes tree)
        {
            return RemoveTree(this.SyncManager, tree);
        }
        /// <summary>
        /// A failure while reading the sync attributes shows the connection error box and returns
        /// false. RemoveTree handles its own exceptions the same way.
        /// </summary>
        public static bool RemoveTreeById(Sync.Manager.SyncManager syncManager, long treeId)
        {
            try
            {
                var attributes = syncManager.GetSyncAttributes(treeId, false);
                return RemoveTree(syncManager, attributes);
            }
            catch (Exception)
            {
                MessageBox.Show(
                        GlobalStrings.ThereWasAnErrorConnectingToYourOnlineTree,
                        GlobalStrings.SyncError, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return false;
            }

        }
        /// <summary>
        /// Returns true only when unlinking succeeds. Listeners are then told the tree changed,
        /// with the current state. A false result or an exception returns false, and the exception
        /// also shows an error box.
        /// </summary>
        public static bool RemoveTree(Sync.Manager.SyncManager syncManager, MemberTreeAttributes tree)
        {
            try
            {
                if (syncManager.UnlinkTree(tree, true, false, false, false))
                {
                    syncManager.OnTreeChanged(syncManager.GetCurrentState());
                    return true;
                }
            }
            catch (Exception)
            {
                MessageBox.Show(
                    GlobalStrings.ThereWasAnErrorConnectingToYourOnlineTree,
                    GlobalStrings.SyncError, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return false;
        }

        public void ShowOnlineTree(MemberTreeAttributes tree)
        {
            ShowOnlineTree(ConnectionManager, LocatorService, tree.TreeId);
        }

        /// <summary>
        /// Does nothing when offline or when no endpoint is found. The tree id is passed as the raw
        /// bytes of the long, in the machine's byte order.
        /// </summary>
        public static void ShowOnlineTree(IConnectionManager connectionManager, ILocatorService locatorService, long treeId)
        {
            if (connectionManager.ConnectionState == ConnectionState.Online)
            {
                Endpoint person = locatorService.GetEndpoint(Location.TreeForPrint, BitConverter.GetBytes(treeId));
                if (person != null)
                    person.Location.OpenUrlInBrowser();
            }
        }

        /// <summary>
        /// Picks one of two dialogs depending on whether the sync manager reports a critical phase;
        /// a null manager counts as not critical. Both variants pair OK, the default button, with a
        /// button that opens a help link.
        /// </summary>
        private static void ShowAncestryConnectionErrorDialog(WorkItem workItem, Sync.Manager.SyncManager syncManager)
        {
            MessageBoxService.ButtonInfo okButtonInfo;
            MessageBoxService.ButtonInfo downloadButtonInfo;

            if (syncManager?.IsCriticalPhase == true)
            {
                okButtonInfo =
                    MessageBoxPredefinedButtonInfoFactory.CreateOk(null, MessageBoxService.ButtonInfo.HorizontalAlignment.Center);

                downloadButtonInfo = MessageBoxPredefinedButtonInfoFactory.CreateOpenUriButton(GlobalStrings.GetSyncAssistance,
                    ((ILocationSet)LocationProvider.Current).TreeSyncGetAssistanceSyncURL, MessageBoxService.ButtonInfo.HorizontalAlignment.Center);

                CustomMessageBoxHelper.CreateAncestrySyncDialog(workItem.Services.Get<IFTMMessageBoxService>(),
                        GlobalStrings.WindowTitleBlank,
                        GlobalStrings.CannotConnectToAncestryCriticalMessage,
                        GlobalStrings.CannotConnectToAncestryDetailedCriticalMessage,
                        new[] { okButtonInfo, downloadButtonInfo },
                        okButtonInfo)
                    .ShowDialog();
            }
            else
            {
                okButtonInfo =
                    MessageBoxPredefinedButtonInfoFactory.CreateOk(null, MessageBoxService.ButtonInfo.HorizontalAlignment.Center);

                downloadButtonInfo = MessageBoxPredefinedButtonInfoFactory.CreateOpenUriButton(GlobalStrings.DownloadBestPractices,
                    ((ILocationSet)LocationProvider.Current).TreeSyncBestPracticesDownloadURL, MessageBoxService.ButtonInfo.HorizontalAlignment.Center);

                CustomMessageBoxHelper.CreateAncestrySyncDialog(workItem.Services.Get<IFTMMessageBoxService>(),
                        GlobalStrings.WindowTitleBlank,
                        GlobalStrings.SafeConnectionFailOnDownloadMessage,
                        GlobalStrings.SafeConnectionFailOnDownloadDetailedMessage,
                        new[] { okButtonInfo, downloadButtonInfo},
                        okButtonInfo)
                    .ShowDialog();
            }
        }

        void IBuilderAware.OnBuiltUp(string id) {}

        /// <summary>
        /// Releases the progress dialog that DownloadTree keeps after the last download.
        /// </summary>
        void IBuilderAware.OnTearingDown()
        {
            _progressDlg?.Dispose();
        }

        #region SMK Event Send
        private void SendSMKEventDownloadOK(string ancTreeId, string ftmTreeId)
        {
            SendSMKEventOK(ancTreeId, ftmTreeId, SMKEventStateSendInfo.SyncOperation.Download);
        }

        private void SendSMKEventOK(string ancTreeId, string ftmTreeId, SMKEventStateSendInfo.SyncOperation operation)
        {
            SMKEventStateSendInfo.SendInfoAboutSync(
                AssemblyVersion, GetLocalization(),
                SMKEventStateSendInfo.ErrorType.NoError,
                string.Empty, operation, ftmTreeId, ancTreeId);
        }

        private void SendSMKEventDownloadNetworkFailed(string ancTreeId, string ftmTreeId, bool isCriticalPhase, Exception syncException)
        {
            SendSMKEventNetworkFailed(ancTreeId, ftmTreeId, isCriticalPhase, syncException, SMKEventStateSendInfo.SyncOperation.Download);
        }

        /// <summary>
        /// The reported error type depends only on isCriticalPhase, and the error details sent are
        /// always empty.
        /// </summary>
        private void SendSMKEventNetworkFailed(string ancTreeID, string ftmTreeID, bool isCriticalPhase, Exception syncException, SMKEventStateSendInfo.SyncOperation operation)
        {
            string errorDetails = string.Empty;

            SMKEventStateSendInfo.SendInfoAboutSync(
                AssemblyVersion, GetLocalization(),
                isCriticalPhase ? SMKEventStateSendInfo.ErrorType.NetworkProblemOnCriticalStep : SMKEventStateSendInfo.ErrorType.NetworkProblemOnNonCriticalStep,
                errorDetails, operation, ftmTreeID, ancTreeID);
        }

        private void SendSMKEventDownloadOtherFailed(string ancTreeId, string ftmTreeId, Exception syncException)
        {
            SendSMKEventOtherFailed(ancTreeId, ftmTreeId, syncException, SMKEventStateSendInfo.SyncOperation.Download);
        }

        private void SendSMKEventOtherFailed(string ancTreeId, string ftmTreeId, Exception syncException, SMKEventStateSendInfo.SyncOperation operation)
        {
            string errorDetails = string.Empty;

            SMKEventStateSendInfo.SendInfoAboutSync(
                AssemblyVersion, GetLocalization(),
                SMKEventStateSendInfo.ErrorType.OtherSyncError,
                errorDetails, operation, ftmTreeId, ancTreeId);
        }

        /// <summary>
        /// Formats the localization value with the invariant culture, so the reported text does not
        /// depend on the user's locale.
        /// </summary>
        private static string GetLocalization()
        {
            return Utils.GetLocalization().ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Read again on every access from the assembly that contains this code.
        /// </summary>
        private static string AssemblyVersion
        {
            get
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }
        #endregion
    }
}
