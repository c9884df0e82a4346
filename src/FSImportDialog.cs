using FTM.Data.DB;
using FTM.Data.NextDB;
using FTM.Import;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Sync.ATM3;
using FTM.Sync.Data;
using FTM.Sync.Manager;
using MyFamily.Shared.Interfaces;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FTM.UI.PlanModule
{
    [ToolboxItem(false)]
    public class FSImportDialog : System.Windows.Forms.Form
    {
        public event EventHandler<EventArgs> ImportCompleted;
        public event EventHandler<EventArgs> ImportCancelled;
        public event EventHandler<EventArgs<string>> ImportFailed;

        // Member variables
        private bool _isTransaction;
        private bool _useMemoryDatabase = true;


        private int _progressUpdateDivisor = 7;
        private FTM.Sync.Data.Project _project = null;
        private SyncManager _syncManger = null;
        private System.Guid _projectId = System.Guid.Empty;
        private string _dbFileToSave = null;


        // Managers
        private ImportProvider _importProvider = null;
        private FTM.Data.NextDB.IFtmDatabaseNext _dbProvider;
        private FTM.Data.DB.IFtmFileDatabase _dbStorage = null;
        private ProgressDialog _progressDlg = null;
        private TaskCompletionSource<bool> _importThreadCompleted;
        internal Stopwatch _stopwatch = null;
        private bool _summaryShown = false;

        private FSImportDialog()
        {
            // Required for Windows Form Designer support
        }

        public FSImportDialog(FTM.Sync.Data.Project project, SyncManager syncManger, string ftmFile, bool useMemoryDatabase)
        {
            // Required for Windows Form Designer support
            InitializeComponent();

            BackColor = FTM.Shared.Settings.Default.ControlLightColor;
            _useMemoryDatabase = useMemoryDatabase;
            _syncManger = syncManger;

            this.InitImport(project, ftmFile);
        }
        /// <summary>
        /// Gets the current database provider.
        /// </summary>
        public IFtmDatabaseNext DbProvider
        {
            get { return _dbProvider; }
        }
        /// <summary>
        /// Gets the current database storage.
        /// </summary>
        public IFtmFileDatabase DbStorage
        {
            get { return _dbStorage; }
        }
        /// <summary>
        /// Gets the database storage file name.
        /// </summary>
        public string FileName
        {
            get { return _dbFileToSave; }
        }

        /// <summary>
        /// Gets whether the user is cancelling the import.
        /// </summary>
        protected bool IsCancelling
        {
            // The dialog is not cancelling before a progress dialog exists.
            get { return _progressDlg is not null && _progressDlg.IsCancelling; }
        }

        /// <summary>
        /// Shows the Import dialog.
        /// </summary>
        /// <param name="parent">The parent window.</param>
        public bool RunImport(IWin32Window parent)
        {
            var ok = false;

            // The import runs only when a project and a non-blank target file were given;
            // otherwise false is returned and nothing is touched.
            if (_project is not null && _dbFileToSave is not null && _dbFileToSave.Trim().Length > 0)
            {
                try
                {
                    ok = DoImport(parent);
                    // The file name is cleared after a run, so FileName returns null and a second
                    // RunImport does nothing.
                    _dbFileToSave = null;
                }
                finally
                {
                    _importProvider = null;
                    // The provider and its in-memory data are released and collection is forced
                    // after the import.
                    GC.Collect();
                }

                // After a failure the progress dialog is closed here, since it may still be open
                // when hidden on error.
                if (!ok && _progressDlg is not null)
                {
                    _progressDlg.Close();
                }
            }

            return ok;
        }

        /// <summary>
        /// Closes the import log.
        /// </summary>
        public void CloseLog()
        {
            _importProvider?.CloseLog();
        }

        /// <summary>
        /// Initializes the import info for an import file into a new database.
        /// </summary>
        /// <param name="project">The project to import.</param>
        /// <param name="ftmFile">Save database file.</param>
        /// <returns>True on success, False on failure.</returns>
        private bool InitImport(FTM.Sync.Data.Project project, string ftmFile)
        {
            _project = project;
            _dbFileToSave = ftmFile;
            var initOkay = 0;

            // The provider is given a new id for each dialog, and all progress and count events
            // are wired before any import starts.
            _importProvider = new FSSyncImportProvider(_syncManger, Guid.NewGuid(), project, _dbFileToSave);
            _importProvider.DatabaseFilename = ftmFile;
            _importProvider.PreProcessingCompleted += new EventHandler<EventArgs<int>>(importProvider_PreProcessingCompleted);
            _importProvider.IncrementRecordsProcessed += new EventHandler(IncrementProgressDialog);
            _importProvider.RecordsProcessed += new EventHandler<EventArgs<int>>(SetProgressPos);
            _importProvider.RecordsToProcessUpdated += new EventHandler<EventArgs<int>>(SetProgressRange);
            _importProvider.IncrementedErrors += new EventHandler<EventArgs<int>>(IncErrors);
            _importProvider.IncrementedMedia += new EventHandler<EventArgs<int>>(IncMedia);
            _importProvider.IncrementedFamilies += new EventHandler<EventArgs<int>>(IncFamilies);
            _importProvider.IncrementedIndividuals += new EventHandler<EventArgs<int>>(IncInds);
            _importProvider.IncrementedOther += new EventHandler<EventArgs<int>>(IncMisc);
            _importProvider.IncrementedSources += new EventHandler<EventArgs<int>>(IncSources);

            if (initOkay == 0)
            {
                // Storage is created at construction time, so the database file exists before
                // RunImport is called.
                CreateDataStorage();
            }

            return true;
        }

        /// <summary>
        /// Creates the database DOM provider.
        /// </summary>
        private void CreateDataStorage()
        {
            //  create an instance of a database provider based on an embedded database engine
            _dbStorage = DbProviderFactory.Default.CreateStorageProvider(_dbFileToSave);
            // create container for the solution to store data
            _dbStorage.Create(false, true, true, true, _useMemoryDatabase);
            _dbProvider = DbProviderFactory.Default.CreateDataProvider(_dbStorage, false);
        }

        private void importProvider_PreProcessingCompleted(object sender, EventArgs<int> e)
        {
            if (_progressDlg is not null)
            {
                _progressDlg.SetCancellable(true);
                _progressDlg.SetProgressBarStyle(ProgressBarStyle.Blocks);
                _progressDlg.SetText(null, ImportStrings.ImportPercentComplete);
                // The pre-processing count becomes the new range, which also recalculates the text
                // update divisor.
                SetProgressRange(this, new EventArgs<int>(e.Data));
            }
        }

        /// <summary>
        /// Performs the import to database file.
        /// </summary>
        /// <param name="parent">The parent form.</param>
        /// <returns>True on success, otherwise False.</returns>
        private bool DoImport(IWin32Window parent)
        {
            var commitOkay = false;

            // A data manager is built only for the sync provider; other providers receive null.
            FTM.Data.DataManager dataManager = _importProvider is FSSyncImportProvider ? new FTM.Data.DataManager(_dbProvider) : null;
            // When the provider's own init fails, nothing runs and the method returns false
            // without raising any event.
            if (_importProvider.InitImport(ImportMode.Append, _dbProvider, dataManager, false))
            {
                ImportPreviewInfo info = _importProvider.GetImportPreviewInfo();

                FTM.Data.DF.Utils.IDQTransaction transaction = null;

                if (_isTransaction)
                {
                    transaction = _dbProvider.BeginTransaction(true);
                }

                try
                {
                    if (info is not null)
                    {
                        InitializeProgressDialog(info);

                        _progressDlg.StartUpdateTextTimer();

                        // The result is OK only when the worker thread finished both import and
                        // save.
                        commitOkay = _progressDlg.ShowDialog(parent) == DialogResult.OK;

                        _progressDlg.StopUpdateTextTimer();
                    }
                    else
                    {
                        // A null preview means the provider cannot drive the progress dialog, so
                        // the import is aborted.
                        throw new Exception("Incorrect import provider.");
                    }

                    if (transaction is not null)
                    {
                        transaction.Commit();
                    }
                }
                finally
                {
                    if (transaction is not null)
                    {
                        transaction.Dispose();
                    }
                }
            }

            if (commitOkay)
            {
                OnImportCompleted();
            }
            else if (_importProvider.CriticalError is not null)
            {
                OnImportFailed(_importProvider.CriticalError);
            }

            return commitOkay;
        }

        /// <summary>
        /// Notify that import was completed successfully.
        /// </summary>
        private void OnImportCompleted()
        {
            if (ImportCompleted is not null)
            {
                ImportCompleted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Notify that import failed
        /// </summary>
        private void OnImportFailed(string msg)
        {
            _importProvider?.Cleanup(false);

            DeleteDbFile();

            if (ImportFailed is not null)
            {
                ImportFailed(this, new EventArgs<string>(msg));
            }
        }

        /// <summary>
        /// Notify the caller that the import was cancelled.
        /// </summary>
        private void OnImportCancelled()
        {
            _importProvider?.Cleanup(false);

            DeleteDbFile();

            if (ImportCancelled is not null)
            {
                ImportCancelled(this, null);
            }
        }

        /// <summary>
        /// Cleanup after failure or cancel removes the import log, the "&lt;name&gt; Media" folder
        /// beside the database file, and the database itself. The two steps are in separate try
        /// blocks so a log error does not leave the database behind; errors are ignored because the
        /// user has no choice to offer here.
        /// </summary>
        private void DeleteDbFile()
        {
            try
            {
                // The log is flushed and closed before deletion because an open log file cannot be
                // deleted.
                _importProvider.FlushLog();
                _importProvider.CloseLog();
                File.Delete(_importProvider.LogFilename);
            }
            catch (Exception)
            {
                // no optin here so ignore the exception
            }

            try
            {
                // For a database at C:\Trees\Smith.ftm this gives C:\Trees\Smith Media.
                string dirName = Path.GetDirectoryName(_dbFileToSave) + "\\" + Path.GetFileNameWithoutExtension(_dbFileToSave) + " Media";

                if (Directory.Exists(dirName))
                {
                    Directory.Delete(dirName, true);
                }

                _dbStorage.Delete();
            }
            catch (Exception)
            {
                // no optin here so ignore the exception
            }
        }

        /// <summary>
        /// Shows the summary information after import
        /// </summary>
        private void ShowSummary(IWin32Window parent)
        {
            // The summary is shown at most once per dialog instance.
            if (_summaryShown)
            {
                return;
            }

            var info = _importProvider.GetImportSummaryInfo();

            if (info is not null)
            {
                _summaryShown = true;
                using (ImportSummary sumDlg = new ImportSummary())
                {
                    sumDlg.StartPosition = FormStartPosition.CenterParent;

                    double interval = info.ImportTime;
                    TimeSpan span = info.Timespan;

                    // The stopwatch time is added to the provider's own timing so the summary
                    // covers the whole run; its elapsed ticks divided by Stopwatch.Frequency give
                    // seconds.
                    if (_stopwatch is not null && _stopwatch.ElapsedTicks > 0)
                    {
                        span += _stopwatch.Elapsed;
                        interval += ((double)_stopwatch.ElapsedTicks) / (double)Stopwatch.Frequency;
                    }

                    var logFileName = info.LogFilename;
                    var importFileName = info.ImportFileName;

                    // Log file and full path are hidden for this source, leaving only the file
                    // name without extension.
                    if (_importProvider.ImportSource == FTM.Import.ImportSource.FTW)
                    {
                        logFileName = null;
                        importFileName = Path.GetFileNameWithoutExtension(importFileName);
                    }

                    sumDlg.SetData(
                        importFileName,
                        info.DatabaseFilename,
                        logFileName,
                        info.NumIndividuals,
                        info.NumFamilies,
                        info.NumMedia,
                        info.NumSources,
                        info.NumRecords,
                        info.NumErrors,
                        interval,
                        span);

                    // The log is closed after the summary is written, so nothing more can be
                    // appended to it.
                    if (_importProvider.IsLogOpen)
                    {
                        _importProvider.WriteLog();
                        _importProvider.WriteLog(ImportStrings.ImportSummaryTitle);
                        _importProvider.WriteLog();
                        _importProvider.WriteLog(string.Format(ImportStrings.ImportSummaryIndividuals, info.NumIndividuals));
                        _importProvider.WriteLog(string.Format(ImportStrings.ImportSummaryFamilies, info.NumFamilies));
                        _importProvider.WriteLog(string.Format(ImportStrings.ImportSummarySources, info.NumSources));
                        _importProvider.WriteLog(string.Format(ImportStrings.ImportSummaryMedia, info.NumMedia));
                        _importProvider.WriteLog(string.Format(ImportStrings.ImportSummaryRecords, info.NumRecords));
                        _importProvider.WriteLog(string.Format(ImportStrings.ImportSummaryErrors, info.NumErrors));
                        _importProvider.WriteLog(string.Format(ImportStrings.ImportSummaryTime, sumDlg.TimeLabel));
                        _importProvider.WriteLog(string.Format(ImportStrings.ImportSummaryRate, sumDlg.RateLabel));
                        _importProvider.CloseLog();
                    }

                    sumDlg.ShowDialog(parent);
                }
            }
        }

        /// <summary>
        /// Saves the home person setting during import.
        /// </summary>
        private void SaveHomePersonSetting(IFtmDatabaseNext db)
        {
            // Only positive ids name a home person; zero or negative leaves the settings
            // untouched.
            if (_importProvider.HomePersonId > 0)
            {
                // Failures while copying home person details are swallowed so they cannot fail an
                // otherwise finished import.
                try
                {
                    db.DbSettingsManager.HomePerson = _importProvider.HomePersonId;
                    IDbPerson hp = db.DbPersonManager.Get(_importProvider.HomePersonId);
                    db.DbSettingsManager.HomePersonSex = Utils.TranslateSex(hp?.Sex);
                    // A missing person or name fact leaves an empty name instead of null.
                    db.DbSettingsManager.HomePersonName = hp is null ? string.Empty : db.DbFactManager.Get(hp.NameFactId)?.Text ?? string.Empty;
                    db.DbSettingsManager.HomePersonPicture = hp is not null ? db.DbMediaFileManager.Get(hp.PreferredMediaFileId)?.Thumbnail : null;
                }
                catch
                {
                    // ignore any errors here
                }
            }
        }

        /// <summary>
        /// Saves the current person setting during import.
        /// </summary>
        private void SaveCurrentPersonSetting(IFtmDatabaseNext db)
        {
            if (_importProvider.CurrentPersonId > 0)
            {
                try
                {
                    db.DbSettingsManager.CurrentPerson = _importProvider.CurrentPersonId;
                }
                catch
                {
                    // ignore any errors here
                }
            }
        }

        /// <summary>
        /// Save database to the file database.
        /// </summary>
        /// <returns>True on success, otherwise False.</returns>
        private bool SaveToFile()
        {
            _progressDlg.SetText(null, ImportStrings.SavePercentComplete);
            _progressDlg.SetRange(0, 100);
            _progressDlg.StepTo(0);

            // Home and current person are written only if the user has not cancelled by this
            // point.
            if (!IsCancelling)
            {
                SaveHomePersonSetting(_dbProvider);
                SaveCurrentPersonSetting(_dbProvider);
            }

            // write the in-memory database to the file
            _dbStorage.ForceSaveFromMemory2File(progress =>
            {
                _progressDlg.StepTo(progress);
                return !IsCancelling;
            });
            if (IsCancelling)
            {
                return false;
            }
            // The bar is parked at 99 rather than 100 while the database is closed.
            _progressDlg.StepTo(99);

            // close database
            _dbStorage.Close();
            // Storage is cleared after closing, so later use of _dbStorage, including
            // DeleteDbFile, meets null.
            _dbStorage = null;

            return true;
        }


        /// <summary>
        /// Initialize progress dialog info for source import.
        /// </summary>
        /// <param name="info">Import info to use to init the dialog.</param>
        protected void InitializeProgressDialog(ImportPreviewInfo info)
        {
            string[] labels;

            if (info.Labels is not null && info.Labels.Length > 0)
            {
                // Three extra slots surround the provider's labels: the file label goes first, and
                // the error and percent-complete labels go last. For 4 provider labels the array
                // has 7 entries, holding provider labels at indexes 1 through 4.
                labels = new string[info.Labels.Length + 3];
                Array.Copy(info.Labels, 0, labels, 1, info.Labels.Length);
            }
            else
            {
                labels = new string[3];
            }

            labels[0] = "file|p|" + ImportStrings.LabelFile + "|" + _dbFileToSave;
            // The "errs" key must match the item name IncErrors passes to SetText, or error counts
            // are never shown.
            labels[labels.Length - 2] = "errs||" + ImportStrings.LabelErrors + "|0";
            labels[labels.Length - 1] = "comp|%c+||" + ImportStrings.ImportPercentComplete;

            // The import runs on this worker thread, which the progress dialog owns and starts;
            // ShowDialog in DoImport blocks the UI thread until the worker sets the dialog result.
            Thread th = new Thread(new ThreadStart(this.ImportThread));
            th.Name = "Import Dialog";
            // The worker copies the UI culture so that resource strings and message boxes shown
            // from it match the rest of the application.
            th.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            // Message boxes are shown directly from this thread, so it is given a single-threaded
            // apartment as Windows Forms requires.
            th.SetApartmentState(ApartmentState.STA);
            th.IsBackground = true;
            th.Priority = ThreadPriority.Lowest;

            // ImportThread completes it last, so the cancel cleanup waits for the worker to stop.
            _importThreadCompleted = new TaskCompletionSource<bool>();
            _progressDlg = new ProgressDialog(info.Title, false, info.Maximum, th, labels);
            _progressDlg.StartPosition = FormStartPosition.CenterParent;
            _progressDlg.Canceled += new EventHandler(CancelImporting);

            // While the provider pre-processes, the total is unknown, so the bar is a marquee and
            // cancelling is blocked; importProvider_PreProcessingCompleted undoes both once the
            // count arrives.
            if (_importProvider.PerformsPreProcessing)
            {
                _progressDlg.SetCancellable(false);
                _progressDlg.SetProgressBarStyle(ProgressBarStyle.Marquee);
                _progressDlg.SetText(null, ImportStrings.AnalyzingFileProgress);
            }
        }

        /// <summary>
        /// Executed in ImportThread to run the import process.
        /// </summary>
        private void ImportThread()
        {
            var ok = false;
            var hideOnError = true;

            try
            {
                // Tables are indexed only after the provider reports a complete import, so
                // indexing cost is not paid for partial data.
                _importProvider.ImportHasBeenCompleted += (bool completeFlag) =>
                {                    
                    if (completeFlag) 
                    { 
                        _dbStorage.IndexTables(); 
                    }
                };

                // Cancellation reaches the provider through its IsCancelling flag set by the
                // progress handlers, not through this token, which can never be cancelled.
                ok = _importProvider.DoImport(default(CancellationToken));

                if (ok)
                {
                    ok = SaveToFile();
                }

                // The dialog stays visible only when both the import and the save succeeded and
                // the provider reported no critical error; every other outcome hides it.
                if (ok && String.IsNullOrEmpty(_importProvider.CriticalError))
                {
                    hideOnError = false;
                }
            }
            catch (OutOfMemoryException)
            {
                ok = false;
                // Errors raised while the user is cancelling are expected, so no message box is
                // shown for them.
                if (!IsCancelling)
                {
                    System.Windows.Forms.MessageBox.Show(ImportStrings.OutOfMemoryMessage, ImportStrings.ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (UnauthorizedAccessException)
            {
                ok = false;
                if (!IsCancelling)
                {
                    System.Windows.Forms.MessageBox.Show(string.Format(GlobalStrings.CannotCreateAFileInBecauseYouDoNotHaveRightsInThatDirectory, Path.GetDirectoryName(_dbFileToSave)), ImportStrings.ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (FtmDbException)
            {
                ok = false;
                if (!IsCancelling)
                {
                    System.Windows.Forms.MessageBox.Show(ImportStrings.ImportFailedUnknownErrorWarning, ImportStrings.ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            catch (ImportException ex)
            {
                ok = false;
                // An incompatible file version is reported even while cancelling, unlike the other
                // import errors.
                if (ex.Type == ImportExceptionType.UnsupportedVersion)
                {
                    System.Windows.Forms.MessageBox.Show(GlobalStrings.ErrorImportingFTW4OrOlder, ImportStrings.ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (_importProvider is FTWImportProvider)
                {
                    System.Windows.Forms.MessageBox.Show(ImportStrings.ImportFTWFailedUnknownErrorWarning, ImportStrings.ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (!IsCancelling)
                {
                    System.Windows.Forms.MessageBox.Show(ImportStrings.ImportFailedUnknownErrorWarning, ImportStrings.ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception)
            {
                ok = false;

                if (!IsCancelling)
                {
                    if (_importProvider is FTWImportProvider)
                    {
                        System.Windows.Forms.MessageBox.Show(ImportStrings.ImportFTWFailedUnknownErrorWarning, ImportStrings.ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(ImportStrings.ImportFailedUnknownErrorWarning, ImportStrings.ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            finally
            {
                // Setting DialogResult here ends the modal ShowDialog in DoImport, so this
                // assignment must run on every path, including exceptions.
                _progressDlg.DialogResult = ok ? DialogResult.OK : DialogResult.Cancel;

                // Fact media display is switched on only after a successful import that brought in
                // fact media.
                if (ok && _importProvider.HasFactMedia)
                {
                    FTM.Shared.Settings.Default.DisplayFactMedia = true;
                }

                if (hideOnError)
                {
                    _progressDlg.HideOnError();
                }
                _importThreadCompleted.SetResult(ok);
            }
        }

        /// <summary>
        /// Event handler for progress dialog canceled.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private async void CancelImporting(object sender, EventArgs e)
        {
            // The provider is flagged, and the file and log are deleted once the worker has
            // stopped.
            _importProvider.IsCancelling = true;
            await _importThreadCompleted.Task;
            OnImportCancelled();
        }

        /// <summary>
        /// Determines if the progress dialog should be updated.
        /// </summary>
        /// <param name="forceUpdate">True to force the update.</param>
        /// <returns>True if dialog should be updated, otherwise False.</returns>
        private bool DoUpdateProgress(bool forceUpdate)
        {
            // Text updates are throttled: they pass when forced, on the first item, when the
            // divisor is zero, or when NumItems is an exact multiple of the divisor. With a
            // divisor of 70, items 1, 70, 140 and so on refresh the dialog.
            return _progressDlg is not null && _importProvider is not null && (forceUpdate || _importProvider.NumItems == 1 || _progressUpdateDivisor == 0 || (_importProvider.NumItems % _progressUpdateDivisor) == 0);
        }

        /// <summary>
        /// Sets a text item in the progress dialog.
        /// </summary>
        /// <param name="item">The item name.</param>
        /// <param name="text">The text to set.</param>
        /// <param name="forceUpdate">True to force the update.</param>
        private void SetText(string item, string text, bool forceUpdate)
        {
            if (DoUpdateProgress(forceUpdate))
            {
                _progressDlg.SetText(item, text);
            }
        }

        /// <summary>
        /// Sets a text item in the progress dialog.
        /// </summary>
        /// <param name="item">The item name.</param>
        /// <param name="text">The text to set.</param>
        private void SetText(string item, string text)
        {
            if (DoUpdateProgress(false))
            {
                _progressDlg.SetText(item, text);
            }
        }

        /// <summary>
        /// Sets a count item in the progress dialog.
        /// </summary>
        /// <param name="item">The item name.</param>
        /// <param name="count">The count to set.</param>
        private void SetText(string item, int count)
        {
            if (DoUpdateProgress(false))
            {
                _progressDlg.SetText(item, count.ToString());
            }
        }

        /// <summary>
        /// Sets a count item in the progress dialog.
        /// </summary>
        /// <param name="item">The item name.</param>
        /// <param name="count1">The first count to set.</param>
        /// <param name="count2">The second count to set.</param>
        private void SetText(string item, int count1, int count2)
        {
            if (DoUpdateProgress(false))
            {
                _progressDlg.SetText(item, count1.ToString() + "/" + count2.ToString());
            }
        }

        /// <summary>
        /// Sets the progress position in the progress dialog.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">Count arguments.</param>
        private void SetProgressPos(object sender, EventArgs<int> args)
        {
            if (_progressDlg is not null)
            {
                _progressDlg.StepTo(args.Data);
            }
        }

        /// <summary>
        /// Increments the progress step in the progress dialog.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void IncrementProgressDialog(object sender, EventArgs e)
        {
            if (_progressDlg is not null)
            {
                _progressDlg.PerformStep();

                // Each step polls the dialog for a cancel request and forwards it to the provider,
                // which is how a running import learns to stop.
                if (IsCancelling)
                {
                    _importProvider.IsCancelling = true;
                }
            }
        }

        /// <summary>
        /// Sets the progress bar range in the progress dialog.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">Progress range arguments.</param>
        private void SetProgressRange(object sender, EventArgs<int> args)
        {
            if (_progressDlg is not null)
            {
                _progressDlg.SetRange(0, args.Data);
                // The redraw divisor is one hundredth of the range, so text counters refresh about
                // once per percent; for a range of 7000 the divisor is 70, and any range below 100
                // gives 0, which DoUpdateProgress treats as "update every item".
                _progressUpdateDivisor = args.Data / 100;
            }
        }

        /// <summary>
        /// Sets the progress position in the progress dialog.
        /// </summary>
        /// <param name="val">The position to set.</param>
        private void ProgressSetStep(int val)
        {
            if (_progressDlg is not null)
            {
                _progressDlg.SetPosition(val);
            }
        }

        /// <summary>
        /// Increments the error count in the progress dialog.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">Count arguments.</param>
        private void IncErrors(object sender, EventArgs<int> args)
        {
            SetText("errs", args.Data);
        }
        /// <summary>
        /// Fires when FTM need to update the progress bar for misc records
        /// from the GEDCOM import process.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">Count arguments.</param>
        private void IncMisc(object sender, EventArgs<int> args)
        {
            SetText("misc", args.Data);
        }

        /// <summary>
        /// Fires when FTM need to update the progress bar for individuals
        /// from the GEDCOM import process.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">Count arguments.</param>
        private void IncInds(object sender, EventArgs<int> args)
        {
            SetText("inds", args.Data);
        }

        /// <summary>
        /// Fires when FTM need to update the progress bar for families
        /// from the GEDCOM import process.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">Count arguments.</param>
        private void IncFamilies(object sender, EventArgs<int> args)
        {
            SetText("fams", args.Data);
        }

        /// <summary>
        /// Fires when FTM need to update the progress bar for sources
        /// from the GEDCOM import process.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">Count arguments.</param>
        private void IncSources(object sender, EventArgs<int> args)
        {
            SetText("srcs", args.Data);
        }

        /// <summary>
        /// Fires when FTM need to update the progress bar for media objects
        /// from the GEDCOM import process.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">Count arguments.</param>
        private void IncMedia(object sender, EventArgs<int> args)
        {
            SetText("media", args.Data);
        }

        /// <summary>
        /// Fires when FTM need to update the progress bar for other records
        /// from the GEDCOM import process.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">Count arguments.</param>
        private void IncRepositories(object sender, EventArgs<int> args)
        {
            SetText("misc", args.Data);
        }
        /// <summary>
        /// Fires when FTM need to update the progress bar for other records
        /// from the GEDCOM import process.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">Count arguments.</param>
        private void IncNotes(object sender, EventArgs<int> args)
        {
            SetText("misc", args.Data);
        }
        /// <summary>
        /// Fires when FTM need to update the progress bar for other records
        /// from the GEDCOM import process.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">Count arguments.</param>
        private void IncSubmissions(object sender, EventArgs<int> args)
        {
            SetText("misc", args.Data);
        }

        /// <summary>
        /// Fires when FTM need to update the progress bar for other records
        /// from the GEDCOM import process.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">Count arguments.</param>
        private void IncSubmitters(object sender, EventArgs<int> args)
        {
            SetText("misc", args.Data);
        }

        /// <summary>
        /// Releases resources used by the dialog.
        /// </summary>
        ///<param name="disposing">true to release both managed and unmanaged resources; 
        /// false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components is not null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FSImportDialog));
            SuspendLayout();
            // 
            // FSImportDialog
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Name = "FSImportDialog";
            ShowIcon = false;
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ResumeLayout(false);
        }
        #endregion
    }
}
