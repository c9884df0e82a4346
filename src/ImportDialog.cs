using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.DB;
using FTM.Data.DF.Utils;
using FTM.Data.NextDB;
using FTM.Import;
using FTM.Import.Import;
using FTM.Shared;
using FTM.Shared.Controls;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.PlanModule
{	
	/// <summary>
	/// Interface to Import. Imports a file and creates a database out of it.
	/// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    public class ImportDialog : System.Windows.Forms.Form
    {
        private bool _isTransaction;
		private string _fileToImport = null;
		private string _dbFileToSave = null;
		ImportProvider _importProvider;
		private IFtmDatabaseNext _dbProvider;
		private IFtmFileDatabase _dbStorage;
		private bool _summaryShown;
		private bool _useMemoryDatabase = true;
		private Guid _projectId = Guid.Empty;

		/// <summary>
		/// The progress dialog shown while working.
		/// </summary>
		private FTM.Shared.Controls.ProgressDialog _progressDlg = null;
		internal Stopwatch _stopwatch ;

		/// <summary>
		/// Default constructor.
		/// </summary>
		private ImportDialog()
		{
		}

		/// <summary>
		/// Constructor. Inits it all. Starts the import and shows a progress dialog.
		/// </summary>
		/// <param name="fileToImport">The GEDCOM-file to import. Must be a valid GEDCOM-file.</param>
		/// <param name="ftmFile">The FTM-file to create. Must be a valid filename.</param>
		/// <param name="useMemoryDatabase">Flag to indicate whether or not to build the database in memory
		/// before saving it to file.</param>
		public ImportDialog(string fileToImport, string ftmFile, bool useMemoryDatabase)
		{
			InitializeComponent();
            BackColor = Settings.Default.ControlLightColor;
			_useMemoryDatabase = useMemoryDatabase;
			InitImport(fileToImport, ftmFile);
		}

		/// <summary>
		/// The database provider of the created database.
		/// </summary>
		public IFtmDatabaseNext DbProvider
		{
			get { return _dbProvider; }
		}

		/// <summary>
		/// The storage of the created database.
		/// </summary>
		public IFtmFileDatabase DbStorage
		{
			get { return _dbStorage; }
		}

		/// <summary>
		/// The name of the database file to create.
		/// </summary>
		public string FileName
		{
			get { return _dbFileToSave; }
		}

		/// <summary>
		/// Returns True if the operation was done successfully.
		/// </summary>
		public bool RunImport()
		{
			bool rslt = false;

			if ((_fileToImport != null) && (_fileToImport.Trim().Length > 0) &&
				(_dbFileToSave != null) && (_dbFileToSave.Trim().Length > 0))
			{
				try
				{
					if (DoImport())
					{
						rslt = true;
						ShowSummary(Parent);
					}

					// Clearing the filename makes a second RunImport call a no-op that returns
					// false, because the guard above then fails.
					_dbFileToSave = null;
				}
				finally
				{
                    // The provider is dropped even on success, so CloseLog after RunImport does
                    // nothing and ShowSummary cannot run again from here.
                    _importProvider = null;
					GC.Collect();
				}

				// On failure the progress dialog may still be open, for example when DoImport
				// threw, so it is closed here.
				if (rslt == false)
				{
					if (_progressDlg != null)
					{
						_progressDlg.Close();
					}
				}
			}

			return rslt;
		}

		/// <summary>
		/// Closes and deletes the log file - if it exists.
		/// </summary>
		public void CloseLog()
		{
			if (_importProvider != null)
				_importProvider.CloseLog();
		}

		/// <summary>
		/// Inits the import.
		/// </summary>
		/// <param name="fileToImport">The GEDCOM-file to import. Must be a valid GEDCOM-file.</param>
		/// <param name="ftmFile">The FTM-file to create. Must be a valid filename.</param>
		private bool InitImport(string fileToImport, string ftmFile)
		{
			_fileToImport = fileToImport;
            _dbFileToSave = ftmFile;
			var rslt = 0;
			var fi = new FileInfo(_fileToImport);
			// The match is case-insensitive through ToUpper. .FTM is refused with its own message,
			// and any other extension throws, so the constructor fails before any storage is
			// created.
			var upperext = fi.Extension.ToUpper();
			if (upperext == ".GED")
			{
				_importProvider = new GedcomImportProvider(_fileToImport);
			}
			else if (upperext == ".FTW" || upperext == ".FBK")
			{
				_importProvider = new FTWImportProvider(_fileToImport);
			}
			else if (upperext == ".FTV" || upperext == ".PAF" || upperext == ".PJC" ||
				upperext == ".TMG" || upperext == ".UFT" || upperext == ".UDS" ||
				upperext == ".LEG" || upperext == ".FDB")
			{
				_importProvider = new XMLImportProvider(_fileToImport);
			}
			else if (upperext == ".PM3")
			{
				_importProvider = new PersonModelImportProvider(fileToImport);
			}
			else if (upperext == ".FTM")
			{
				throw new ArgumentException(GlobalStrings.CannotOpenOldFtmFiles);
			}
			else
			{
				throw new ArgumentException(string.Format(GlobalStrings.FileExtensionNotSupportedForImportFormat, upperext));
			}

			_importProvider.DatabaseFilename = ftmFile;
			_importProvider.PreProcessingCompleted += importProvider_PreProcessingCompleted;
		    _importProvider.IncrementRecordsProcessed += IncrementProgressDialog;
			_importProvider.RecordsProcessed += SetProgressPos;
			_importProvider.RecordsToProcessUpdated += SetProgressRange;
			_importProvider.IncrementedErrors += IncErrors;
			_importProvider.IncrementedMedia += IncMedia;
			_importProvider.IncrementedFamilies += IncFamilies;
			_importProvider.IncrementedIndividuals += IncInds;
			_importProvider.IncrementedOther += IncMisc;
			_importProvider.IncrementedSources += IncSources;

			// rslt is never changed from 0, so storage is always created once the provider has
			// been set up.
			if (rslt == 0)
			{
				CreateDataStorage();
			}
			return true;
		}

	    /// <summary>
		/// Init a data storage object (database) to save to.
		/// </summary>
		private void CreateDataStorage()
		{
			_dbStorage = DbProviderFactory.Default.CreateStorageProvider(_dbFileToSave);
			// Storage is created as soon as the dialog is constructed. A dialog that is
			// constructed but never run leaves that storage behind.
			_dbStorage.Create(false, true, true, true, _useMemoryDatabase);
			_dbProvider = DbProviderFactory.Default.CreateDataProvider(_dbStorage, false);
		}

		void importProvider_PreProcessingCompleted(object sender, FTM.Shared.EventArgs<int> e)
		{
			if (_progressDlg != null)
			{
				// Once pre-processing ends, the marquee set in InitializeProgressDialog is swapped
				// for a cancellable block bar sized to the real record count in e.Data.
				_progressDlg.SetCancellable(true);
				_progressDlg.SetProgressBarStyle(ProgressBarStyle.Blocks);
                _progressDlg.SetText(null, ImportStrings.ImportPercentComplete);
                SetProgressRange(this, new FTM.Shared.EventArgs<int>(e.Data));
			}
		}


		/// <summary>
		/// Kicks of the real importing!
		/// </summary>
		/// <returns>True if it was successful.</returns>
		private bool DoImport()
		{
			var rslt = false;
			DataManager dataMgr = null;
			// A DataManager is created only for the two sync providers. For file imports the
			// provider gets a null IDataService.
			if (_importProvider is VeldaniaSyncImportProvider || _importProvider is VeldaniaSyncBulkImportProvider)
			{
				dataMgr = new DataManager(_dbProvider);
			}

            if (_importProvider.InitImport(ImportMode.FileImport, _dbProvider, (IDataService)dataMgr, true))
			{
				ImportPreviewInfo info = _importProvider.GetImportPreviewInfo();
				IDQTransaction ta = null;

				if (_isTransaction)
				{
					// Do this in a single transaction. for VeldaniaSync merge.
					ta = _dbProvider.BeginTransaction(true);
				}
				try
				{
					if (info != null)
					{
						InitializeProgressDialog(info);
						_progressDlg.StartUpdateTextTimer();
						{
                            rslt = (_progressDlg.ShowDialog(Parent) == DialogResult.OK);
                        }
						_progressDlg.StopUpdateTextTimer();
					}
					else
					{
						throw new Exception("Incorrect import provider.");
					}
					// Reached only after the dialog has returned. The commit follows the outcome
					// of ShowDialog, and a thrown exception skips the commit, so disposing the
					// transaction then ends it uncommitted.
					if (ta != null)
					{
						ta.Commit();
					}
				}
				finally
				{
					if (ta != null)
					{
						ta.Dispose();
						ta = null;
					}
				}
			}

			// A failed import without a CriticalError raises nothing here. A cancel is cleaned up
			// by CancelImporting instead.
			if (rslt)
				OnImportCompleted();
			else if (_importProvider.CriticalError != null)
				OnImportFailed(_importProvider.CriticalError);

			return rslt;
		}
		/// <summary>
		/// Raises the ImportCompleted event.
		/// </summary>
		private void OnImportCompleted()
		{
		    ImportCompleted?.Invoke(this, EventArgs.Empty);
		}
		private void OnImportFailed(string msg)
		{
			if (_importProvider != null)
				_importProvider.Cleanup(false);
			DeleteDbFile();
		    ImportFailed?.Invoke(this, new FTM.Shared.EventArgs<string>(msg));
		}
		private void OnImportCancelled()
		{
			if (_importProvider != null)
				_importProvider.Cleanup(false);
			DeleteDbFile();
			ImportCancelled?.Invoke(this, null);
		}

        private void DeleteDbFile()
        {
			// Each step is wrapped so that a failure on the log does not stop the storage from
			// being deleted. Errors are swallowed because this runs during failure and cancel
			// cleanup.
			try
			{

                // Close and delete the log file
                _importProvider.FlushLog();
                _importProvider.CloseLog();
                File.Delete(_importProvider.LogFilename);
			}
            catch (Exception)
			{ }
			try
			{
				// Delete the storage file
                var mediaPath = Path.GetDirectoryName(_dbFileToSave) + "\\" +
                                Path.GetFileNameWithoutExtension(_dbFileToSave) + " Media";
				if (Directory.Exists(mediaPath))
					Directory.Delete(mediaPath, true );

				_dbStorage.Delete();
			}
			catch (Exception)
			{ }
        }

        private void ShowSummary(IWin32Window parentWindow)
        {
            // This guard keeps the summary, and the log lines written with it, from appearing
            // twice.
            if (_summaryShown)
                return;

            var summary = _importProvider.GetImportSummaryInfo();
            if (summary != null)
            {
                _summaryShown = true;
                using (var dlg = new FTM.UI.PlanModule.ImportSummary())
                {
                    dlg.StartPosition = FormStartPosition.CenterParent;
                    var rate = summary.ImportTime;
                    var timespan = summary.Timespan;

                    // Time from an outside stopwatch is added to both the displayed timespan and
                    // the rate figure. The rate part is converted from ticks to seconds.
                    if (_stopwatch?.ElapsedTicks > 0)
                    {
                        timespan += _stopwatch.Elapsed;
                        rate += (double)_stopwatch.ElapsedTicks / Stopwatch.Frequency;
                    }

                    var logfileName = summary.LogFilename;
                    var importedFilename = summary.ImportFileName;
                    // Collection downloads hide the log link and show only the bare file name.
                    if (_importProvider.ImportSource == ImportSource.CollectionDownload)
                    {
                        logfileName = null;
                        importedFilename = Path.GetFileNameWithoutExtension(importedFilename);
                    }

                    dlg.SetData(importedFilename,
                                summary.DatabaseFilename,
                                logfileName,
                                summary.NumIndividuals,
                                summary.NumFamilies,
                                summary.NumMedia,
                                summary.NumSources,
                                summary.NumRecords,
                                summary.NumErrors,
                                rate,
                                timespan);

                    // The summary goes into the log before CloseLog. Writing after this point
                    // would fail because the log is already closed.
                    if (_importProvider.IsLogOpen)
                    {
                        _importProvider.WriteLog();
                        _importProvider.WriteLog(ImportStrings.ImportSummaryTitle);
                        _importProvider.WriteLog();
                        _importProvider.WriteLog(string.Format(ImportStrings.ImportSummaryIndividuals, summary.NumIndividuals));
                        _importProvider.WriteLog(string.Format(ImportStrings.ImportSummaryFamilies, summary.NumFamilies));
                        _importProvider.WriteLog(string.Format(ImportStrings.ImportSummarySources, summary.NumSources));
                        _importProvider.WriteLog(string.Format(ImportStrings.ImportSummaryMedia, summary.NumMedia));
                        _importProvider.WriteLog(string.Format(ImportStrings.ImportSummaryRecords, summary.NumRecords));
                        _importProvider.WriteLog(string.Format(ImportStrings.ImportSummaryErrors, summary.NumErrors));
                        // The time and rate lines reuse the dialog's formatted labels, so SetData
                        // must run before these writes.
                        _importProvider.WriteLog(string.Format(ImportStrings.ImportSummaryTime, dlg.TimeLabel));
                        _importProvider.WriteLog(string.Format(ImportStrings.ImportSummaryRate, dlg.RateLabel));
                        _importProvider.CloseLog();
                    }
                    dlg.ShowDialog(parentWindow);
                }
            }
        }

        private void SaveHomePersonSetting(IFtmDatabaseNext db)
        {
            // Ids of zero or less mean there is no home person, and nothing is written. Any
            // exception while writing is swallowed, so a bad id never fails an import that has
            // already been saved.
            if (_importProvider.HomePersonId > 0)
            {
                try
                {
                    db.DbSettingsManager.HomePerson = _importProvider.HomePersonId;
                    IDbPerson person = db.DbPersonManager.Get(_importProvider.HomePersonId);
                    // The person may be missing. The sex, name and picture then fall back to the
                    // translation of null, an empty string and null.
                    db.DbSettingsManager.HomePersonSex = FTM.Shared.Utils.TranslateSex(person?.Sex);
                    db.DbSettingsManager.HomePersonName = person == null
                        ? string.Empty
                        : db.DbFactManager.Get(person.NameFactId)?.Text ?? string.Empty;
                    db.DbSettingsManager.HomePersonPicture = person == null
                        ? null
                        : db.DbMediaFileManager.Get(person.PreferredMediaFileId)?.Thumbnail;
                }
                catch
                {
                }
            }
        }

        private void SaveCurrentPersonSetting(IFtmDatabaseNext db)
        {
            // Same rule as the home person: only positive ids are stored, and any failure is
            // ignored.
            if (_importProvider.CurrentPersonId > 0)
            {
                try
                {
                    db.DbSettingsManager.CurrentPerson = _importProvider.CurrentPersonId;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Saves the imported / converted data to file and closes the storage.
        /// </summary>
        private bool SaveToFile()
        {
            _progressDlg.SetText(null, ImportStrings.SavePercentComplete);
            _progressDlg.SetRange(0, 100);
            _progressDlg.StepTo(0);

            // write the in-memory database to disk. This blocks, no point in using async here
            _dbStorage.ForceSaveFromMemory2File(progress =>
            {
                // update progress dialog
                _progressDlg.StepTo(progress);
                // Abort saving if cancel was clicked.
                return !IsCancelling;
            });

            // 99 rather than 100. The settings writes and the close below still follow, so the bar
            // does not show done before they finish.
            _progressDlg.StepTo(99);

	        // After a cancel the storage is about to be deleted by OnImportCancelled, so the home
	        // and current person settings are skipped.
	        if(!IsCancelling)
	        {
                SaveHomePersonSetting(_dbProvider);
                SaveCurrentPersonSetting(_dbProvider);
            }

            // The storage is closed and released here, on the import thread, so DbStorage is null
            // after a successful save.
            _dbStorage.Close();
            if (IsCancelling)
                return false;
            _dbStorage = null;

            return true;
        }

		/// <summary>
		/// Returns True if the operation is to be Cancelled.
		/// </summary>
		protected bool IsCancelling
		{
			get
			{
			    return _progressDlg != null && _progressDlg.IsCancelling;
			}
		}


		/// <summary>
		/// Inits the ProgressDialog.
		/// </summary>
		protected void InitializeProgressDialog(ImportPreviewInfo info)
		{
			string[] labels;
            if (info.Labels != null && info.Labels.Length > 0)
			{
				// Three extra slots: index 0 holds the file line, and the last two hold the error
				// count and percent-complete. The provider labels are copied into 1..n. For
				// example, 4 provider labels give an array of 7, with the labels at 1..4.
				labels = new string[info.Labels.Length + 3];
                Array.Copy(info.Labels, 0, labels, 1, info.Labels.Length);
			}
			else
			{
				labels = new string[3];
			}
            // args, don't support double ?/%, 
			// v|p|(Views: )|Pedigree
			// n||(Names Found: )|1,577
			labels[0] = "file|p|" + ImportStrings.LabelFile + "|" + _dbFileToSave;
			labels[labels.Length - 2] = "errs||" + ImportStrings.LabelErrors + "|0";
			labels[labels.Length - 1] = "comp|%c+||" + ImportStrings.ImportPercentComplete;
			var backgroundThread = new Thread(ImportThread)
			{
			    Name = "Import Dialog",
			    CurrentUICulture = Thread.CurrentThread.CurrentUICulture,
			    IsBackground = true,
			    Priority = ThreadPriority.Lowest
			};
			// This is important since a few modal dialogs are created in the import thread.
			backgroundThread.SetApartmentState(ApartmentState.STA);

			// Created before the progress dialog exists, so CancelImporting can await it.
			// ImportThread completes it in its finally block, so the cancel cleanup waits until
			// the worker has stopped whatever the outcome.
			_importThreadCompleted = new TaskCompletionSource<bool>();

			// The progress dialog owns the import thread. DoImport shows it modally, and the
			// DialogResult set in ImportThread's finally block is what ends ShowDialog and decides
			// success.
			_progressDlg = new ProgressDialog(info.Title, false, info.Maximum, backgroundThread , labels)
			{
			    Owner = this,
			    StartPosition = FormStartPosition.CenterParent
			};
		    _progressDlg.Canceled += CancelImporting;

			// Cancelling is disabled during pre-processing. It is turned back on only in
			// importProvider_PreProcessingCompleted.
			if (_importProvider.PerformsPreProcessing)
			{
				// Don't allow cancel until the 'real' import item count begins.
				_progressDlg.SetCancellable(false);
                _progressDlg.SetProgressBarStyle(ProgressBarStyle.Marquee);
                _progressDlg.SetText(null, ImportStrings.AnalyzingFileProgress);
            }
		}

		private void ImportThread()
		{
			var rslt = false;
            var fileOpenFailed = true;

			try
			{
				// Add a handler for populating the index
				_importProvider.ImportHasBeenCompleted += completeFlag =>
				{
					if (completeFlag)
					    _dbStorage.IndexTables();
				};

				// Do the work.
				var useDefault = new CancellationToken();
				rslt = _importProvider.DoImport(useDefault);

				if (rslt)
				{
					// Save the db to file if something has been imported.
                    rslt = SaveToFile();
				}
                // A critical error reported by the provider still counts as a failed open, even
                // when DoImport and SaveToFile returned true.
                if (rslt && string.IsNullOrEmpty(_importProvider.CriticalError))
                    fileOpenFailed = false; // file opened correctly; don't show progressdialog if some error occured
            } 
			catch (OutOfMemoryException)
			{
				rslt = false;
				// Eat this exception if the user clicked cancel.
				if (!IsCancelling)
                    MessageBox.Show(ImportStrings.OutOfMemoryMessage, ImportStrings.ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (UnauthorizedAccessException)
			{
				rslt = false;
				// Eat this exception if the user clicked cancel.
				if (!IsCancelling)
                    MessageBox.Show(string.Format(GlobalStrings.CannotCreateAFileInBecauseYouDoNotHaveRightsInThatDirectory, Path.GetDirectoryName(_dbFileToSave)),
                            ImportStrings.ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (FtmDbException)
			{
				rslt = false;
				// Eat this exception if the user clicked cancel.
				if (!IsCancelling)
                    MessageBox.Show(ImportStrings.ImportFailedUnknownErrorWarning, ImportStrings.ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (ImportException e)
			{
				rslt = false;
				// A refused format (UnsupportedVersion) has its CriticalError, which DoImport tells through ImportFailed.
				if (e.Type != ImportExceptionType.UnsupportedVersion)
				{
					// FTW imports always show their failure message, even after a cancel, unlike
					// the other providers.
					if (_importProvider is FTWImportProvider)
                        MessageBox.Show(ImportStrings.ImportFTWFailedUnknownErrorWarning, ImportStrings.ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // ignore save error if user clicked cancel
					else if (!IsCancelling)
                        MessageBox.Show(ImportStrings.ImportFailedUnknownErrorWarning, ImportStrings.ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			catch (Exception)
			{
				rslt = false;
				// Eat this exception if the user clicked cancel.
				if (!IsCancelling)
				{
					if (_importProvider is FTWImportProvider)
                        MessageBox.Show(ImportStrings.ImportFTWFailedUnknownErrorWarning, ImportStrings.ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
					else
                        MessageBox.Show(ImportStrings.ImportFailedUnknownErrorWarning, ImportStrings.ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			finally
			{
				// Let the watcher know we're done. 
                _progressDlg.DialogResult = (rslt ? DialogResult.OK : DialogResult.Cancel);

				// DisplayFactMedia is switched on only after a successful import that contained
				// fact media; it is never switched off here.
				if (rslt && _importProvider.HasFactMedia)
				{
                    Settings.Default.DisplayFactMedia = true;
				}
                // This stays true unless the import and save succeeded with no CriticalError, so
                // any failure or cancel hides the progress dialog.
                if (fileOpenFailed)
                    _progressDlg.HideOnError();

                // This must stay last in the finally block. CancelImporting resumes once it is set
                // and deletes the log, media folder and storage, so anything after it could touch
                // files that are being deleted.
                _importThreadCompleted.SetResult(rslt);
            }
		}


        /// <summary>
        /// This function executes on the main thread due to how the progress dialog is constructed.
        /// </summary>
        private async void CancelImporting(object sender, EventArgs e)
		{
			// The flag only asks the provider to stop. The worker thread notices it at its next
			// check, and until then the database and log stay in use.
			_importProvider.IsCancelling = true;
            // Cleanup has to wait for the import thread to finish. Deleting the storage while the
            // worker is still writing or saving to it would race with that thread.
            await _importThreadCompleted.Task;
            OnImportCancelled();
        }

		/// <summary>
		/// A divisor for throttling the counter labels. It is reset to range/100 whenever the range
		/// is set, so a range of 1577 gives 15, meaning an update about every 15 items.
		/// </summary>
		private int _progressUpdateDivisor = 7;

		bool DoUpdateProgress(bool forceUpdate)
		{
			// The text updates when forced, on the first item, when the divisor is 0, or when
			// NumItems is a multiple of the divisor. A divisor of 0 happens for ranges under 100
			// and means every item updates; it is tested before the modulo, which avoids dividing
			// by zero.
			return (_progressDlg != null) && (_importProvider != null) &&
				(forceUpdate || (_importProvider.NumItems == 1) || (_progressUpdateDivisor == 0) || ((_importProvider.NumItems % _progressUpdateDivisor) == 0));
		}

		private void SetText(string item, string text, bool forceUpdate)
		{
            if (DoUpdateProgress(forceUpdate))
            {
                _progressDlg.SetText(item, text);
            }
		}

		private void SetText(string item, string text)
		{
            if (DoUpdateProgress(false))
            {
                _progressDlg.SetText(item, text);
            }
		}

		private void SetText(string item, int count)
		{
            if (DoUpdateProgress(false))
            {
                _progressDlg.SetText(item, count.ToString());
            }
		}

		private void SetText(string item, int count1, int count2)
		{
            if (DoUpdateProgress(false))
            {
                _progressDlg.SetText(item, count1.ToString() + "/" + count2.ToString());
            }
		}

		/// <summary>
		/// Sets the progress bar pos.
		/// </summary>

		private void SetProgressPos(object sender, FTM.Shared.EventArgs<int> args)
		{
            if (_progressDlg != null)
            {
                _progressDlg.StepTo(args.Data);
            }
		}

		/// <summary>
		/// Responds to an import provider event.  
		/// In this implementation, it updates a progress dialog by one step.
		/// </summary>
		private void IncrementProgressDialog(object sender, EventArgs e)
		{
			if (_progressDlg != null)
			{
                // Step the progress; in case of a cancel we want processing to stop
                _progressDlg.PerformStep();
                // The dialog's cancel state is copied into the provider on every step, so the
                // import loop sees the cancel even if the Canceled handler has not run yet.
                if (IsCancelling)
					_importProvider.IsCancelling = true;
			}
		}

		private void SetProgressRange(object sender, FTM.Shared.EventArgs<int> args)
		{
			if (_progressDlg != null)
			{
                _progressDlg.SetRange(0, args.Data);
				// Integer division. A range of 250 gives 2, and any range under 100 gives 0, which
				// DoUpdateProgress treats as update every time.
				_progressUpdateDivisor = args.Data / 100;
            }
		}

		private void ProgressSetStep(int val)
		{
			if (_progressDlg != null)
			{
                _progressDlg.SetPosition(val);
            }
		}
		private void IncErrors(object sender, FTM.Shared.EventArgs<int> args)
		{
            SetText("errs", args.Data);
		}

		private void IncMisc(object sender, FTM.Shared.EventArgs<int> args)
		{
            SetText("misc", args.Data);
		}

		private void IncInds(object sender, FTM.Shared.EventArgs<int> args)
		{
            SetText("inds", args.Data);
		}
		private void IncFamilies(object sender, FTM.Shared.EventArgs<int> args)
		{
            SetText("fams", args.Data);
		}

		private void IncSources(object sender, FTM.Shared.EventArgs<int> args)
		{
            SetText("srcs", args.Data);
		}

		private void IncMedia(object sender, FTM.Shared.EventArgs<int> args)
		{
            SetText("media", args.Data);
		}
		private void IncRepositories(object sender, FTM.Shared.EventArgs<int> args)
		{
            SetText("misc", args.Data);
		}
		private void IncNotes(object sender, FTM.Shared.EventArgs<int> args)
		{
            SetText("misc", args.Data);
		}
		private void IncSubmissions(object sender, FTM.Shared.EventArgs<int> args)
		{
            SetText("misc", args.Data);
		}
		private void IncSubmitters(object sender, FTM.Shared.EventArgs<int> args)
		{
            SetText("misc", args.Data);
		}


        /// <summary>
        /// Event that notifies clients that an import file has completed the import process.
        /// </summary>
        public event EventHandler<EventArgs> ImportCompleted;

	    /// <summary>
        /// Event that notifies clients that an import was aborted in the middle of the process.
        /// </summary>
        public event EventHandler<EventArgs> ImportCancelled;

	    /// <summary>
        /// Raised when the importer fails on major problem - for example invalid font in file
        /// </summary>
        public event EventHandler<FTM.Shared.EventArgs<string>> ImportFailed;

		#region IDisposable Members

		/// <summary>
		/// Clean any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private TaskCompletionSource<bool> _importThreadCompleted;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportDialog));
            this.SuspendLayout();

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ImportDialog";

            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;

            this.ResumeLayout(false);
        }

		#endregion
	}
}
