/*
 * Imports a FamilySearch Project into a new FTM database file and reports progress to a two-level
 * dialog. ImportFile stores the token, and InitImport builds an FSSyncImportProvider wired to the
 * progress handlers and creates the storage, in memory by default. RunImport and DoImport then
 * prepare the provider, and StartImportTask runs the import and SaveToFile on a worker thread. The
 * token is kept in _cancelToken, so progress callbacks can raise the provider's own cancel flag.
 * Worker errors become message boxes and a false result; cancellation or a critical provider error
 * removes the log, the media folder and the database file.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FTM.Data.DB;
using FTM.Data.DF.Utils;
using FTM.Data.NextDB;
using FTM.Import;
using FTM.Shared;
using FTM.Shared.Helpers;
using FTM.Shared.Interfaces;
using FTM.Shared.Services;
using FTM.Sync.Data;
using FTM.Sync.Manager;
using FTM.Sync.Shared;
using MyFamily.Shared.Interfaces;
using System.IO;
using FTM.Data;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.FamilySearchPanel
{
    internal class TreeImporter
    {
        /// <summary>
        /// Raised by DoImport only after a successful import.
        /// </summary>
        public event EventHandler<EventArgs> ImportCompleted;

        /// <summary>
        /// Raised with null event args after a canceled import has cleaned up its files.
        /// </summary>
        public event EventHandler<EventArgs> ImportCancelled;

        /// <summary>
        /// Raised with the provider's critical error text after a failed import has deleted its
        /// files.
        /// </summary>
        public event EventHandler<EventArgs<string>> ImportFailed;

        private readonly FtmSyncState _lastSyncState;

        private readonly SyncManager _syncManager;

        private readonly ICustomDoubleProgress _progress;

        /// <summary>
        /// Stored by ImportFile so IsCancelling can be read from progress callbacks and SaveToFile.
        /// </summary>
        private CancellationToken _cancelToken;

        private Project _project;

        private string _dbFileToSave;

        /// <summary>
        /// Written to _dbFileToSave by SaveToFile; set to null only on a successful save, otherwise
        /// kept so DeleteDbFile can delete it.
        /// </summary>
        private IFtmFileDatabase _dbStorage;

        private IFtmDatabaseNext _dbProvider;

        private FSSyncImportProvider _importProvider;

        /// <summary>
        /// When true, DoImport wraps the import in a transaction that is committed when
        /// StartImportTask returns and disposed either way.
        /// </summary>
        private bool _isTransaction;

        protected bool IsCancelling => _cancelToken.IsCancellationRequested;

        /// <summary>
        /// Passed to the storage's Create; an in-memory database needs the explicit
        /// ForceSaveFromMemory2File step in SaveToFile.
        /// </summary>
        private bool _useMemoryDatabase = true;

        public TreeImporter(ICustomDoubleProgress progress, SyncManager syncManager)
        {
            _progress = progress;
            _syncManager = syncManager;
        }

        /// <summary>
        /// Returns true only when the import and the save both succeeded. An
        /// OperationCanceledException returns false, while any other exception is rethrown by
        /// OnImportFailed after its cleanup, so the caller sees it.
        /// </summary>
        public async Task<bool> ImportFile(Project project, string fileToSave, CancellationToken cancelToken)
        {
            _cancelToken = cancelToken;
            // Must run first: RunImport, DoImport and the progress handlers rely on the provider
            // and storage it creates.
            InitImport(project, fileToSave);
            bool isSuccess = false;
            try
            {
                isSuccess = await RunImport(cancelToken);
                OnImportCompleted();
            }
            catch (OperationCanceledException)
            {
                OnImportCancelled();
            }
            catch (Exception ex)
            {
                OnImportFailed(ex);
            }
            return isSuccess;
        }

        private void InitImport(Project project, string ftmFile)
        {
            _project = project;
            _dbFileToSave = ftmFile;
            // Each import gets a fresh provider with a new Guid; the subscriptions below route its
            // progress to the dialog.
            _importProvider = new FSSyncImportProvider(_syncManager, Guid.NewGuid(), project, _dbFileToSave);
            _importProvider.DatabaseFilename = ftmFile;
            _importProvider.PreProcessingCompleted += importProvider_PreProcessingCompleted;
            _importProvider.IncrementRecordsProcessed += IncrementProgressDialog;
            _importProvider.RecordsProcessed += SetProgressPos;
            _importProvider.RecordsToProcessUpdated += SetProgressRange;
            _importProvider.ProcessingStepChanged += ImportProviderOnProcessingStepChanged;
            _importProvider.ProcessingTextChanged += ImportProviderOnProcessingTextChanged;
            CreateDataStorage();
        }

        /// <summary>
        /// Each new processing step restarts the inner bar at 0 with its maximum set to the step's
        /// TotalCount, so a step of 250 records gives a 0 to 250 bar.
        /// </summary>
        private void ImportProviderOnProcessingStepChanged(object sender, ProcessEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            if (_progress != null)
            {
                _progress.ProgressValue = 0.0;
                _progress.IsProgressIndeterminate = false;
                _progress.ProgressText = e.ProcessText;
                _progress.ProgressMax = e.TotalCount;
            }
        }

        private void ImportProviderOnProcessingTextChanged(object sender, ProcessEventArgs e)
        {
            // Empty text is ignored so the previous step's text stays visible.
            if (!string.IsNullOrEmpty(e.ProcessText))
            {
                _progress.ProgressText = e.ProcessText;
            }
        }

        private void CreateDataStorage()
        {
            _dbStorage = DbProviderFactory.Default.CreateStorageProvider(_dbFileToSave);
            // All three view flags are true; the last argument selects the in-memory database.
            _dbStorage.Create(forceupdate: false, createPersonView: true, createAncestorView: true, createRelativeView: true, _useMemoryDatabase);
            // The data provider wraps the storage; DoImport and the settings writers use it.
            _dbProvider = DbProviderFactory.Default.CreateDataProvider(_dbStorage);
        }

        private void importProvider_PreProcessingCompleted(object sender, EventArgs<int> e)
        {
            if (_progress != null)
            {
                _progress.IsProgressIndeterminate = false;
                // e.Data serves both as the percent in the text and as the bar value, so
                // pre-processing progress is read as a percentage.
                _progress.ProgressText = string.Format(global::FTM.Import.ImportStrings.ImportPercentComplete, e.Data);
                _progress.ProgressValue = e.Data;
            }
        }

        /// <summary>
        /// Called once per processed record: the bar advances by 1 and, when the token is canceled,
        /// the provider's IsCancelling flag is raised so it can stop. This relay happens only while
        /// a progress object exists.
        /// </summary>
        private void IncrementProgressDialog(object sender, EventArgs e)
        {
            if (_progress != null)
            {
                _progress.IsProgressIndeterminate = false;
                _progress.ProgressValue += 1.0;
                if (IsCancelling)
                {
                    _importProvider.IsCancelling = true;
                }
            }
        }

        private void SetProgressPos(object sender, EventArgs<int> args)
        {
            if (_progress != null)
            {
                _progress.IsProgressIndeterminate = false;
                // Sets an absolute position reported by the provider, unlike the +1 steps of
                // IncrementProgressDialog.
                _progress.ProgressValue = args.Data;
            }
        }

        private void SetProgressRange(object sender, EventArgs<int> args)
        {
            if (_progress != null)
            {
                // Replaces the bar maximum with the provider's latest record count.
                _progress.ProgressMax = args.Data;
            }
        }

        private async Task<bool> RunImport(CancellationToken cancelToken)
        {
            // A missing project or a null, empty or whitespace-only file name ends the import with
            // false before any provider work.
            if (_project == null || _dbFileToSave == null || _dbFileToSave.Trim().Length <= 0)
            {
                return false;
            }
            try
            {
                bool retval = await DoImport(cancelToken);
                _dbFileToSave = null;
                return retval;
            }
            finally
            {
                // Runs even when DoImport throws: the provider reference is dropped and a full
                // garbage collection forced.
                _importProvider = null;
                GC.Collect();
            }
        }

        /// <summary>
        /// When the provider rejects InitImport in FromFTW6 mode nothing is imported and isSuccess
        /// stays false, so only a CriticalError then leads to cleanup through OnImporterFailed.
        /// </summary>
        private async Task<bool> DoImport(CancellationToken cancelToken)
        {
            bool isSuccess = false;
            // The DataManager is built over the same data provider the import writes to.
            DataManager dataService = ((_importProvider != null) ? new DataManager(_dbProvider) : null);
            if (_importProvider != null && _importProvider.InitImport(ImportMode.FromFTW6, _dbProvider, dataService))
            {
                ImportPreviewInfo importPreviewInfo = _importProvider.GetImportPreviewInfo();
                IDQTransaction trans = null;
                if (_isTransaction)
                {
                    trans = _dbProvider.BeginTransaction();
                }
                try
                {
                    if (importPreviewInfo != null)
                    {
                        _progress.HeaderText = importPreviewInfo.Title;
                        _progress.ProgressMax = importPreviewInfo.Maximum;
                        // Providers that pre-process show an indeterminate analyzing bar until
                        // importProvider_PreProcessingCompleted switches it back to determinate.
                        if (_importProvider.PerformsPreProcessing)
                        {
                            _progress.IsProgressIndeterminate = true;
                            _progress.ProgressText = global::FTM.Import.ImportStrings.AnalyzingFileProgress;
                        }
                        isSuccess = await StartImportTask(cancelToken);
                    }
                    else
                    {
                        // A provider without preview info is treated as unusable; this exception
                        // reaches ImportFile's general catch and is rethrown to the caller.
                        throw new Exception("Incorrect import provider.");
                    }
                    trans?.Commit();
                }
                finally
                {
                    trans?.Dispose();
                }
            }
            // Success raises ImportCompleted; a failure with a CriticalError removes the files and
            // raises ImportFailed, while a failure without one does nothing more here.
            if (isSuccess)
            {
                OnImporterCompleted();
            }
            else if (_importProvider?.CriticalError != null)
            {
                OnImporterFailed(_importProvider.CriticalError);
            }
            return isSuccess;
        }

        /// <summary>
        /// Runs the provider's import and the save on a thread-pool task. If the token is canceled
        /// before the task starts, the task itself is canceled and awaiting it throws an
        /// OperationCanceledException, which ImportFile treats as a cancellation.
        /// </summary>
        private Task<bool> StartImportTask(CancellationToken cancelToken)
        {
            return Task.Factory.StartNew(delegate
            {
                bool success = false;
                try
                {
                    // Tables are indexed only when the provider reports a complete import.
                    _importProvider.ImportHasBeenCompleted += delegate (bool completeFlag)
                    {
                        if (completeFlag)
                        {
                            _dbStorage.IndexTables();
                        }
                    };
                    success = _importProvider.DoImport(cancelToken);
                    if (success)
                    {
                        // The file is written only after a successful import; SaveToFile returns
                        // false when cancel was requested.
                        success = SaveToFile();
                    }
                }
                catch (OutOfMemoryException)
                {
                    // Each failure below sets false and shows a WinForms message box, suppressed
                    // when the failure follows a cancel request.
                    success = false;
                    if (!cancelToken.IsCancellationRequested)
                    {
                        System.Windows.Forms.MessageBox.Show(global::FTM.Import.ImportStrings.OutOfMemoryMessage, global::FTM.Import.ImportStrings.ImportErrorTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    success = false;
                    if (!cancelToken.IsCancellationRequested)
                    {
                        System.Windows.Forms.MessageBox.Show(string.Format(GlobalStrings.CannotCreateAFileInBecauseYouDoNotHaveRightsInThatDirectory, Path.GetDirectoryName(_dbFileToSave)), global::FTM.Import.ImportStrings.ImportErrorTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
                catch (FtmDbException)
                {
                    success = false;
                    if (!cancelToken.IsCancellationRequested)
                    {
                        System.Windows.Forms.MessageBox.Show(global::FTM.Import.ImportStrings.ImportFailedUnknownErrorWarning, global::FTM.Import.ImportStrings.ImportErrorTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
                catch (ImportException ex)
                {
                    success = false;
                    // An unsupported version is reported even when cancel was requested.
                    if (ex.Type == ImportExceptionType.UnsupportedVersion)
                    {
                        System.Windows.Forms.MessageBox.Show(GlobalStrings.ErrorImportingFTW4OrOlder, global::FTM.Import.ImportStrings.ImportErrorTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                    else if (!cancelToken.IsCancellationRequested)
                    {
                        System.Windows.Forms.MessageBox.Show(global::FTM.Import.ImportStrings.ImportFailedUnknownErrorWarning, global::FTM.Import.ImportStrings.ImportErrorTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
                catch (Exception)
                {
                    success = false;
                    if (!cancelToken.IsCancellationRequested)
                    {
                        System.Windows.Forms.MessageBox.Show(global::FTM.Import.ImportStrings.ImportFailedUnknownErrorWarning, global::FTM.Import.ImportStrings.ImportErrorTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
                finally
                {
                    // On cancellation, whether the import succeeded or failed, CancelImporting
                    // removes the log, media folder and database file.
                    if (cancelToken.IsCancellationRequested)
                    {
                        CancelImporting();
                    }
                    // The global fact-media display setting is switched on only after a successful
                    // import that contained fact media.
                    if (success && _importProvider.HasFactMedia)
                    {
                        global::FTM.Shared.Settings.Default.DisplayFactMedia = true;
                    }
                }
                return success;
            }, cancelToken);
        }

        /// <summary>
        /// Writes the in-memory database to disk, showing 0 to 100 percent. Home and current person
        /// settings are stored first unless cancelling. The save callback gets the percent written
        /// and returns false once cancel is requested; at 40, for example, the bar shows 40 and the
        /// text is SavePercentComplete formatted with 40.
        /// </summary>
        private bool SaveToFile()
        {
            _progress.IsProgressIndeterminate = false;
            _progress.ProgressMax = 100.0;
            _progress.ProgressText = string.Format(global::FTM.Import.ImportStrings.SavePercentComplete, 0);
            _progress.ProgressValue = 0.0;
            if (!IsCancelling)
            {
                SaveHomePersonSetting(_dbProvider);
                SaveCurrentPersonSetting(_dbProvider);
            }
            _dbStorage.ForceSaveFromMemory2File((int progress) => {
                _progress.IsProgressIndeterminate = false;
                _progress.ProgressValue = progress;
                _progress.ProgressText = string.Format(global::FTM.Import.ImportStrings.SavePercentComplete, progress);
                return !IsCancelling;
            });
            _progress.IsProgressIndeterminate = false;
            _progress.ProgressValue = 99.0;
            _dbStorage.Close();
            // On cancel, _dbStorage stays set (closed but not null), so DeleteDbFile can still
            // call Delete on it.
            if (IsCancelling)
            {
                return false;
            }
            _dbStorage = null;
            return true;
        }

        /// <summary>
        /// Skips when the provider reports no home person (id 0 or below). Otherwise it stores the
        /// id, sex, name-fact text and preferred-media thumbnail; a missing person gives null sex
        /// input, an empty name and a null picture. Any exception is swallowed, keeping the
        /// settings written so far and not failing the import.
        /// </summary>
        private void SaveHomePersonSetting(IFtmDatabaseNext db)
        {
            if (_importProvider.HomePersonId <= 0)
            {
                return;
            }
            try
            {
                db.DbSettingsManager.HomePerson = _importProvider.HomePersonId;
                IDbPerson homePerson = db.DbPersonManager.Get(_importProvider.HomePersonId);
                db.DbSettingsManager.HomePersonSex = FTM.Shared.Utils.TranslateSex(((homePerson != null) ? homePerson.Sex : null));
                FTM.Data.NextDB.Managers.IDbSettingsManager dbSettingsManager = db.DbSettingsManager;
                string homePersonName;
                if (homePerson != null)
                {
                    IDbFact dbFact = db.DbFactManager.Get(homePerson.NameFactId);
                    homePersonName = dbFact?.Text ?? string.Empty;
                }
                else
                {
                    homePersonName = string.Empty;
                }
                dbSettingsManager.HomePersonName = homePersonName;
                db.DbSettingsManager.HomePersonPicture = ((homePerson != null) ? db.DbMediaFileManager.Get(homePerson.PreferredMediaFileId)?.Thumbnail : null);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores the current person id when positive; errors are swallowed as in
        /// SaveHomePersonSetting.
        /// </summary>
        private void SaveCurrentPersonSetting(IFtmDatabaseNext db)
        {
            if (_importProvider.CurrentPersonId <= 0)
            {
                return;
            }
            try
            {
                db.DbSettingsManager.CurrentPerson = _importProvider.CurrentPersonId;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raises the provider's cancel flag before the cleanup in OnImporterCancelled.
        /// </summary>
        private void CancelImporting()
        {
            _importProvider.IsCancelling = true;
            OnImporterCancelled();
        }

        private void OnImportCancelled()
        {
            ImportFailedCancelled();
        }

        /// <summary>
        /// Runs the shared cleanup, then rethrows so ImportFile's caller receives the failure.
        /// </summary>
        private void OnImportFailed(Exception ex)
        {
            ImportFailedCancelled();
            throw ex;
        }

        /// <summary>
        /// Removes the sync-state entry for _lastSyncState, which does nothing when it is null,
        /// then forces a collection.
        /// </summary>
        private void ImportFailedCancelled()
        {
            DeleteGlobalSyncStateEntry(_lastSyncState);
            GC.Collect();
        }

        private void OnImportCompleted()
        {
            GC.Collect();
        }

        /// <summary>
        /// Provider cleanup runs before its files are deleted; subscribers receive null event args.
        /// </summary>
        private void OnImporterCancelled()
        {
            _importProvider?.Cleanup();
            DeleteDbFile();
            ImportCancelled?.Invoke(this, null);
        }

        private void OnImporterCompleted()
        {
            this.ImportCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void OnImporterFailed(string msg)
        {
            _importProvider?.Cleanup();
            DeleteDbFile();
            ImportFailed?.Invoke(this, new EventArgs<string>(msg));
        }

        /// <summary>
        /// Two separate try blocks: a failure removing the log does not stop the media folder and
        /// database being deleted, and every exception is ignored.
        /// </summary>
        private void DeleteDbFile()
        {
            try
            {
                _importProvider.FlushLog();
                _importProvider.CloseLog();
                global::System.IO.File.Delete(_importProvider.LogFilename);
            }
            catch (Exception)
            {
            }
            try
            {
                // The media folder sits next to the file and is named after it, so Tree.ftm in
                // Trees gives Trees\Tree Media.
                string mediaDirectory = Path.GetDirectoryName(_dbFileToSave) + "\\" + Path.GetFileNameWithoutExtension(_dbFileToSave) + " Media";
                if (Directory.Exists(mediaDirectory))
                {
                    Directory.Delete(mediaDirectory, true);
                }
                // _dbStorage is still set after a canceled save, because SaveToFile clears it only
                // on success.
                _dbStorage.Delete();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes the project whose TreeId matches syncState from the saved sync project list and,
        /// when deleteFile is true, deletes its download file if it exists. A null state does
        /// nothing, and errors are ignored.
        /// </summary>
        private void DeleteGlobalSyncStateEntry(FtmSyncState syncState, bool deleteFile = true)
        {
            if (syncState != null)
            {
                try
                {
                    string path = syncState.DownloadFile;
                    SyncProjects projects = new SyncProjects(true, false);
                    FtmSyncState state = projects.FindProject(syncState.TreeId);
                    if (state != null)
                    {
                        projects.RemoveProject(state);
                        projects.SaveChanges();
                    }
                    if (deleteFile && !string.IsNullOrEmpty(path) && System.IO.File.Exists(path))
                    {
                        System.IO.File.Delete(path);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
