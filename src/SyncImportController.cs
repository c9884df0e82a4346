/*
 * Imports a downloaded tree into a local database, either by creating a new database file or by
 * merging into one that is already open, and shows the work in a progress dialog. Each constructor
 * stores its inputs and calls InitImport, which resolves the project id, creates storage for a new
 * tree, builds the VeldaniaSyncImportProvider and hooks its events to the progress handlers.
 * RunImport calls DoImport, which sets up a BackgroundWorker whose DoWork is ImportThread and then
 * waits on the dialog. ImportThread imports, saves, finalizes the sync state and queues media. The
 * outcome returns through ImportComplete and the ImportCompleted, ImportFailed and ImportCancelled
 * events. A failed or cancelled new tree has its created files deleted.
 */
using FTM.Data;
using FTM.Data.DB;
using FTM.Data.NextDB;
using FTM.Data.NextDB.Managers;
using FTM.Import;
using FTM.Services;
using FTM.Services.Contracts;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.Sync.Composite;
using FTM.Sync.Data;
using FTM.Sync.Manager;
using FTM.Sync.Shared;
using FTM.Sync.Shared.API3;
using FTM.UI;
using FTM.UI.PlanModule;
using MyFamily.Shared.Interfaces;
using Sync.ATM3.JSON;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;


namespace FTM.UI.PlanModule
{
    public class SyncImportController
    {
        #region Member Variables

        /// <summary>
        /// Only the project-based constructor sets this to true. It selects Merge mode in DoImport,
        /// and it means the database already exists, so it is neither created, closed nor deleted
        /// here.
        /// </summary>
        private bool _isIncrementalSync = false;

        /// <summary>
        /// Passed to the import provider only on the project-based path.
        /// </summary>
        private bool _reverseMappingIsNeeded = false;

        /// <summary>
        /// Used here only as the import-file label when this controller builds its own progress
        /// dialog.
        /// </summary>
        private string _fileToImport = null;

        private Project _projectToImport = null;

        private Project _projectToUpload = null;

        private FTM.Sync.Manager.SyncManager _syncManager = null;

        /// <summary>
        /// Target database path. RunImport clears it after DoImport, so a later RunImport call
        /// returns false without importing.
        /// </summary>
        private string _dbFileToSave = null;
        /// <summary>
        /// Path of the sync mappings database, derived from _dbFileToSave in InitImport.
        /// DeleteDbFile removes it together with the tree.
        /// </summary>
        private string _syncDbToSave = null;

        private VeldaniaSyncImportProvider _importProvider = null;

        private IDataService _dataService = null;

        private ILocatorService _locatorService = null;

        /// <summary>
        /// For a new tree, InitImport creates both the provider and the storage. In merge mode the
        /// provider comes from the DataManager, and the storage comes from the provider.
        /// </summary>
        private IFtmDatabaseNext _dbProvider = null;
        private IFtmFileDatabase _dbStorage = null;

        /// <summary>
        /// Either supplied by the caller or created in InitializeProgressDialog. Which of the two
        /// it is decides _notSyncedDialog.
        /// </summary>
        private SyncProgressDialog _progressDlg = null;
        private TaskCompletionSource<bool> _importThreadCompleted;
        /// <summary>
        /// When true, the dialog is closed or hidden after a failure. It is forced to true whenever
        /// this controller creates its own dialog.
        /// </summary>
        private bool _allowHideProgressDialog = false;
        /// <summary>
        /// When it has run, its elapsed time is added to the provider's import time in the summary
        /// figures.
        /// </summary>
        internal Stopwatch _stopwatch = null;

        /// <summary>
        /// Sync state stamped by FinalizeSync. If it is null, FinalizeSync fetches the current
        /// state from the sync manager.
        /// </summary>
        private FtmSyncState _syncedState = null;
        /// <summary>
        /// FinalizeSync updates the sync state only when this is Linked.
        /// </summary>
        private LinkedUnlinkedAction _linkAction = LinkedUnlinkedAction.Unlinked;

        /// <summary>
        /// Deletions handed to the provider as DeletedFtmList. The download constructors leave it
        /// null.
        /// </summary>
        private List<string> _ftmDeletes = null;

        /// <summary>
        /// Set when DoImport shows the dialog modally, so ImportThread knows it must set
        /// DialogResult to close it.
        /// </summary>
        private bool _shownCalled = false;
        /// <summary>
        /// Polled by DoImport while a caller-supplied dialog runs the worker. The end of
        /// ImportThread clears it.
        /// </summary>
        private bool _importThreadIsWorking = false;

        #endregion

        #region gui interactions

        IMessageBoxService _messageBoxService = null;
        #endregion

        #region brand new sync

        /// <summary>
        /// Passed to DataReaderCreator.Create to choose the tree reader.
        /// </summary>
        private long _treeID = 0;

        #endregion

        #region  Public Events

        public event EventHandler<EventArgs> ImportCompleted;
        public event EventHandler<EventArgs> ImportCancelled;
        public event EventHandler<EventArgs<string>> ImportFailed;
        #endregion

        public FTM.Sync.Manager.SyncManager SyncManager
        {
            get { return _syncManager; }
        }

        /// <summary>
        /// SetProgressRange recomputes this as the range divided by 100. For example, 2,500 records
        /// gives 25, and a range under 100 gives 0.
        /// </summary>
        int _progressUpdateDivisor = 7;

        public IDataService DataService
        {
            get { return _dataService; }
        }

        public IFtmDatabaseNext DbProvider
        {
            get { return _dbProvider; }
        }


        public IFtmFileDatabase DbStorage
        {
            get { return _dbStorage; }
        }

        public string FileName
        {
            get { return _dbFileToSave; }
        }


        /// <summary>
        /// Copied from the provider only when DoImport succeeds. Reset to null at the start of
        /// every RunImport.
        /// </summary>
        public List<MyFamily.Shared.Data.Person> Hints
        {
            get;
            private set;
        }

        public bool IsCancelling
        {
            // && binds tighter than ||, so this is true when either the provider or the dialog
            // reports that it is cancelling.
            get { return ((_importProvider != null) && _importProvider.IsCancelling || ((_progressDlg != null) && _progressDlg.IsCancelling)); }
        }

        /// <summary>
        /// Written by ImportThread, first with the provider's import result and then with the save
        /// result. DoImport reads it once the dialog returns.
        /// </summary>
        public bool ImportComplete
        {
            get;
            set;
        }

        public bool IsIncrementalSync
        {
            get { return _isIncrementalSync; }
        }

        /// <summary>
        /// Read only inside InitImport, as the last argument to Create when storage is made for a
        /// new tree.
        /// </summary>
        public bool UseMemoryDbIfNotIncrementalSync
        {
            get; set;
        }

        public Guid ProjectId
        {
            get { return _projectId; }
        }

        private SyncImportController()
        {
        }

        /// <summary>
        /// Starts a new tree from a file to import. The file name appears in the dialog title.
        /// Storage is created during construction because InitImport runs here.
        /// </summary>
        public SyncImportController(long treeID, string fileToImport, string ftmFile, FTM.Sync.Manager.SyncManager syncManager,
            ILocatorService locatorService, IMessageBoxService messageBoxService, 
            LinkedUnlinkedAction linkAction = LinkedUnlinkedAction.Unlinked, FtmSyncState syncedState = null,
            SyncProgressDialog progressDialog = null, bool allowHideProgressDialog = false)
            : this()
        {
            _fileToImport = fileToImport;
            _treeID = treeID;

            _dbFileToSave = ftmFile;
            _syncedState = syncedState;

            _linkAction = linkAction;

            _progressDlg = progressDialog;
            _allowHideProgressDialog = allowHideProgressDialog;

            _syncManager = syncManager;
            _locatorService = locatorService;

            _messageBoxService = messageBoxService;
            InitImport();
        }

        /// <summary>
        /// Starts a new tree from a downloaded tree response, which InitImport hands on to the
        /// provider.
        /// </summary>
        public SyncImportController(long treeID, API3DownloadTreeResponse downloadTreeResponse, string ftmFile, FTM.Sync.Manager.SyncManager syncManager,
            ILocatorService locatorService, LinkedUnlinkedAction linkAction = LinkedUnlinkedAction.Unlinked, FtmSyncState syncedState = null,
            SyncProgressDialog progressDialog = null, bool allowHideProgressDialog = false)
            : this()
        {
            _treeID = treeID;

            _dbFileToSave = ftmFile;
            _syncedState = syncedState;

            _linkAction = linkAction;

            _progressDlg = progressDialog;
            _allowHideProgressDialog = allowHideProgressDialog;

            _syncManager = syncManager;
            _locatorService = locatorService;

            InitImport(downloadTreeResponse);
        }

        /// <summary>
        /// Merge constructor. dataService must be a DataManager: otherwise the cast yields null and
        /// the next line throws NullReferenceException. The database file name is taken from that
        /// open database.
        /// </summary>
        public SyncImportController(Project project, Project projectToUpload, List<string> ftmDeletes,
            FTM.Sync.Manager.SyncManager syncManager, IDataService dataService, ILocatorService locatorService,
            SyncProgressDialog progressDialog = null, bool reverseMappingIsNeeded = true, bool allowHideProgressDialog = false)
            : this()
        {
            _projectToImport = project;
            _projectToUpload = projectToUpload;
            _ftmDeletes = ftmDeletes;

            _isIncrementalSync = true;

            _reverseMappingIsNeeded = reverseMappingIsNeeded;

            _syncManager = syncManager;
            _dataService = dataService;
            _locatorService = locatorService;
            _dbProvider = (_dataService as DataManager).NextDB;
            _dbFileToSave = _dbProvider.FileName;

            _progressDlg = progressDialog;
            _allowHideProgressDialog = allowHideProgressDialog;
            InitImport();
        }

        /// <summary>
        /// Returns true only when DoImport succeeds. When no target file is set (null, empty,
        /// whitespace, or cleared by an earlier run), it does nothing and returns false.
        /// </summary>
        public bool RunImport()
        {
            bool retVal = false;
            Hints = null;

            if (!string.IsNullOrEmpty(_dbFileToSave) && !string.IsNullOrWhiteSpace(_dbFileToSave))
            {
                IExceptionNotifyee syncLoggingException = null;
                IExceptionNotifyee dbprovExceptionNotify = null;
                try
                {
                    // A SyncLoggingNotifyee is installed only when the provider has no notifyee.
                    // The finally block then restores the previous value, which was null.
                    if (_dbProvider != null && _dbProvider.GetExceptionNotifyee() == null)
                    {
                        syncLoggingException = new SyncLoggingNotifyee();
                        dbprovExceptionNotify = _dbProvider.GetExceptionNotifyee();
                        _dbProvider.SetExceptionNotifyee(syncLoggingException);
                    }

                    // Dynamic filter updates stay paused for the whole import. The finally block
                    // resumes them even if DoImport throws.
                    _dbProvider?.DbDynamicFilterManager?.PauseFiltersUpdate();
                    if (DoImport())
                    {
                        retVal = true;
                        Hints = _importProvider.Hints;
                    }
                    // Clearing the path makes any repeat call a no-op.
                    _dbFileToSave = null;
                }
                finally
                {
                    _dbProvider?.DbDynamicFilterManager?.ResumeFiltersUpdate();
                    if (syncLoggingException != null)
                    {
                        _dbProvider.SetExceptionNotifyee(dbprovExceptionNotify);
                    }
                    // The provider is dropped after every run, so CloseLog and the Hints source
                    // are unavailable afterwards.
                    _importProvider = null;
                    GC.Collect();
                }
                try
                {
                    // On failure a closable dialog is shut. The close is marshalled with
                    // BeginInvoke when called off the UI thread, and any exception is ignored.
                    if (_allowHideProgressDialog && retVal == false && _progressDlg != null)
                    {
                        if (_progressDlg.InvokeRequired)
                        {
                            _progressDlg.BeginInvoke((MethodInvoker)delegate { _progressDlg.Close(); });
                        }
                        else
                        {
                            _progressDlg.Close();
                        }
                    }
                }
                catch { }
            }

            return retVal;
        }

        /// <summary>
        /// Does nothing once RunImport has finished, because the provider reference is cleared
        /// there.
        /// </summary>
        public void CloseLog()
        {
            if (_importProvider != null)
            {
                _importProvider.CloseLog();
            }
        }

        

        private Guid _projectId = Guid.Empty;

        /// <summary>
        /// Keeps _projectId if it is set; otherwise it uses the id stored in the database settings,
        /// or otherwise a new Guid. The chosen id is written back when the stored one differs. For
        /// a new tree, _dbProvider is still null at InitImport time, so a new Guid G is kept only
        /// in memory. FinalizeSync calls this again, finds empty settings and writes G. A malformed
        /// stored id makes new Guid throw FormatException.
        /// </summary>
        private void GetOrSetProjectId()
        {
            Guid id = _projectId != Guid.Empty ? _projectId : Guid.NewGuid();

            var provider = _dbProvider;
            if (provider != null)
            {
                var projIdStr = provider.DbSettingsManager.ProjectId;

                if (!string.IsNullOrEmpty(projIdStr) && _projectId == Guid.Empty)
                {
                    id = new Guid(projIdStr);
                }
                else if (string.IsNullOrEmpty(projIdStr) || projIdStr != id.ToString())
                {
                    provider.DbSettingsManager.ProjectId = id.ToString();
                }
            }

            _projectId = id;
        }

        /// <summary>
        /// Stays true unless InitializeProgressDialog receives a caller-supplied dialog. When it is
        /// false, total progress is not stepped, cancelling is not disabled, media go to
        /// MediaDownloadInfos, and DoImport shows the dialog modally only if it is not visible.
        /// </summary>
        bool _notSyncedDialog = true;

        /// <summary>
        /// Order matters here. The project id must be known before OpenDatabase, and storage must
        /// exist before the provider is built and before its events are wired.
        /// </summary>
        private bool InitImport(API3DownloadTreeResponse api3DownloadTreeResponse = null)
        {
            _syncDbToSave = !string.IsNullOrEmpty(_dbFileToSave) ? FileUtils.GetSyncMappingsDbFilePath(_dbFileToSave) : null;
            GetOrSetProjectId();

            // The reader is created even for a project import, but only the download branch hands
            // it to the provider.
            ITreesDataReader api3Reader = DataReaderCreator.Create(_treeID);
            if (api3Reader is AP3TreesDataReader ap3reader)
            {
                // For an AP3 reader, the dialog's failed-link lists are passed in. Without a
                // dialog they are null.
                ap3reader.SetFailedItems(_progressDlg?.FailedCitationsLinks, _progressDlg?.FailedSourcesLinks, _progressDlg?.FailedRepositoryLinks);
            }

            // A new tree gets a freshly created storage file, a data provider over it and a
            // DataManager. InitImport creates all three.
            if (_isIncrementalSync == false)
            {
                // create the file (and its folder, which may not exist yet)...
                Utils.CheckIfPathForFileExists(_dbFileToSave, true);
                _dbStorage = DbProviderFactory.Default.CreateStorageProvider(_dbFileToSave);
                _dbStorage.Create(true, true, true, false, UseMemoryDbIfNotIncrementalSync);

                // create the db provider...
                _dbProvider = DbProviderFactory.Default.CreateDataProvider(_dbStorage, true);

                // create the data manager
                _dataService = new DataManager(_dbProvider);
            }
            else
            {
                // Merge mode relies on the constructor having set _dbProvider before InitImport
                // runs.
                _dbStorage = _dbProvider.Storage;
            }

            if (_projectToImport != null)
            {
                _importProvider = new VeldaniaSyncImportProvider(_projectToImport, _projectToUpload, _syncManager,
                    _isIncrementalSync, _locatorService, _reverseMappingIsNeeded);
            }
            else
            {
                // The new database's sync mappings store is opened under the project id before the
                // provider that uses the sync manager is built.
                _syncManager.OpenDatabase(_dbStorage.IDatabaseManager().SyncManager, _projectId, true);
                _importProvider = new VeldaniaSyncImportProvider(_syncManager, _projectId, api3DownloadTreeResponse, _dbFileToSave,
                    api3Reader, _locatorService);
            }
            _importProvider.DeletedFtmList = _ftmDeletes;


            _importProvider.DatabaseFilename = _dbFileToSave;
            // These handlers only drive the progress dialog. Each one checks for a missing dialog.
            _importProvider.PreProcessingCompleted += importProvider_PreProcessingCompleted;
            _importProvider.PostProcessStarting += _importProvider_PostProcessStarting;


            _importProvider.IncrementRecordsProcessed += IncrementProgressDialog;
            _importProvider.RecordsProcessed += SetProgressPos;

            _importProvider.ProcessingStepChanged += SetProcessingStep;
            _importProvider.ProcessingTextChanged += SetProcessingText;
            _importProvider.RecordsToProcessUpdated += SetProgressRange;
            


            return true;
        }

        private void SetProcessingText(object sender, ProcessEventArgs e)
        {
            // Empty text is ignored, so the current label keeps its last value.
            if (String.IsNullOrEmpty(e.ProcessText)) return;

            _progressDlg?.SetupCurrentProgressText(e.ProcessText);
        }

        /// <summary>
        /// Each new step clears the current bar, advances the overall bar only for this
        /// controller's own dialog, and then sets the new label, range and bar style.
        /// </summary>
        private void SetProcessingStep(object sender, ProcessEventArgs e)
        {
            if (e == null) throw new ArgumentNullException(nameof(e));
            _progressDlg?.ResetCurrentProgress();
            if (_notSyncedDialog) _progressDlg?.IncrementTotalProgress();
            _progressDlg?.SetupCurrentProgress(e.ProcessText, e.TotalCount, e.ProgressStyle);
        }

        /// <summary>
        /// Starts the citation media analysis phase, with the count taken from the event.
        /// </summary>
        private void _importProvider_PostProcessStarting(object sender, EventArgs<int> e)
        {
            if (_progressDlg != null)
            {
                if (_notSyncedDialog)
                    _progressDlg.IncrementTotalProgress();
                _progressDlg.SetupCurrentProgress(GlobalStrings.AnalyzingCitationMedia, e.Data, ProgressBarStyle.Blocks);
            }
        }

        private void importProvider_PreProcessingCompleted(object sender, EventArgs<int> e)
        {
            if (_progressDlg != null)
            {
                if (_notSyncedDialog)
                    _progressDlg.IncrementTotalProgress();
                // Goes through SetProgressRange so the update divisor is recomputed for the new
                // record count.
                SetProgressRange(this, new EventArgs<int>(e.Data));
            }
        }



        /// <summary>
        /// Fails early without showing the dialog if the provider cannot initialize or returns no
        /// preview. In that case ImportFailed fires only if the provider set CriticalError.
        /// </summary>
        private bool DoImport()
        {
            bool retVal = false;
            bool isCancelling = false;

            if (_importProvider.InitImport(_isIncrementalSync ? ImportMode.Merge : ImportMode.New, _dbProvider, _dataService, isCancelling))
            {
                ImportPreviewInfo info = _importProvider.GetImportPreviewInfo();
                if (info != null)
                {
                    InitializeProgressDialog(info);

                    // This controller's own dialog is always shown modally, and ShowDialog blocks
                    // until ImportThread sets DialogResult. For a caller's dialog that is already
                    // visible, the flag is raised before DoWork so the wait loop cannot exit
                    // before the worker starts. The loop then polls once a second.
                    if (_notSyncedDialog || !_progressDlg.Visible)
                    {
                        _shownCalled = true;
                        // Uses the first open form as the owner, so at least one form must be
                        // open.
                        _progressDlg.ShowDialog(Application.OpenForms[0]);
                    }
                    else
                    {
                        _importThreadIsWorking = true;
                        _progressDlg.DoWork();
                        while (_importThreadIsWorking)
                        {
                            // we have to wait for the command to go async
                            Thread.Sleep(1000);
                        }
                    }
                    // ImportThread has already written this value by the time either wait returns.
                    retVal = ImportComplete;
                }
            }
            if (retVal)
            {
                OnImportCompleted();
            }
            else if (_importProvider.CriticalError != null) // null just means the import was cancelled
            {
                OnImportFailed(_importProvider.CriticalError);
            }

            return retVal;
        }

        private void OnImportCompleted()
        {
            if (ImportCompleted != null)
            {
                ImportCompleted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Order: provider cleanup, removal of a new tree's files, a log entry (with the sync
        /// manager's error when there is one), then the ImportFailed event.
        /// </summary>
        private void OnImportFailed(string msg)
        {
            if (_importProvider != null)
            {
                _importProvider.Cleanup(false);
            }

            if (_isIncrementalSync == false)
            {
                DeleteDbFile();
            }

            if (_syncManager?.Error != null)
            {
                SyncLog.AddLogEntry(_syncManager.Error, "Import Failed " + msg);
            }
            else
            {
                SyncLog.AddLogEntry("Import Failed " + msg);
            }

            if (ImportFailed != null)
            {
                ImportFailed(this, new EventArgs<string>(msg));
            }
        }

        /// <summary>
        /// Mirrors OnImportFailed without logging. The event is raised with null arguments.
        /// </summary>
        private void OnImportCancelled()
        {
            if (_importProvider != null)
            {
                _importProvider.Cleanup(false);
            }
            if (_isIncrementalSync == false)
            {
                DeleteDbFile();
            }
            if (ImportCancelled != null)
            {
                ImportCancelled(this, null);
            }
        }

        /// <summary>
        /// The log is flushed and closed before it is deleted. The media folder is the database
        /// name plus " Media" next to it; for example, D:\Trees\Tree.ftm gives D:\Trees\Tree Media.
        /// Storage is closed before its file is deleted. Any exception silently abandons the
        /// remaining steps.
        /// </summary>
        private void DeleteDbFile()
        {
            try
            {
                _importProvider.FlushLog();
                _importProvider.CloseLog();

                File.Delete(_importProvider.LogFilename);
                string mediaFolderName = Path.GetDirectoryName(_dbFileToSave) + @"\" + Path.GetFileNameWithoutExtension(_dbFileToSave) + @" Media";
                if (Directory.Exists(mediaFolderName))
                {
                    Directory.Delete(mediaFolderName, true);
                }
                _dbStorage.Close();
                File.Delete(_dbFileToSave);
                if (!string.IsNullOrEmpty(_syncDbToSave) && File.Exists(_syncDbToSave))
                {
                    File.Delete(_syncDbToSave);
                }
            }
            catch (Exception)
            {
            }
        }

        private void ShowSummary(IWin32Window parentWindow)
        {
            ImportSummaryInfo info = _importProvider.GetImportSummaryInfo();
            if (info != null)
            {
                using (ImportSummary dlg = new ImportSummary())
                {
                    dlg.StartPosition = FormStartPosition.CenterParent;
                    double time = info.ImportTime;
                    TimeSpan span = info.Timespan;
                    if (_stopwatch != null && _stopwatch.ElapsedTicks > 0)
                    {
                        span = span + _stopwatch.Elapsed;
                        time += (double)_stopwatch.ElapsedTicks / (double)Stopwatch.Frequency;
                    }

                    string logFilename = info.LogFilename;
                    string importFilename = info.ImportFileName;

                    if (_importProvider.ImportSource == ImportSource.FamilyTreeMaker)
                    {
                        logFilename = null;
                        importFilename = Path.GetFileNameWithoutExtension(importFilename);
                    }

                    dlg.SetData(importFilename, info.DatabaseFilename, logFilename,
                        info.NumIndividuals, info.NumFamilies, info.NumMedia,
                        info.NumSources, info.NumRecords, info.NumErrors,
                        time, span);

                    if (_importProvider.IsLogOpen)
                    {
                        _importProvider.WriteLog();
                        _importProvider.WriteLog(ImportStrings.ImportSummaryTitle);
                        _importProvider.WriteLog();
                        _importProvider.WriteLog(String.Format(ImportStrings.ImportSummaryIndividuals, info.NumIndividuals));
                        _importProvider.WriteLog(String.Format(ImportStrings.ImportSummaryFamilies, info.NumFamilies));
                        _importProvider.WriteLog(String.Format(ImportStrings.ImportSummarySources, info.NumSources));
                        _importProvider.WriteLog(String.Format(ImportStrings.ImportSummaryMedia, info.NumMedia));
                        _importProvider.WriteLog(String.Format(ImportStrings.ImportSummaryRecords, info.NumRecords));
                        _importProvider.WriteLog(String.Format(ImportStrings.ImportSummaryErrors, info.NumErrors));
                        _importProvider.WriteLog(String.Format(ImportStrings.ImportSummaryTime, dlg.TimeLabel));
                        _importProvider.WriteLog(String.Format(ImportStrings.ImportSummaryRate, dlg.RateLabel));
                        _importProvider.CloseLog();
                    }
                    {
                        dlg.ShowDialog(parentWindow);
                    }
                }
            }
        }

        private void DownloadMedia()
        {
            // Runs only when the provider has queued at least one media item. The work method is
            // called directly on this thread.
            if (_importProvider.MediaToDownload != null && _importProvider.MediaToDownload.Count > 0)
            {
                DownloadMediaWork(null, null);
            }
        }

        public List<MediaDownloadInfo> MediaDownloadInfos { get; set; }

        /// <summary>
        /// With this controller's own dialog, the list goes to the composite sync manager together
        /// with the locator service; if the manager is another type, nothing is queued. With a
        /// caller's dialog, the list is exposed through MediaDownloadInfos for the caller.
        /// </summary>
        private void DownloadMediaWork(object sender, DoWorkEventArgs e)
        {
            List<MediaDownloadInfo> downloadItems = new List<MediaDownloadInfo>(_importProvider.MediaToDownload.Count);
            downloadItems.AddRange(_importProvider.MediaToDownload.Values);
            
            if (_notSyncedDialog)
            {
                FTM.Sync.Composite.SyncManager syncManager = _importProvider.SyncManager as FTM.Sync.Composite.SyncManager;
                if (syncManager != null)
                {
                    syncManager.LocatorService = _locatorService;
                    syncManager.AddMediaToDownload(downloadItems, true);
                }
            }
            else
            {
                MediaDownloadInfos = downloadItems;
            }
        }

        /// <summary>
        /// Runs at most once, and only for a new tree. For a linked download, it stamps the sync
        /// state with the project id, the file path and the times, saves the settings and bumps
        /// the sync version.
        /// </summary>
        private void FinalizeSync()
        {
            if ((_syncFinalized == false) && (_isIncrementalSync == false))
            {
                if(_syncedState == null)
                {
                    _syncedState = _importProvider.SyncManager.GetCurrentState();
                }
                
                // The provider exists by now, so this call writes the project id into the new
                // database's settings.
                GetOrSetProjectId();

                if (_linkAction == LinkedUnlinkedAction.Linked && _syncedState != null)
                {
                    // UPDATE ALL OF THE SYNCED_STATE DATA...
                    MemberTreeAttributes lastAttr;
                    try
                    {
                        // The tree's modified time comes from the server attributes, marked as
                        // UTC. Any failure there falls back to the current time.
                        lastAttr = _importProvider.SyncManager.GetSyncAttributes(_syncedState.TreeId, false);
                        _syncedState.TreeModified = DateTime.SpecifyKind(lastAttr.DateModified, DateTimeKind.Utc);
                    }
                    catch (Exception)
                    {
                        _syncedState.TreeModified = DateTime.UtcNow;    //set to now
                    }

                    _syncedState.LastSync = DateTime.UtcNow;

                    // The project id and file path are stamped on the state before it is saved.
                    _syncedState.FtmId = _projectId;
                    _syncedState.ProjectFile = _dbFileToSave;
                    _syncedState.FtmFilePath = _dbFileToSave;

                    _importProvider.SyncManager.SetSyncState(_syncedState, true);

                    FtmSyncSetting setting = _importProvider.SyncManager.GetSettings();
                    // The auto-update preference is copied from application settings, and the
                    // stored error log id is cleared.
                    setting.AutoUpdate = Shared.Settings.Default.SyncAuto;
                    setting.SyncErrorLogID = string.Empty;

                    _importProvider.SyncManager.SetSetting(setting);

                    // The version is bumped after the state and settings are saved.
                    _importProvider.FtmDatabase.SyncVersionManager.Version++;
                }

                _syncFinalized = true;
            }
        }

        /// <summary>
        /// Delegates to SaveToFileOld and returns its result.
        /// </summary>
        private bool SaveToFile()
        {
            long t0 = DateTime.Now.Ticks;
            bool retVal = SaveToFileOld();
            long t1 = DateTime.Now.Ticks;
            return retVal;
        }

        private bool SaveToFileNew()
        {
            SaveHomePersonSetting(_dbProvider);
            FinalizeSync();

            if (_isIncrementalSync == false)
            {
                _dbStorage.Close();
            }
            _dbStorage = null;

            return true;
        }


        private void memoryToDisk_DiskDatabaseClosing(object sender, EventArgs e)
        {
            _progressDlg.IncrementCurrentProgress((int)(_progressDlg.GetCurrentMaximum() * 0.99), "");
        }

        private void memoryToDisk_TableCopied(object sender, EventArgs<Tuple<string, int>> e)
        {
            int sofar = _progressDlg.GetCurrentPosition();
            _progressDlg.IncrementCurrentProgress(sofar + e.Data.Item2, "");
        }

        private void memoryToDisk_RecordsCounted(object sender, EventArgs<int> e)
        {
            _progressDlg.IncrementTotalProgress();
            _progressDlg.SetupCurrentProgress(GlobalStrings.CreatingFTMTree, e.Data, ProgressBarStyle.Blocks);
        }

        /// <summary>
        /// The home person and sync state are written while the database is still open. Only then
        /// is a new tree's storage closed. The storage reference is dropped in both modes.
        /// </summary>
        private bool SaveToFileOld()
        {
            SaveHomePersonSetting(_dbProvider);
            FinalizeSync();

            if (_isIncrementalSync == false)
            {
                _dbStorage.Close();
            }
            _dbStorage = null;

            return true;
        }

        /// <summary>
        /// Runs only for a positive home person id. The name is the text of the person's name fact,
        /// or empty, and the picture is the thumbnail of the preferred media. An exception leaves
        /// whatever was already written.
        /// </summary>
        private void SaveHomePersonSetting(IFtmDatabaseNext db)
        {
            if (_importProvider.HomePersonId > 0)
            {
                try
                {
                    db.DbSettingsManager.HomePerson = _importProvider.HomePersonId;

                    IDbPerson homePerson = db.DbPersonManager.Get(_importProvider.HomePersonId);
                    db.DbSettingsManager.HomePersonSex = Utils.TranslateSex(homePerson?.Sex);
                    db.DbSettingsManager.HomePersonName = homePerson != null ? db.DbFactManager.Get(homePerson.NameFactId)?.Text ?? String.Empty : String.Empty;
                    db.DbSettingsManager.HomePersonPicture = homePerson != null ? db.DbMediaFileManager.Get(homePerson.PreferredMediaFileId)?.Thumbnail : null;
                }
                catch { }
            }
        }

        #region Import Phase 2
        /// <summary>
        /// Runs once per DoImport. It creates a fresh worker and completion source, so every import
        /// run has its own completion signal.
        /// </summary>
        protected void InitializeProgressDialog(ImportPreviewInfo info)
        {
            _importThread = new BackgroundWorker();
            _importThread.DoWork += ImportThread;
            // ImportThread completes it, so the cancel cleanup waits for the worker to stop.
            _importThreadCompleted = new TaskCompletionSource<bool>();

            if (_progressDlg == null)
            {
                // When no dialog was supplied, the controller builds one and may then hide it on
                // error.
                _progressDlg = new SyncProgressDialog(_messageBoxService);
                _progressDlg.Init(info.Title, GlobalStrings.Importing,
                    Path.GetFileName(_dbFileToSave), Path.GetFileName(_fileToImport), (int)SyncProgressDialog.DIALOG_TYPE.DIALOG_TYPE_IMPORT);
                _allowHideProgressDialog = true;
            }
            else
            {
                _notSyncedDialog = false;
            }

            _progressDlg.SetWorkerThread(_importThread);
            _progressDlg.StartPosition = FormStartPosition.CenterParent;
            // Cancelling from the dialog routes to CancelImporting.
            _progressDlg.Canceled += CancelImporting;

            // display initial status messages...
            if (_importProvider.PerformsPreProcessing)
            {
                if (_notSyncedDialog)
                    _progressDlg.SetCancellable(false);
                _progressDlg.SetupCurrentProgress(ImportStrings.AnalyzingFileProgress, 100, ProgressBarStyle.Marquee);
            }
        }

        BackgroundWorker _importThread = null;


        // this handles all the error handling sent up from the sub-methods.
        private void ImportThread(object sender, DoWorkEventArgs e)
        {
            // Stays true unless the import, the save and the media step all succeed with no
            // critical error. The finally block uses it to decide whether to hide the dialog.
            bool isConstantProgress = true;

            _importThreadIsWorking = true;
            try
            {
                long t0 = DateTime.Now.Ticks;
                // Cancellation reaches the provider only through its IsCancelling flag, not
                // through this token.
                ImportComplete = _importProvider.DoImport(CancellationToken.None);

                long t1 = DateTime.Now.Ticks;
                TimeSpan elapsed = new TimeSpan(t1 - t0);

                SyncLog.AddLogEntry(String.Format("Sync data imported. Duration: {0}", elapsed), null);

                // save only if success...
                if (ImportComplete)
                {
                    // Saving runs only after a successful import, and queuing media runs only
                    // after a successful save.
                    ImportComplete = SaveToFile();
                }
                if (ImportComplete)
                {
                    DownloadMedia();
                }

                if (ImportComplete && string.IsNullOrEmpty(_importProvider.CriticalError))
                {
                    isConstantProgress = false;
                }
            }
            catch (OutOfMemoryException)
            {
                ImportComplete = false;
                if (!IsCancelling)
                {
                    MessageBox.Show(ImportStrings.OutOfMemoryMessage, ImportStrings.ImportErrorTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
            catch (UnauthorizedAccessException)
            {
                ImportComplete = false;
                if (!IsCancelling)
                {
                    MessageBox.Show(string.Format(GlobalStrings.CannotCreateAFileInBecauseYouDoNotHaveRightsInThatDirectory, Path.GetDirectoryName(_dbFileToSave)), ImportStrings.ImportErrorTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
            catch (FtmDbException)
            {
                ImportComplete = false;
                if (!IsCancelling)
                {
                    MessageBox.Show(ImportStrings.ImportFailedUnknownErrorWarning, ImportStrings.ImportErrorTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
            catch (ImportException ie)
            {
                ImportComplete = false;
                if (ie.Type == ImportExceptionType.UnsupportedVersion)
                {
                    MessageBox.Show(GlobalStrings.ErrorImportingFTW4OrOlder, ImportStrings.ImportErrorTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
                else if (!IsCancelling)
                {
                    MessageBox.Show(ImportStrings.ImportFailedUnknownErrorWarning, ImportStrings.ImportErrorTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
            catch (Exception)
            {
                ImportComplete = false;
                if (!IsCancelling)
                {
                    MessageBox.Show(ImportStrings.ImportFailedUnknownErrorWarning, ImportStrings.ImportErrorTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
            finally
            {
                // Setting DialogResult is what ends the modal ShowDialog in DoImport.
                if (_shownCalled)
                {
                    _progressDlg.DialogResult = (ImportComplete) ? DialogResult.OK : DialogResult.Cancel;
                }

                // A successful import that brought in fact media turns on fact media display.
                if (ImportComplete && _importProvider.HasFactMedia)
                {
                    Shared.Settings.Default.DisplayFactMedia = true;
                }
                if (_allowHideProgressDialog && isConstantProgress && _progressDlg != null)
                { 
                    _progressDlg.HideOnError();
                }
                // Signals CancelImporting that the worker has stopped. It runs on every path,
                // including a failure.
                _importThreadCompleted.SetResult(ImportComplete);
            }
            // Runs after the finally block, so DoImport's polling loop ends only once the
            // completion signal has been set.
            _importThreadIsWorking = false;
        }

        /// <summary>
        /// Flags the provider first so its loop stops, then, once the worker has stopped, cleans up
        /// and raises ImportCancelled.
        /// </summary>
        private async void CancelImporting(object sender, EventArgs e)
        {
            if (_importProvider != null)
            {
                _importProvider.IsCancelling = true;
            }
            // If the cancel comes before the worker starts, this waits until ImportThread has run
            // to its end.
            await _importThreadCompleted.Task;
            OnImportCancelled();
        }
        #endregion


        #region Threading Helpers

        private bool DoUpdateProgress(bool forceUpdate)
        {
            return ((_progressDlg != null) && (_importProvider != null) && (forceUpdate ||
                                                                            (_importProvider.NumItems == 1) ||
                                                                            (_progressUpdateDivisor == 0) ||
                                                                            ((_importProvider.NumItems %
                                                                              _progressUpdateDivisor) == 0)));
        }

        private void SetProgressPos(object sender, EventArgs<int> args)
        {
            if (_progressDlg != null)
            {
                // The count from the event is passed straight to the dialog's current bar.
                _progressDlg.IncrementCurrentProgress(args.Data, "");
            }
        }

        private void IncrementProgressDialog(object sender, EventArgs e)
        {
            if (_progressDlg != null)
            {
                _progressDlg.IncrementCurrentProgress(0, "");
                // Each processed record also copies the dialog's cancel state to the provider, so
                // the provider's loop sees the cancel.
                if (IsCancelling)
                {
                    _importProvider.IsCancelling = true;
                }
            }
        }

        private void SetProgressRange(object sender, EventArgs<int> args)
        {
            if (_progressDlg != null)
            {
                _progressDlg.SetupCurrentProgress(GlobalStrings.ProcessingDataFromAncestry, args.Data, ProgressBarStyle.Blocks);
                // Integer division: a range of 99 or less gives a divisor of 0.
                _progressUpdateDivisor = args.Data / 100;
            }
        }

        private void ProgressSetStep(int val)
        {
            if (_progressDlg != null)
            {
                _progressDlg.IncrementCurrentProgress(val, "");
            }
        }


        private void IncErrors(object sender, EventArgs<int> args)
        {
        }
        private void IncMisc(object sender, EventArgs<int> args)
        {
        }
        private void IncInds(object sender, EventArgs<int> args)
        {
        }
        private void IncFamilies(object sender, EventArgs<int> args)
        {
        }
        private void IncSources(object sender, EventArgs<int> args)
        {
        }
        private void IncMedia(object sender, EventArgs<int> args)
        {
        }
        private void IncRepositories(object sender, EventArgs<int> args)
        {
        }
        private void IncNotes(object sender, EventArgs<int> args)
        {
        }
        private void IncSubmissions(object sender, EventArgs<int> args)
        {
        }
        private void IncSubmitters(object sender, EventArgs<int> args)
        {
        }
        #endregion

        /// <summary>
        /// Makes FinalizeSync run at most once per controller.
        /// </summary>
        private bool _syncFinalized = false;
    }

}
