/*
 * Downloads an online family tree into a local file and imports it, while a progress dialog tracks
 * each phase. In the main path, OnShown starts a BackgroundWorker that runs API3DownloadTree. That
 * method calls DownloadTree to fetch the tree through the service provider, then Import to merge
 * or link it. Its result posts DialogResult back to the UI thread. A second, event-driven path
 * (Run, DownloadThread and the _syncManager handlers) waits on an AutoResetEvent until the sync
 * manager reports completion. Both paths share the _success flag, the tree's SyncProjects records
 * and the _lastDownloadProgress high-water mark. InitBulkDownload must run before the dialog is
 * shown, because every step reads the tree, manager and save path it stores.
 */
#region using

using FTM.Data;
using FTM.Services;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.Sync.Manager;
using FTM.Sync.Shared;
using FTM.UI.Extra.BulkDownloadProgressDialog.Tabs;
using FTM.UI.Extra.BulkDownloadProgressDialog.ViewModels;
using FTM.UI.Extra.BulkDownloadProgressDialog.Views;
using FTM.UI.Extra.Sync;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;
using Sync.ATM3.JSON;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Threading;
using System.Windows.Forms;
using WebServiceProxies.API3.Exception;
using WebServiceProxies.API3.ServiceProvider;

#endregion using

namespace FTM.UI.PlanModule
{
    /// <summary>
    /// Runs the download and import work off the UI thread and uses Invoke or BeginInvoke for
    /// anything that must touch forms. It implements ISyncErrorHandler and passes itself to
    /// SyncImportController as the last constructor argument.
    /// </summary>
    public class BulkDownloadProgressDialog : SyncProgressDialog, ISyncErrorHandler
    {
        #region Private Members

        private ILocatorService _locatorService;
        private IDataService _dataService;
        private SyncManager _syncManager;
        /// <summary>
        /// Its TreeId keys every SyncProjects lookup, the service provider request and the tree
        /// attribute checks.
        /// </summary>
        private MemberTreeAttributes _treeToDownload;
        /// <summary>
        /// Linked imports go straight to import with mapping progress. Any other value removes the
        /// existing sync and may ask the user to merge.
        /// </summary>
        private LinkedUnlinkedAction _linkOrUnlink;
        /// <summary>
        /// Target path of the local file. It is written into the project record as FtmFilePath and
        /// passed to DeleteDatabase when a sync is removed.
        /// </summary>
        private string _ftmSavePath;
        /// <summary>
        /// Set by the DownloadComplete handler. It is null again when the file is missing or the
        /// manager reported an error.
        /// </summary>
        private string _xmlFileToImport;
        /// <summary>
        /// Starts as Cancel, and Import resets it to Cancel before choosing. Cancel makes Import
        /// call CancelSync and return false.
        /// </summary>
        private DownloadedTreeAction _mergeOrSyncImport = DownloadedTreeAction.Cancel;
        /// <summary>
        /// Overall outcome shared by the worker methods and event handlers. Any failure path, and
        /// the Canceled event, forces it to false.
        /// </summary>
        private bool _success;
        /// <summary>
        /// Total announced by OnChangeMaxStepsCount, shown as the second number in each per-type
        /// progress message.
        /// </summary>
        private int currentTotalCount;
        /// <summary>
        /// Cleared for failures handled as expected: empty tree, tree modified during download, or
        /// missing target folder.
        /// </summary>
        public bool ShouldSendErrorReport { get; set; } = true;

        // API V3 
        //
        private DownloadFullTreeServiceProvider _serviceProviderAPI3;
        /// <summary>
        /// Held from SendRequest until CreateSyncImportController hands it to the import
        /// controller, then cleared.
        /// </summary>
        private API3DownloadTreeResponse _downloadTreeResponseAPI3;

        // Online tree download
        //
        private AutoResetEvent _downloadResetEvent;
        /// <summary>
        /// Only the DownloadComplete handler sets it true, and only when the downloaded file exists
        /// with no manager error.
        /// </summary>
        private bool _downloadSuccess;
        /// <summary>
        /// True between SyncStarted and DownloadStarting, so export-progress events only count
        /// while the export request is running.
        /// </summary>
        private bool _requestRunning;
        /// <summary>
        /// High-water mark shared by export, file and mapping progress. It is reset to 0 at each
        /// phase start, so within a phase the bar only moves forward.
        /// </summary>
        private int _lastDownloadProgress;
        /// <summary>
        /// Fallback state used by RemoveSyncToOnlineTree and CancelSync when the project store has
        /// no entry for the tree.
        /// </summary>
        private FtmSyncState _downloadSyncState;
        /// <summary>
        /// Together with _fileDownloadEnded it marks the window in which ProcessingChanged events
        /// update the bar.
        /// </summary>
        private bool _fileDownloadStarted;
        private bool _fileDownloadEnded;

        // mapping progress
        //
        private bool _readyForMappingsImport;
        /// <summary>
        /// Makes the validation-phase setup in the mapping progress handler happen on the first
        /// qualifying event only.
        /// </summary>
        private bool _progressUpdatedForMappings;
        /// <summary>
        /// Makes CancelSync do its cleanup once per dialog, even when several failure paths call
        /// it.
        /// </summary>
        private bool _cancelHandled;

        #endregion Private Members

        #region Constructor

        public BulkDownloadProgressDialog(IMessageBoxService messageBoxService) : base(messageBoxService)
        {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Reports false while the user is cancelling, even if the work itself finished.
        /// </summary>
        public bool Success
        {
            get { return _success && !IsCancelling; }
        }

        public DownloadedTreeAction DownloadedTreeAction
        {
            get { return _mergeOrSyncImport; }
        }

        /// <summary>
        /// Filled from the import controller only after a successful import.
        /// </summary>
        public List<MediaDownloadInfo> MediaDownloadInfos { get; set; }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Stores the dependencies used by every later step and sets the sync type to TreeShare. It
        /// passes Init the title, the file name part of the save path and the tree name. It also
        /// hooks the Canceled event.
        /// </summary>
        public void InitBulkDownload(IDataService dataService, SyncManager syncManager, ILocatorService locatorService, MemberTreeAttributes treeToDownload, LinkedUnlinkedAction linkAction, string ftmSavePath)
        {
            SyncType = SyncType.TreeShare;
            _locatorService = locatorService;
            _dataService = dataService;
            _syncManager = syncManager;
            _treeToDownload = treeToDownload;
            _linkOrUnlink = linkAction;
            _ftmSavePath = ftmSavePath;
            Init(GlobalStrings.DownloadProgress_Title, GlobalStrings.DownloadingTreeFromAncestry,
                Path.GetFileName(_ftmSavePath), _treeToDownload.Name, 10);
            Canceled += BulkDownloadProgressDialog_Canceled;
        }

        /// <summary>
        /// Detaches the progress handlers first so a cancelled provider no longer updates the bar.
        /// It then asks the provider to cancel; the null check is needed because the provider
        /// exists only while DownloadTree runs.
        /// </summary>
        private void BulkDownloadProgressDialog_Canceled(object sender, EventArgs e)
        {
            UnsubsribeServiceProviderEventHandlers();
            _serviceProviderAPI3?.Cancel();
            _success = false;
        }

        /// <summary>
        /// Returns at once when no provider exists, so both the cancel handler and the finally
        /// block in DownloadTree can call it.
        /// </summary>
        private void UnsubsribeServiceProviderEventHandlers()
        {
            if (_serviceProviderAPI3 == null)
                return;

            _serviceProviderAPI3.OnPersonsDonwload -= OnPersonsDownload;
            _serviceProviderAPI3.OnCitationsDownload -= OnCitationsDownload;
            _serviceProviderAPI3.OnSourcesDownload -= OnSourcesDownload;
            _serviceProviderAPI3.OnRepositoriesDownload -= OnRepositoriesDownload;
            _serviceProviderAPI3.OnMediaDownload -= OnMediaDownload;
            _serviceProviderAPI3.OnChangeMaxStepsCount -= OnChangeMaxStepsCount;
        }

        #endregion Public Methods

        #region Override Methods

        /// <summary>
        /// Replaces the form's content with a WPF progress view and its view model, passing the
        /// width and height adjustments as given.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            var bulkDownloadProgressView = new BulkDownloadProgressView();
            var bulkDownloadViewModel = new BulkDialogProgressVM();
            SubstituteContenteByWPFView(bulkDownloadProgressView, bulkDownloadViewModel, width: 85, height: -14);
        }

        #endregion Override Methods

        #region Protected Methods

        /// <summary>
        /// Starts the whole download and import on a BackgroundWorker, so the dialog keeps painting
        /// and can handle cancel while the work runs.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            var mainWorker = new BackgroundWorker();
            mainWorker.DoWork += mainWorker_DoWork;
            mainWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Any exception escaping the download or import is logged and counted as failure. The
        /// dialog is then closed with OK or Cancel according to _success.
        /// </summary>
        private void mainWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                API3DownloadTree();
            }
            catch (Exception ex)
            {
                _success = false;
                SyncLog.AddLogEntry(ex, "BulkDownloadProgressDialog.mainWorker_DoWork API3DownloadTree failed");
            }

            // BeginInvoke needs a window handle, so the result is only posted while the handle
            // exists. DialogResult is set on the UI thread, which ends the modal loop.
            if (this.IsHandleCreated)
            {
                if (_success)
                    this.BeginInvoke(new MethodInvoker(() =>
                    {
                        DialogResult = DialogResult.OK;
                    }));
                else
                    this.BeginInvoke(new MethodInvoker(() =>
                    {
                        DialogResult = DialogResult.Cancel;
                    }));
            }
        }
        #endregion Protected Methods

        #region Private Methods
        /// <summary>
        /// Sets _success to true up front, and every failure path below sets it back to false. The
        /// provider is created and the project record is stamped with its start time before any
        /// request is sent.
        /// </summary>
        private void DownloadTree()
        {
            _success = true;
            var sw = Stopwatch.StartNew();

            // Create proper request
            _serviceProviderAPI3 = new DownloadFullTreeServiceProvider(_treeToDownload.TreeId);

            // The using block disposes the project store right after the start record is written,
            // before the long-running request begins.
            using (SyncProjects projects = new SyncProjects())
            {
                FtmSyncState syncState = new FtmSyncState
                {
                    TreeId = _treeToDownload.TreeId,
                    TreeName = _treeToDownload.Name,
                    SyncStart = DateTime.UtcNow
                };

                projects.UpdateProject(syncState);
            }

            // Setup download callbacks
            _serviceProviderAPI3.OnPersonsDonwload += OnPersonsDownload;
            _serviceProviderAPI3.OnCitationsDownload += OnCitationsDownload;
            _serviceProviderAPI3.OnSourcesDownload += OnSourcesDownload;
            _serviceProviderAPI3.OnRepositoriesDownload += OnRepositoriesDownload;
            _serviceProviderAPI3.OnMediaDownload += OnMediaDownload;
            _serviceProviderAPI3.OnChangeMaxStepsCount += OnChangeMaxStepsCount;

            // Setup progress dialog
            IncrementTotalProgress();
            // The total is unknown until the provider raises OnChangeMaxStepsCount, so the bar
            // runs as a marquee until then.
            SetupCurrentProgress(GlobalStrings.ConnectingToServer, 100, ProgressBarStyle.Marquee);

            try
            {
                // Marks a critical operation for the whole request. The finally block resets it on
                // every exit path, including the early return.
                PowerManagment.ApplicationExecutionState.Instance.SetCriticalOperationState();

                // Tree attributes are read before the request so their modification time can be
                // compared afterwards to detect edits made during the download.
                var originTreeAttributes = _syncManager.GetTreeAttributes(_treeToDownload.TreeId, true);

                // The response object pool is released in the finally block even when SendRequest
                // throws.
                _serviceProviderAPI3.InitializeResponseObjectsPool();

                try
                {
                    _downloadTreeResponseAPI3 = _serviceProviderAPI3.SendRequest();
                }
                finally
                {
                    _serviceProviderAPI3.ReleaseResponseObjectsPool();
                }

                // Another check that tree is not recently modified
                var newTreeAttributes = _syncManager.GetTreeAttributes(_treeToDownload.TreeId, true);
                // A null result is treated as a connection failure. It is thrown as
                // RestServiceProviderException so the matching catch records it in
                // _syncManager.Error.
                if (newTreeAttributes == null)
                {
                    throw new RestServiceProviderException(new Exception("Ancestry connection  problem while getting tree attributes."), "");
                }

                else if (originTreeAttributes?.DateModified.Ticks != newTreeAttributes.DateModified.Ticks)
                {
                    // Reached when the ticks differ, or when the first read returned null, because
                    // null compared with a value counts as unequal. Invoke blocks the worker until
                    // the user closes the dialog, and the user's TryAgain choice is kept for the
                    // caller. The return skips the error checks, but the finally block still runs.
                    this.Invoke(new MethodInvoker(() =>
                    {
                        var dialog = new SyncFailedDialog();
                        var helper = new System.Windows.Interop.WindowInteropHelper(dialog);
                        helper.Owner = Application.OpenForms[0].Handle;
                        dialog.ShowDialog();
                        ShouldRetrySync = dialog.TryAgain;
                        ShouldSendErrorReport = false;
                    }));

                    _success = false;
                    return;
                }

                // A missing provider counts as an error. A RestServiceProviderException is
                // rethrown directly, or taken as the first one inside an AggregateException, so
                // its message reaches the user. Anything else becomes a generic
                // ApplicationException, which lands in the last catch and does not set
                // _syncManager.Error.
                if (_serviceProviderAPI3?.HasErrors ?? true)
                {
                    // rethrow restServiceProviderException to show message box with actual error
                    if (_serviceProviderAPI3?.DownloadException is RestServiceProviderException)
                    {
                        throw _serviceProviderAPI3.DownloadException;
                    }
                    else if (_serviceProviderAPI3?.DownloadException is AggregateException &&
                        (((AggregateException)_serviceProviderAPI3.DownloadException).InnerExceptions?.OfType<RestServiceProviderException>()?.Any() ?? false))
                    {
                        throw ((AggregateException)_serviceProviderAPI3.DownloadException).InnerExceptions.OfType<RestServiceProviderException>().First();
                    }
                    else
                        throw new ApplicationException("Download changes with errors. Please retry again");
                }

                // A null response, a missing person collection or zero persons all count as an
                // empty tree, which is handled below without an error report.
                if (_downloadTreeResponseAPI3 == null || _downloadTreeResponseAPI3.PersonsCollection == null || _downloadTreeResponseAPI3.PersonsCollection.Count == 0)
                    throw new EmptyTreeException();

                // The failed link lists are copied to the base dialog here because the finally
                // block drops the provider.
                FailedCitationsLinks = _serviceProviderAPI3.FailedCitationsLinks;
                FailedSourcesLinks = _serviceProviderAPI3.FailedSourcesLinks;
                FailedRepositoryLinks = _serviceProviderAPI3.FailedRepositoryLinks;
            }
            catch (API3ResponseException responseException)
            {
                // Only logged; unlike the REST and aggregate cases, this failure is not stored in
                // _syncManager.Error.
                FTM.Sync.Shared.SyncLog.AddLogEntry(responseException, "BulkDownloadProgressDialog.API3DownloadTree ServiceProviderAPI3.SendRequest failed");
                _success = false;
            }
            catch (RestServiceProviderException ex)
            {
                // Stored on the sync manager so the caller can show the actual service error.
                _syncManager.Error = ex;
                FTM.Sync.Shared.SyncLog.AddLogEntry(ex, "BulkDownloadProgressDialog.API3DownloadTree ServiceProviderAPI3.SendRequest failed");
                _success = false;
            }
            catch (AggregateException ex)
            {
                _syncManager.Error = ex;
                // Each inner exception is logged separately, so no cause is hidden behind the
                // aggregate.
                foreach (var e in ex.InnerExceptions)
                    FTM.Sync.Shared.SyncLog.AddLogEntry(e, "BulkDownloadProgressDialog.API3DownloadTree ServiceProviderAPI3.SendRequest failed");

                _success = false;
            }
            catch (EmptyTreeException ex)
            {
                _syncManager.Error = ex;
                FTM.Sync.Shared.SyncLog.AddLogEntry(ex, "BulkDownloadProgressDialog.API3DownloadTree ServiceProviderAPI3.SendRequest empty tree");
                _success = false;
                ShouldSendErrorReport = false;
            }
            catch (Exception ex)
            {
                FTM.Sync.Shared.SyncLog.AddLogEntry(ex, "BulkDownloadProgressDialog.API3DownloadTree ServiceProviderAPI3.SendRequest failed");
                _success = false;
            }
            finally
            {
                // Runs on every exit. Nulling the provider after detaching its handlers makes a
                // later Canceled event do nothing.
                sw.Stop();
                PowerManagment.ApplicationExecutionState.Instance.ResetCriticalOperationState();
                UnsubsribeServiceProviderEventHandlers();
                _serviceProviderAPI3 = null;
            }
        }

        /// <summary>
        /// After a successful download it marks the project Downloaded with its end time and
        /// validates the sync state, which may be null if no project was found. It then imports the
        /// tree. A missing target folder is treated as an expected failure with no error report;
        /// any other import exception is only logged.
        /// </summary>
        internal void API3DownloadTree()
        {
            DownloadTree();
            if (_success)
            {
                bool importSuccess = false;
                using (var projects = new SyncProjects())
                {
                    var syncState = projects.FindProject(_treeToDownload.TreeId);
                    if (syncState != null)
                    {
                        syncState.Status = new SyncStatus { State = SyncState.Downloaded };
                        syncState.SyncEnd = DateTime.UtcNow;
                        projects.UpdateProject(syncState);
                    }

                    _syncManager.ValidateSyncState(_treeToDownload, syncState);
                }
                SetupCurrentProgressText(GlobalStrings.ProcessingDataFromAncestry);
                try
                {
                    importSuccess = Import();
                }
                catch (DirectoryNotFoundException dirNotFoundEx)
                {
                    SyncLog.AddLogEntry(dirNotFoundEx, "BulkDownloadProgressDialog.API3DownloadTree file create failed");
                    _syncManager.Error = dirNotFoundEx;
                    _success = false;
                    ShouldSendErrorReport = false;
                }
                catch (Exception ex)
                {
                    SyncLog.AddLogEntry(ex, "BulkDownloadProgressDialog.API3DownloadTree Import failed");
                    _success = false;
                }

                // A false import only sets _success to false here when the manager holds an error.
                // A Cancel choice reaches false through CancelSync instead.
                if (!importSuccess)
                {
                    if (_syncManager?.Error != null)
                    {
                        _success = false;
                    }
                }

                // Compacts the large object heap once after the import, when the downloaded data
                // has been released.
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
                GC.Collect();
            }
        }

        /// <summary>
        /// The provider announces how many items follow. The count is stored for the messages, the
        /// total step advances, and the current bar restarts in block style with count as its
        /// maximum.
        /// </summary>
        private void OnChangeMaxStepsCount(int count)
        {
            currentTotalCount = count;
            IncrementTotalProgress();
            IncrementCurrentProgress(1, "");
            SetupCurrentProgress(GlobalStrings.DownloadingDataFromAncestry, count, ProgressBarStyle.Blocks);
        }

        private void OnDataDownload(int count)
        {
            IncrementCurrentProgress(count, GlobalStrings.DownloadingDataFromAncestry);
        }

        /// <summary>
        /// A count of 1 or less uses the singular word and any larger count the plural, for example
        /// 1 gives person and 5 gives people.
        /// </summary>
        private void OnPersonsDownload(int count)
        {
            var person = count > 1 ? GlobalStrings.PeopleStringSmall : GlobalStrings.PersonStringSmall;

            IncrementCurrentProgress(count, string.Format(GlobalStrings.DownloadPersonsFormatter, count, currentTotalCount, person));
        }

        /// <summary>
        /// Citations, sources, repositories and media follow the same pattern: the bar advances by
        /// count and the message shows count against currentTotalCount.
        /// </summary>
        private void OnCitationsDownload(int count)
        {
            IncrementCurrentProgress(count, string.Format(GlobalStrings.DownloadCitationsFormatter, count, currentTotalCount));
        }

        private void OnSourcesDownload(int count)
        {
            IncrementCurrentProgress(count, string.Format(GlobalStrings.DownloadSourcesFormatter, count, currentTotalCount));
        }

        private void OnRepositoriesDownload(int count)
        {
            IncrementCurrentProgress(count, string.Format(GlobalStrings.DownloadRepositoriesFormatter, count, currentTotalCount));
        }

        private void OnMediaDownload(int count)
        {
            IncrementCurrentProgress(count, string.Format(GlobalStrings.DownloadMediasFormatter, count, currentTotalCount));
        }

        /// <summary>
        /// Event-driven path. It authorises the download first and returns with _success false and
        /// the error shown if that fails. It then clears any existing record for the tree, blocks
        /// until the sync manager finishes, and imports the file.
        /// </summary>
        internal void Run()
        {
            SetupCurrentProgress(GlobalStrings.ConnectingToServer, 100, ProgressBarStyle.Marquee);
            _success = _syncManager.AuthorizeSync(SyncOperation.Download);
            if (!_success)
            {
                SetAuthorizeError(_syncManager.Error);
                return;
            }
            bool success = false;
            // check if the tree is already synced
            var projects = new SyncProjects();
            var syncState = projects.FindProject(_treeToDownload.TreeId);
            if (syncState != null && !success)
            {
                // The existing project entries and their downloaded file are removed so the new
                // download starts from a clean record.
                DeleteGlobalSyncStateEntry(syncState);
            }

            if (!success)
            {
                // download the tree to an offline file
                var backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += DownloadThread;
                // The event is created before the worker starts, so DownloadThread can always
                // signal it, even when it fails at once.
                _downloadResetEvent = new AutoResetEvent(false);
                backgroundWorker.RunWorkerAsync();
                // Blocks until _syncManager_DownloadComplete calls Set, or DownloadThread does when
                // the download cannot start.
                _downloadResetEvent.WaitOne();
                // Detached so a later Run does not add a second DownloadThread handler to this
                // worker.
                backgroundWorker.DoWork -= DownloadThread;
                // Stays false when InitiateBulkDownload threw or the completion was not a valid
                // TreeShare download.
                _success = _downloadSuccess;
                success = _downloadSuccess;
            }

            if (success)
            {
                try
                {
                    // The import result becomes the dialog's outcome.
                    _success = Import();

                    projects = new SyncProjects();
                    syncState = projects.FindProject(_treeToDownload.TreeId);
                    if (syncState != null)
                    {
                        // After import, the tree's hints sync is set back to Idle and saved.
                        syncState.HintsSyncState = HintsSyncState.Idle;
                        projects.SaveChanges();
                    }
                }
                catch (Exception ex)
                {
                    // Any import exception is recorded as critical and stored on the manager.
                    // CancelSync then removes the sync records.
                    ErrorLevel = SyncErrorLevel.Critical;
                    _syncManager.Error = ex;
                    CancelSync();
                }
            }
        }

        private void ShowConnectionSpeedDialog()
        {
        }

        /// <summary>
        /// Clears both result flags and removes the handlers before adding them, so repeated runs
        /// never subscribe twice. Progress and completion arrive through these events; if
        /// InitiateBulkDownload throws, the event is set here so Run does not wait forever.
        /// </summary>
        private void DownloadThread(object sender, DoWorkEventArgs e)
        {
            _downloadSuccess = false;
            _success = false;

            if (_syncManager != null)
            {
                _syncManager.SyncStarted -= _syncManager_SyncStarting;
                _syncManager.AmtRequestProcessingChanged -= _syncManager_AmtRequestProcessingChanged;
                _syncManager.DownloadStarting -= _syncManager_DownloadStarting;
                _syncManager.ProcessingChanged -= _syncManager_ProcessingChanged;
                _syncManager.DownloadComplete -= _syncManager_DownloadComplete;
            }

            // Setup download callbacks
            _syncManager.SyncStarted += _syncManager_SyncStarting;
            _syncManager.AmtRequestProcessingChanged += _syncManager_AmtRequestProcessingChanged;
            _syncManager.DownloadStarting += _syncManager_DownloadStarting;
            _syncManager.ProcessingChanged += _syncManager_ProcessingChanged;
            _syncManager.DownloadComplete += _syncManager_DownloadComplete;

            SyncLog.AddLogEntry(string.Format(GlobalStrings.CallingInitiateBulkDownloadForTreeName, _treeToDownload.Name, _treeToDownload.TreeId));
            try
            {
                _syncManager.InitiateBulkDownload(_treeToDownload.Name, _treeToDownload.TreeId);
            }
            catch (Exception ex)
            {
                SyncLog.AddLogEntry(ex, "BulkDownloadProgressDialog.DownloadThread InitiateBulkDownload failed");
                _downloadResetEvent.Set();
            }
        }

        /// <summary>
        /// Counts only while the export request runs, the state is Working, and the value lies
        /// strictly between the last value and 100. For example, after 10 a value of 8 is ignored,
        /// 40 moves the bar, and 100 is ignored.
        /// </summary>
        private void _syncManager_AmtRequestProcessingChanged(object sender, EventArgs<SyncStatus> e)
        {
            if (_requestRunning && e.Data != null && e.Data.State == SyncState.Working && e.Data.Progress > 0 &&
                e.Data.Progress > _lastDownloadProgress && e.Data.Progress < 100)
            {

                SyncLog.AddLogEntry(GlobalStrings.AMTExportProgress + e.Data.Progress.ToString());
                _lastDownloadProgress = e.Data.Progress;
                IncrementCurrentProgress(_lastDownloadProgress, "");
            }
        }

        /// <summary>
        /// For a positive tree id, the save path is written into the project record and any failure
        /// there is ignored. It then enters the export phase: progress resets, the state is kept as
        /// a fallback, and the total step advances.
        /// </summary>
        private void _syncManager_SyncStarting(object sender, EventArgs<FtmSyncState> e)
        {
            if (e.Data != null)
            {
                if (e.Data.TreeId > 0)
                {
                    // assign FtmFilePath to savePath
                    try
                    {
                        using (var projects = new SyncProjects())
                        {
                            e.Data.FtmFilePath = _ftmSavePath;
                            projects.UpdateProject(e.Data);
                        }
                    }
                    catch { }
                }
            }

            _requestRunning = true;
            _lastDownloadProgress = 0;
            _downloadSyncState = e.Data;
            IncrementTotalProgress();
            SyncLog.AddLogEntry(GlobalStrings.WaitingForAMTToExportTree);
            SetupCurrentProgress(GlobalStrings.PreparingDataToBeDownloadedFromAncestry, 100, ProgressBarStyle.Blocks);
        }

        /// <summary>
        /// Only counts inside the file download window. Item1 must be positive, which avoids
        /// dividing by zero, and Item2 must be below Item1. For example, 250 of 1000 gives 25,
        /// which is shown only if it beats the last value and stays under 100.
        /// </summary>
        private void _syncManager_ProcessingChanged(object sender, EventArgs<Tuple<long, long>> e)
        {
            if (_fileDownloadStarted && !_fileDownloadEnded &&
                e.Data.Item1 > 0 && e.Data.Item2 < e.Data.Item1)
            {
                // update download progress in main progress dlg
                try
                {
                    var progress = Convert.ToInt32((((double)e.Data.Item2) / e.Data.Item1) * 100);
                    if (progress > _lastDownloadProgress && progress < 100)
                    {
                        SyncLog.AddLogEntry(GlobalStrings.DownloadProgress + progress.ToString());
                        _lastDownloadProgress = progress;
                        IncrementCurrentProgress(progress, "");
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Ends the export phase, so late export events are ignored. It opens the file window and
        /// restarts the bar at 0 for the file transfer.
        /// </summary>
        private void _syncManager_DownloadStarting(object sender, EventArgs<FtmSyncState> e)
        {
            _requestRunning = false;
            _lastDownloadProgress = 0;
            _downloadSyncState = e.Data;
            _fileDownloadStarted = true;
            _fileDownloadEnded = false;
            IncrementTotalProgress();
            SyncLog.AddLogEntry(GlobalStrings.DownloadStarting);
            SetupCurrentProgress(GlobalStrings.DownloadingTreeFromAncestry, 100,
                ProgressBarStyle.Blocks);
        }

        /// <summary>
        /// Only TreeShare completions are checked. Success needs no manager error and an existing
        /// downloaded file; otherwise the message is recorded and the path is cleared. Every
        /// completion detaches all handlers and releases Run, so a completion of another type also
        /// resumes Run with _downloadSuccess false.
        /// </summary>
        private void _syncManager_DownloadComplete(object sender, EventArgs<FtmSyncProject> e)
        {
            if (e.Data.State.TaskType == SyncType.TreeShare)
            {
                SyncLog.AddLogEntry(GlobalStrings.DownloadComplete);
                _fileDownloadEnded = true;
                _xmlFileToImport = e.Data.State.DownloadFile;
                if (_syncManager.Error != null ||
                    string.IsNullOrEmpty(_xmlFileToImport) ||
                    !File.Exists(_xmlFileToImport))
                {
                    _lastErrorMessage =
                        GlobalStrings.AnErrorOccurredWhileDownloadingTheTreeFromAncestry;
                    SyncLog.AddLogEntry(_lastErrorMessage);
                    _xmlFileToImport = null;
                }
                else
                {
                    _downloadSuccess = true;
                }
            }

            _syncManager.SyncStarted -= _syncManager_SyncStarting;
            _syncManager.AmtRequestProcessingChanged -= _syncManager_AmtRequestProcessingChanged;
            _syncManager.DownloadStarting -= _syncManager_DownloadStarting;
            _syncManager.ProcessingChanged -= _syncManager_ProcessingChanged;
            _syncManager.DownloadComplete -= _syncManager_DownloadComplete;
            _downloadResetEvent.Set();
        }

        /// <summary>
        /// Uses the stored project state, or the state from the last sync event, to remove the
        /// project entries while keeping the downloaded file. It then removes the sync on the
        /// manager and deletes the database at the save path. Exceptions are swallowed.
        /// </summary>
        public void RemoveSyncToOnlineTree()
        {
            try
            {
                var projects = new SyncProjects();
                var syncState = projects.FindProject(_treeToDownload.TreeId);
                if (syncState == null)
                {
                    syncState = _downloadSyncState;
                }

                DeleteGlobalSyncStateEntry(syncState, false);
                _syncManager.RemoveSync(syncState.SyncId, syncState.TreeId);
                _syncManager.DeleteDatabase(_ftmSavePath, syncState);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Hands the downloaded response to the import controller. The finally block clears the
        /// field even if the constructor throws, so the dialog no longer holds the response.
        /// </summary>
        private SyncImportController CreateSyncImportController(FtmSyncState syncState)
        {
            try
            {
                return new SyncImportController(_treeToDownload.TreeId,
                                      _downloadTreeResponseAPI3, _ftmSavePath,
                                      _syncManager, _locatorService,
                                      _linkOrUnlink, syncState, this);
            }
            finally
            {
                _downloadTreeResponseAPI3 = null;
            }
        }

        /// <summary>
        /// Turns on the cancel message, then picks the import action. Linked imports proceed
        /// directly. Otherwise the existing sync is removed and the user is asked to merge, unless
        /// the target is read-only, in which case the tree is imported without asking. A Cancel
        /// result cleans up through CancelSync and returns false.
        /// </summary>
        private bool Import()
        {
            var success = false;

            // Cancel is accepted during Import now
            //
            this.SetCancelMessage(true);

            IncrementTotalProgress();
            var projects = new SyncProjects();
            var syncState = projects.FindProject(_treeToDownload.TreeId);
            _mergeOrSyncImport = DownloadedTreeAction.Cancel;
            if (_linkOrUnlink == LinkedUnlinkedAction.Linked)
            {
                _mergeOrSyncImport = DownloadedTreeAction.Import;
            }
            else
            {
                // delete the current tree sync file
                RemoveSyncToOnlineTree();

                // Counts as read-only when there is no data service, the service is read-only, or
                // the file is privatized. The null check short-circuits before the cast is used.
                bool isReadOnly =
                    (_dataService == null || _dataService.IsReadOnly || (_dataService as DataManager).Settings.FilePrivitized);
                if (!isReadOnly)
                {
                    // A writable service is still treated as read-only when the file itself has
                    // the ReadOnly attribute.
                    var fileInfo = new FileInfo(_dataService.FileName);
                    if (fileInfo != null)
                        isReadOnly = (fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
                }

                // no dialog, just import
                if (isReadOnly)
                {
                    _mergeOrSyncImport = DownloadedTreeAction.Import;
                }
                else
                {
                    // The merge dialog is shown through Invoke on the UI thread, owned by the
                    // first open form. The worker waits until the dialog closes and its result is
                    // stored.
                    Action dlgAction = () =>
                    {
                        var dlg = new AncestryTreeImportMergeDialog();
                        dlg.StartPosition = FormStartPosition.CenterParent;
                        dlg.ShowDialog(Application.OpenForms[0]);
                        _mergeOrSyncImport = dlg.Result;
                        dlg.Dispose();
                        dlg = null;
                    };

                    Invoke(dlgAction);
                }
            }

            if (_mergeOrSyncImport == DownloadedTreeAction.Cancel)
            {
                // delete temp online file. xml file is badly needed
                CancelSync();
            }
            else
            {
                // Read again because RemoveSyncToOnlineTree may have removed the entry, so
                // syncState can be null here.
                projects = new SyncProjects();
                syncState = projects.FindProject(_treeToDownload.TreeId);
                if (_linkOrUnlink == LinkedUnlinkedAction.Linked)
                {
                    // Mapping progress is tracked only for linked imports. The handler is attached
                    // before RunImport and detached after it.
                    _readyForMappingsImport = true;
                    _lastDownloadProgress = 0;
                    _syncManager.MappingsImportProgress += _syncManager_MappingsImportProgress;
                }
                SyncLog.AddLogEntry(GlobalStrings.ImportingTreeIntoFTM);
                var syncImport = CreateSyncImportController(syncState);

                // Cleanup memory for import
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
                // Compacts the large object heap before the import, after the response has moved
                // into the controller.
                GC.Collect();

                // The total progress advances once before the import runs and once after it.
                IncrementTotalProgress();
                success = syncImport.RunImport();
                IncrementTotalProgress();

                if (success) // Copy MediaDownloadInfos from SyncImport to dlg
                {
                    MediaDownloadInfos = syncImport.MediaDownloadInfos;
                }

                // Hints are copied whether or not the import succeeded.
                this.Hints = syncImport.Hints;
                
                if (_linkOrUnlink == LinkedUnlinkedAction.Linked)
                {
                    _syncManager.MappingsImportProgress -= _syncManager_MappingsImportProgress;
                }

                // Kept so the dialog can report why the import failed.
                if (!success)
                {
                    _lastErrorMessage =
                        GlobalStrings.ThereWasAnErrorImportingTheOnlineTreeIntoFTM;
                }
            }

            return success;
        }

        public List<Person> Hints { get; private set; }

        /// <summary>
        /// The first qualifying event turns off cancelling and starts the validation phase. Values
        /// must be positive and above the last value. A log entry is written at each multiple of 20
        /// and at 100 or more; for example, 20 is logged, 35 is not, and a later 30 is ignored.
        /// </summary>
        private void _syncManager_MappingsImportProgress(object sender, EventArgs<int> e)
        {
            if (_readyForMappingsImport &&
                e != null && e.Data > 0 && e.Data > _lastDownloadProgress)
            {
                if (!_progressUpdatedForMappings)
                {
                    SetCancellable(false);
                    _progressUpdatedForMappings = true;
                    IncrementTotalProgress();
                    SetupCurrentProgress(GlobalStrings.ValidatingData, 100,
                        ProgressBarStyle.Blocks);
                }
                if (e.Data % 20 == 0 || e.Data >= 100)
                {
                    SyncLog.AddLogEntry(GlobalStrings.ImportMappingsProgress + e.Data.ToString());
                }
                _lastDownloadProgress = e.Data;
                IncrementCurrentProgress(_lastDownloadProgress, "");
            }
        }

        /// <summary>
        /// Runs its cleanup once. It logs the manager error, removes the sync on the manager, and
        /// deletes the project entries and downloaded file, then sets _success to false. A failed
        /// RemoveSync is logged but does not stop the rest of the cleanup.
        /// </summary>
        public void CancelSync()
        {
            if (_cancelHandled)
            {
                return;
            }
            _cancelHandled = true;
            try
            {
                var projects = new SyncProjects();
                var syncState = projects.FindProject(_treeToDownload.TreeId);
                if (syncState == null)
                {
                    syncState = _downloadSyncState;
                }

                SyncLog.AddLogEntry(_syncManager.Error, GlobalStrings.CancelSyncCalled, syncState);
                if (syncState != null)
                {
                    try
                    {
                        SyncLog.AddLogEntry(GlobalStrings.AbortingSync, syncState);
                        _syncManager.RemoveSync(syncState.SyncId, syncState.TreeId);
                    }
                    catch (Exception ex)
                    {
                        SyncLog.AddLogEntry(ex, syncState);
                    }

                    DeleteGlobalSyncStateEntry(syncState);
                }
                _success = false;
            }
            catch (Exception ex)
            {
                SyncLog.AddLogEntry(ex);
            }
        }

        /// <summary>
        /// Removes the tree's entry from both the default project store and the one opened with
        /// true. The download path is read from the given state before removal. The file is deleted
        /// only when deleteFile is set and the file exists. A null state does nothing, and any
        /// error is logged.
        /// </summary>
        internal void DeleteGlobalSyncStateEntry(FtmSyncState syncState, bool deleteFile = true)
        {
            if (syncState != null)
            {
                try
                {
                    var downloadFile = syncState.DownloadFile;
                    var projects = new SyncProjects();
                    var currentSyncState = projects.FindProject(syncState.TreeId);
                    if (currentSyncState != null)
                    {
                        SyncLog.AddLogEntry(GlobalStrings.DeleteSyncStateFromSyncProjects);
                        projects.RemoveProject(currentSyncState);
                        projects.SaveChanges();
                    }

                    if (deleteFile && !string.IsNullOrEmpty(downloadFile) && File.Exists(downloadFile))
                    {
                        SyncLog.AddLogEntry(GlobalStrings.DeleteFile + downloadFile);
                        File.Delete(downloadFile);
                    }

                    projects = new SyncProjects(true);
                    currentSyncState = projects.FindProject(syncState.TreeId);
                    if (currentSyncState != null)
                    {
                        SyncLog.AddLogEntry(GlobalStrings.DeleteSyncStateFromSyncProjects);
                        projects.RemoveProject(currentSyncState);
                        projects.SaveChanges();
                    }
                }
                catch (Exception ex)
                {
                    SyncLog.AddLogEntry(ex, syncState);
                }
            }
        }

        /// <summary>
        /// Applies the form's resources, name and window background colour, with layout suspended
        /// while they are set.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BulkDownloadProgressDialog));
            this.SuspendLayout();
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Name = "BulkDownloadProgressDialog";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Set from the TryAgain choice in the failure dialog shown when the tree changed during
        /// the download.
        /// </summary>
        public bool ShouldRetrySync { get; set; }

        /// <summary>
        /// Shows the failure dialog modally, owned by the first open form through
        /// WindowInteropHelper, and records TryAgain without sending an error report. The copy
        /// inside DownloadTree wraps these same steps in Invoke because it runs on the worker
        /// thread.
        /// </summary>
        private void ShowSyncFailedDialog()
        {
            var dialog = new SyncFailedDialog();
            var helper = new System.Windows.Interop.WindowInteropHelper(dialog);
            helper.Owner = Application.OpenForms[0].Handle;
            dialog.ShowDialog();
            ShouldRetrySync = dialog.TryAgain;
            ShouldSendErrorReport = false;
        }

        #endregion Private Methods
    }
}
