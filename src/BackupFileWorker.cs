/*
 * Creates a zip backup of a family tree database, optionally with its media folder, a backup.ini
 * describing the contents, a copy of the historical facts file and web favourites, and can burn
 * the result to CD. The main Run does its preparation on the calling thread. It saves and copies
 * an open database to a temp file, prepares media, picks a free destination name, estimates the
 * size, checks disk space and writes backup.ini through CreatePropertiesFile. DoBackup then gives
 * ZipFiles to a progress dialog on a background thread. The two threads share fields: paths and
 * options from Run, the cancel flag from the dialog, and the success and zipping flags from
 * ZipFiles. The second Run opens a tree file from disk and delegates to the first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.DB;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.Services;
using ICSharpCode.SharpZipLib.Zip;
using InLib;
using MyFamily.Shared;
using FTM.Sync.Composite;
using FTM.Sync.Manager;
using FTM.Data.NextDB;
using FTM.UI.Common;
using FTM.UI.PlanModule.Views;
using Sync.SMK;
using FTM.Data.DB.SQLite;
using System.Linq;

namespace FTM.UI.PlanModule
{
    public class BackupFileWorker
    {
        /// <summary>
        /// Final archive path, chosen by Run after resolving name clashes. ZipFiles creates it and
        /// deletes it again on cancel.
        /// </summary>
        private string _destFileName;
        /// <summary>
        /// Database file that gets zipped: the temp copy when the tree was open, otherwise the tree
        /// file itself.
        /// </summary>
        private string _fileName;
        /// <summary>
        /// Set only when a temp copy is zipped. It then serves as the base folder from which entry
        /// names of backup.ini, historical facts and media are cut.
        /// </summary>
        private string _fileNameOriginalFolder;
        private string _mediaDirectory;
        private bool _includeMedia;
        private bool _includeSync;
        private bool _includeHistoricalFacts;
        private bool _includeStickyNotes;
        private ProgressDialog _progressDlg;
        /// <summary>
        /// Set by the progress dialog's Canceled event and read by the zip thread between writes
        /// and between groups of entries.
        /// </summary>
        private bool _cancelBackup;
        /// <summary>
        /// True while ZipFiles holds the archive open. Run polls it after the dialog closes.
        /// </summary>
        private bool _zippingFiles;
        private bool _backupSucceeded;
        /// <summary>
        /// Media bytes plus database bytes before compression. It is the denominator for the zip
        /// progress percentage.
        /// </summary>
        private ulong _estimatedSize;
        private bool _isVista; // determines if this computer is running vista
        /// <summary>
        /// A value of -1 means nothing has been sent yet, so the first CD callback always pushes
        /// range and position.
        /// </summary>
        private int _progressRangeMax = -1, _progressPosition = -1; // copies to prevent excessive value set
        private string _labelText = "";        // copy to prevent excessive text set
        bool _dbWasOpened;
        private string _backupIniPath, _historicalFactsPath, _syncDatabasePath;
        /// <summary>
        /// Uncompressed bytes written across all entries. It is never reset, so each backup needs a
        /// fresh worker, which the presenter creates.
        /// </summary>
        private ulong _zipFilePosition;
        /// <summary>
        /// Highest percentage already sent to the dialog, which keeps progress moving only forward.
        /// </summary>
        private int _progressLastPercent;
        /// <summary>
        /// Zero-filled padding written in chunks of up to 1000 bytes when a file is cancelled part
        /// way.
        /// </summary>
        private byte[] bogusData = new byte[1000];

        /// <summary>
        /// The result reflects only the zip step. A failed CD burn shows a message but does not
        /// change the returned value.
        /// </summary>
        public bool Run(FTM.Data.DataManager dataManagerFull, ISyncService syncService, string backupDirectory,
            string backupFileName, bool includeMedia, bool includeSync, bool includeHistoricalFacts, bool includeWebFavorites, bool includeStickyNotes)
        {
            // Without a NextDB there is nothing to back up, so it returns false before touching
            // any file.
            var nextDb = dataManagerFull.NextDB;
            if (nextDb == null)
                return false;

            FTM.Shared.Utils.InstrumentationTracer.TraceEvent(System.Diagnostics.TraceEventType.Information,
                    0, "App.Backup", null);

            FtmSyncState syncState = null;
            // Sync state is read only when requested. CreatePropertiesFile records it only if it
            // has a nonempty FtmId and a positive TreeId.
            if (includeSync)
                syncState = syncService?.GetCurrentState(false);

            var m = dataManagerFull.People;

            // Decides later whether pending changes are saved and the live database is copied to a
            // temp file instead of being zipped in place.
            _dbWasOpened = nextDb.IsOpen;

            _includeMedia = includeMedia;
            _includeStickyNotes = includeStickyNotes;

            var fileBeforeBackup = nextDb.FileName;
            // A read-only tree file throws instead of returning false, so the caller's exception
            // handling reports it.
            if ((File.GetAttributes(fileBeforeBackup) & FileAttributes.ReadOnly) != 0)
                throw new InvalidOperationException("DB file is read only");

            var oldMediaDirectory = nextDb.MediaDirectory;
            // Appends a separator when missing, e.g. C:\Media becomes C:\Media\. An empty
            // MediaDirectory would make Substring throw.
            var oldMediaDirectoryEnding = oldMediaDirectory.Substring(oldMediaDirectory.Length - 1);
            if (!oldMediaDirectoryEnding.Equals(Path.DirectorySeparatorChar.ToString()))
                oldMediaDirectory += Path.DirectorySeparatorChar;

            bool isFloppy = false;
            // A path starting with a backslash, such as a UNC share, counts as network and skips
            // the free-space check. An empty directory string makes Substring throw here.
            bool isNetwork = (backupDirectory.Substring(0, 1) == @"\");
            var tempPath = backupDirectory;
            // Only paths under four characters, such as "E:" or "E:\", are probed as drives.
            if (backupDirectory.Length < 4)
            {
                DriveInfo d = new DriveInfo(backupDirectory);
                // A CD drive is first treated as a burn target. If a test file can be created and
                // deleted, it is writable and handled like any other directory.
                isFloppy = d.DriveType.Equals(DriveType.CDRom);
                if (isFloppy)
                {
                    // windows opens A: as CDRom
                    try
                    {
                        // try to create a file, thus speeding source targeting
                        File.CreateText(backupDirectory + @"\temp.txt").Close();
                        File.Delete(backupDirectory + @"\temp.txt");
                        isFloppy = false;
                    }
                    catch
                    {
                        // For an unwritable CD drive the zip is built in the system temp folder
                        // and burned from there. tempPath keeps the drive path for messages.
                        backupDirectory = Path.GetTempPath();
                    }
                }
            }

            #region Backup Open Database first
            if (_dbWasOpened)
            {
                // Pending changes are written before FullBackupTo copies the database further
                // down.
                nextDb.SaveAllChanges();

                var taskModel = new TaskProgressViewModel();

                var cts = new CancellationTokenSource();

                // The task does nothing beyond a cancellation check, so the dialog only runs a
                // short background step. Cancelling the dialog ends the whole backup.
                taskModel.Task = new Task(() =>
                {
                    cts.Token.ThrowIfCancellationRequested();
                }, cts.Token);
                using (var progressDlg = new TaskProgressDialog(taskModel))
                {
                    //showing dialog is blocking until the background operation completes
                    try
                    {
                        if (DialogResult.Cancel == progressDlg.ShowDialog())
                        {   //cancel on dialog close
                            cts.Cancel();
                            return false;
                        }
                        // Wait rethrows any task failure or cancellation as AggregateException,
                        // which ends the backup with false.
                        taskModel.Task.Wait();//just for exceptions
                    }
                    catch (AggregateException)
                    {
                        return false;
                    }
                }
            }
            #endregion

            Views.BackupFileView.MediaBackupHelper mediaHelper = null;
            if (_includeMedia)
            {
                // If PrepareMedia returns false, the backup stops without a restore. If it throws,
                // the failure message is shown and media is restored.
                mediaHelper = new Views.BackupFileView.MediaBackupHelper(fileBeforeBackup);

                try
                {
                    if (!mediaHelper.PrepareMedia(nextDb.CreateMediaConsolidator()))
                        return false;
                }
                catch (Exception)
                {
                    MessageBox.Show(GlobalStrings.FailedToBackup + tempPath + backupFileName, GlobalStrings.Backup, 
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    mediaHelper.RestoreMedia();
                    return false;
                }
            }

            var dirEnding = backupDirectory.Substring(backupDirectory.Length - 1);
            if (!dirEnding.Equals(Path.DirectorySeparatorChar.ToString()))
                backupDirectory += Path.DirectorySeparatorChar;
            // Same separator normalisation as for the media directory, so dest is directory plus
            // file name.
            var dest = backupDirectory + backupFileName;

            int cnt = 0;
            // An existing file is deleted. If that fails, a counter prefix is tried, e.g.
            // Tree.ftmb, then 1-Tree.ftmb, then 2-Tree.ftmb, until a name is free or deletable.
            while (File.Exists(dest))
            {
                try
                {
                    File.Delete(dest);
                }
                catch (Exception)
                {
                    dest = backupDirectory + ++cnt + "-" + backupFileName;
                }
            }

            _destFileName = dest;
            _fileNameOriginalFolder = null;

            if (_dbWasOpened)
            {
                try
                {
                    // The live database is copied with FullBackupTo into the app temp directory
                    // under its own file name, replacing any leftover copy. The copy is closed so
                    // the zip step can open and strip it.
                    string tempDbName = Path.Combine(FileUtils.TempDirectory, Path.GetFileName(fileBeforeBackup));
                    if (File.Exists(tempDbName))
                        File.Delete(tempDbName);

                    var copiedFtm = nextDb.FullBackupTo(tempDbName, null);
                    copiedFtm?.Close();

                    _fileName = tempDbName;
                    // Entry names for the other files stay relative to the tree's own folder
                    // rather than the temp folder.
                    _fileNameOriginalFolder = Path.GetDirectoryName(fileBeforeBackup);
                }
                catch
                {
                    // A copy failure restores media and returns false without a message.
                    mediaHelper?.RestoreMedia();
                    return false;
                }
            }
            else
            {
                _fileName = fileBeforeBackup;
            }

            _mediaDirectory = oldMediaDirectory;

            // Counts media bytes only when media is included, plus the database file. Example: 40
            // MB of media and a 10 MB database give a 50 MB estimate, and 25 MB written later
            // shows 50%.
            _estimatedSize = _includeMedia ? CountFileBytesRecursively(_mediaDirectory) : 0;
            _estimatedSize += (ulong)(new FileInfo(_fileName)).Length;

            bool allOK = true;
            // Free space is checked only for local targets. The estimate uses uncompressed sizes
            // and fails when equal to the free space. An error reading free space fails the backup
            // without a message.
            if (!isFloppy && !isNetwork)
            {
                try
                {
                    ulong space = Utils.AvailableDiskSpace(_destFileName);
                    if (_estimatedSize >= space)
                    {
                        allOK = false;
                        MessageBox.Show(GlobalStrings.NotEnoughSpace, GlobalStrings.ProductName,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                catch (Exception)
                {
                    allOK = false;
                }
            }

            if (allOK)
            {
                allOK = CreatePropertiesFile(syncState, includeHistoricalFacts, includeWebFavorites);
            }

            // DoBackup blocks on the zip progress dialog. It is skipped when any earlier check
            // failed.
            bool backedUp = allOK && DoBackup();

            // Waits up to 70 × 100 ms for the zip thread to clear _zippingFiles before temp files
            // are deleted. A zip exception never clears it, so the full 7 seconds pass.
            for (var i = 70; _zippingFiles && i > 0; i--)
            {
                Thread.Sleep(100);
            }

            // Removes the backup.ini and historical facts copies from the media directory. The
            // directory itself stays.
            DeleteTemporaryFiles();

            if (backedUp)
            {
                bool success = true;
                // Burning happens only for a CD drive whose write test failed; the zip itself sits
                // in the temp folder.
                if (isFloppy)
                {
                    bool burnFailed;
                    try
                    {
                        // On Vista or newer the dialog uses three fixed steps: adding, burning,
                        // done. Otherwise the callbacks pass the burner's own step counts.
                        _isVista = Utils.IsOSVistaOrNewer();

                        XPBurn.XPBurnCD theCD = new XPBurn.XPBurnCD();
                        // dest is the full temp path, and backupFileName is the name the file gets
                        // on the disc.
                        theCD.AddFile(dest, backupFileName);

                        theCD.AddProgress += NotifyCDAddFiles;
                        theCD.BlockProgress += NotifyCDBurnProgress;
                        theCD.BurnComplete += BurnComplete;

                        // Reset so the first add or burn callback always pushes range and
                        // position.
                        _progressRangeMax = _progressPosition = -1;

                        Thread t3 = theCD.RecordDisc(false, false);

                        _progressDlg =
                            new ProgressDialog(
                                GlobalStrings.WritingToCd, false, _isVista ? 3 : 1, t3, new[] { "lblStatus|||" });
                        _progressDlg.SetText(0, GlobalStrings.PreparingCd);
                        Application.DoEvents();
                        if (_progressDlg.Enabled)
                        {
                            _progressDlg.ShowDialog();
                        }

                        // The burner's error flag decides failure, and any exception counts as
                        // failure too.
                        burnFailed = theCD.IsError;
                    }
                    catch (Exception)
                    {
                        burnFailed = true;
                    }

                    if (burnFailed)
                    {
                        // Normalises the separator for the message, which names the CD drive
                        // rather than the temp folder.
                        var tmpDir = tempPath.Substring(tempPath.Length - 1);
                        if (!tmpDir.Equals(Path.DirectorySeparatorChar.ToString()))
                            tempPath += Path.DirectorySeparatorChar;
                        MessageBox.Show(GlobalStrings.FailedToBackup + tempPath + backupFileName + "\n" + GlobalStrings.CheckCdRom, 
                                GlobalStrings.Backup, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        success = false;
                    }
                }
                // Media is restored after a successful zip whether or not a burn worked.
                mediaHelper?.RestoreMedia();

                // Normalising again is harmless after a failed burn, since the separator is then
                // already present.
                var endDir = tempPath.Substring(tempPath.Length - 1);
                if (!endDir.Equals(Path.DirectorySeparatorChar.ToString()))
                    tempPath += Path.DirectorySeparatorChar;

                if (success)
                    MessageBox.Show(GlobalStrings.FileBackedUpTo + tempPath + backupFileName, GlobalStrings.Backup);
            }
            else
            {
                // On failure, media is restored and the partial archive removed, with errors
                // ignored. A throwing RestoreMedia skips the delete.
                try
                {
                    mediaHelper?.RestoreMedia();
                    File.Delete(_destFileName);
                }
                catch (Exception)
                {
                    // oh well, try anyway
                }
            }
            return backedUp;
        }

        /// <summary>
        /// Opens an .ftm file manually right from the disk and skipping the opening procedures complications.
        /// </summary>
        public bool Run(string treeFilePath, string backupDirectory, string backupFileName, bool includeMedia, bool includeSync,
            bool includeHistoricalFacts, bool includeWebFavorites, bool includeStickyNotes)
        {
            // Opens the tree directly through the default provider factory and wraps it in a
            // DataManager. That manager's factory opens a read-only fast provider on the same
            // path. The method then delegates to the main overload, and any exception also yields
            // false.
            var nextDbFactory = DbProviderFactory.Default;

            IFtmFileDatabase dbCore = null;
            DataManager dm = null;
            IFtmDatabaseNext nextDb = null;
            FTM.Sync.Composite.SyncManager syncManager = null;

            try
            {
                dbCore = nextDbFactory.CreateStorageProvider(treeFilePath);
                if (!dbCore.Open(false))
                    return false;

                nextDb = nextDbFactory.CreateDataProvider(dbCore, true);
                dm = new DataManager(nextDb, () =>
                {
                    var factory = DbProviderFactory.Default;
                    var core = factory.CreateReadonlyFastStorageProvider(treeFilePath, true);
                    var next = factory.CreateDataProvider(core, true);
                    return next;
                });

                try
                {
                    // Creates the media folder only when the tree reports media and the folder is
                    // missing. Failures are ignored.
                    if (dm.NextDB.DbMediaFileManager.MediaCount > 0 && !Directory.Exists(dm.MediaDirectory))
                        Directory.CreateDirectory(dm.MediaDirectory);
                }
                catch { /*Sorry for this yet, but this is WRONG medaDirectory when loaded manually.*/ }


                Guid projId;
                // A project id that isn't a valid GUID ends the backup, because the sync manager
                // is opened with it.
                if (!Guid.TryParse(nextDb.DbSettingsManager.ProjectId, out projId))
                    return false;
                
                syncManager = new FTM.Sync.Composite.SyncManager();
                // The sync manager opened on the same storage acts as the ISyncService the main
                // overload reads sync state from.
                syncManager.OpenDatabase(dbCore.IDatabaseManager().SyncManager, projId, false);

                // Adds the extension when missing, ignoring case, e.g. Family becomes Family.ftmb
                // while Family.FTMB stays.
                if (!backupFileName.ToLower().EndsWith(".ftmb"))
                    backupFileName += ".ftmb";

                return Run(dm, syncManager, backupDirectory,
                            backupFileName, includeMedia, includeSync, includeHistoricalFacts, includeWebFavorites, includeStickyNotes);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs after the nested Run returns: the sync manager is closed first, then the
                // data manager disposed, then storage closed.
                if (syncManager != null)
                    syncManager.CloseDatabase();
                dm?.Dispose();
                dm = null;
                dbCore?.Close();
                dbCore = null;
                nextDb = null;
            }
            return false;
        }

        private void DeleteTemporaryFiles()
        {
            // Both paths come from CreatePropertiesFile. DeleteTempFile skips null or empty paths
            // and ignores delete errors.
            DeleteTempFile(_backupIniPath);
            DeleteTempFile(_historicalFactsPath);
        }

        /// <summary>
        /// Writes backup.ini into the media directory: a main section from the database and media
        /// paths, then media, historical facts, web favourites and sync sections as enabled. Any
        /// false return stops the backup before zipping.
        /// </summary>
        private bool CreatePropertiesFile(FtmSyncState syncState, bool includeHistoricalFacts, bool includeWebFavorites)
        {
            // create backup directory if it doesn't exist
            if (!Directory.Exists(_mediaDirectory))
            {
                // Created even when media is not backed up, because backup.ini and the facts copy
                // are written into it.
                Directory.CreateDirectory(_mediaDirectory);
            }

            // process backup.ini
            BackupIniProperties iniProperties = new BackupIniProperties();
            iniProperties.ProcessMainSection(_fileName, _mediaDirectory);
            if (_includeMedia)
            {
                iniProperties.ProcessMediaOption();
            }

            // copy historical facts file
            _includeHistoricalFacts = includeHistoricalFacts && File.Exists(MyFamily.Shared.FactServiceAgent._historicalFactsPath);
            if (_includeHistoricalFacts)
            {
                _historicalFactsPath = Path.Combine(_mediaDirectory, Path.GetFileName(MyFamily.Shared.FactServiceAgent._historicalFactsPath));
                try
                {
                    File.Copy(MyFamily.Shared.FactServiceAgent._historicalFactsPath, _historicalFactsPath, true);
                }
                catch (IOException)
                {
                    // Only an IOException is reported here; other exceptions propagate out of Run.
                    MessageBox.Show(GlobalStrings.BackupRemovableMediaError, GlobalStrings.Backup, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }

                iniProperties.ProcessHistoricalFactsOption(_historicalFactsPath);
            }

            if (includeWebFavorites)
            {
                // Favourites are flattened to name/URL pairs. A null or empty list writes no
                // section.
                var favorites = FTM.Research.Properties.Settings.Default.GetPersonalFavoriteSites();
                if (favorites != null && favorites.Count > 0)
                {
                    var favCount = favorites.Count;
                    var favsList = new List<KeyValuePair<string, string>>(favorites.Count);
                    for (int i = 0; i < favCount; i++)
                    {
                        var fav = favorites[i];
                        favsList.Add(new KeyValuePair<string, string>(fav.Name, fav.URL));
                    }

                    iniProperties.ProcessWebFavoritesOption(favsList);
                }

            }

            // Sync is recorded only for a nonempty FtmId and a positive TreeId. _includeSync is
            // set only here, and it keeps sync tables in the zipped database.
            if (syncState != null && syncState.FtmId != Guid.Empty)
            {
                if (syncState.TreeId > 0)
                {
                    _includeSync = true;

                    iniProperties.ProcessSyncOption(syncState, "");
                }
            }

            // save the backup.ini file
            _backupIniPath = Path.Combine(_mediaDirectory, "backup.ini");
            // A leftover backup.ini that can't be deleted fails the backup without a message.
            if (File.Exists(_backupIniPath))
            {
                try
                {
                    File.Delete(_backupIniPath);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            try
            {
                iniProperties.Save(_backupIniPath);
            }
            catch (IOException)
            {
                //Not all devices pass File.Exists test. (File.Exists == false, but can not write)
                MessageBox.Show(GlobalStrings.BackupRemovableMediaError, GlobalStrings.Backup, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Burner callback for the adding phase; label and position go to the dialog only when they
        /// change. On Vista and newer it jumps to step 1 of 3. Otherwise it mirrors completed and
        /// total steps, resetting to 0 whenever the total changes.
        /// </summary>
        private void NotifyCDAddFiles(int nCompletedSteps, int nTotalSteps)
        {
            string newLabelText = GlobalStrings.BackUpAddingMessage;
            if (!_labelText.Equals(newLabelText))
            {
                _labelText = newLabelText;
                _progressDlg.SetText(0, newLabelText);
            }

            if (_isVista)
            {
                if (_progressPosition != 1)
                {
                    _progressPosition = 1;
                    _progressDlg.StepTo(1);
                }
            }
            else
            {
                if (_progressRangeMax != nTotalSteps)
                {
                    _progressRangeMax = nTotalSteps;
                    _progressDlg.SetRange(0, nTotalSteps);
                    _progressDlg.StepTo(0);
                }
                if (_progressPosition != nCompletedSteps)
                {
                    _progressPosition = nCompletedSteps;
                    _progressDlg.SetPosition(nCompletedSteps);
                }
            }
        }

        /// <summary>
        /// Same as the adding callback, but with the burning label and step 2.
        /// </summary>
        private void NotifyCDBurnProgress(int nCompletedSteps, int nTotalSteps)
        {
            string newLabelText = GlobalStrings.BackUpBurningMessage;
            if (!_labelText.Equals(newLabelText))
            {
                _labelText = newLabelText;
                _progressDlg.SetText(0, newLabelText);
            }
            if (_isVista)
            {
                if (_progressPosition != 2)
                {
                    _progressPosition = 2;
                    _progressDlg.StepTo(2);
                }
            }
            else
            {
                if (_progressRangeMax != nTotalSteps)
                {
                    _progressRangeMax = nTotalSteps;
                    _progressDlg.SetRange(0, nTotalSteps);
                    _progressDlg.StepTo(0);
                }
                if (_progressPosition != nCompletedSteps)
                {
                    _progressPosition = nCompletedSteps;
                    _progressDlg.SetPosition(nCompletedSteps);
                }
            }
        }

        /// <summary>
        /// Marks the last step on Vista. The dialog is then closed by setting DialogResult through
        /// BeginInvoke, so the change runs on the dialog's thread.
        /// </summary>
        private void BurnComplete(uint status)
        {
            if (_isVista)
            {
                _progressDlg.StepTo(3);
            }

            _progressDlg.BeginInvoke(new MethodInvoker(() => { _progressDlg.DialogResult = DialogResult.OK; }));
        }

        /// <summary>
        /// The zip thread is handed to the ProgressDialog rather than started here, with a 0–100
        /// range and a cancel button. ShowDialog blocks until ZipFiles closes it, then the flag
        /// ZipFiles set is returned.
        /// </summary>
        private bool DoBackup()
        {
            _backupSucceeded = false;
            Thread zipFilesThread = new Thread(new ThreadStart(ZipFiles));
            // Copies the UI culture so strings produced on the zip thread are localised the same
            // way. As a background thread it won't keep the process alive.
            zipFilesThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            zipFilesThread.IsBackground = true;
            // Cleared before each run so a previous cancel on the same worker does not carry over.
            _cancelBackup = false;
            _progressDlg = new ProgressDialog(GlobalStrings.Backup, true, 100, zipFilesThread, new[] { GlobalStrings.File });
            _progressDlg.CanCancel = true;
            _progressDlg.Canceled += CancelBackup;
            if (_progressDlg.Enabled)
            {
                _progressDlg.ShowDialog();
            }
            return _backupSucceeded;
        }

        private void DeleteTempFile(string file)
        {
            try
            {
                if (!string.IsNullOrEmpty(file))
                    File.Delete(file);
            }
            catch (Exception)
            {
                //every new backup deletes before
            }
        }

        /// <summary>
        /// Runs on the zip thread. It writes the database entry first, then backup.ini, historical
        /// facts and media, checking the cancel flag between groups. On success it closes the
        /// dialog with OK. On error it closes the dialog and shows a message for I/O and access
        /// errors.
        /// </summary>
        private void ZipFiles()
        {
            try
            {
                _zippingFiles = true;
                using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(_destFileName)))
                {
                    var startFolder = _fileNameOriginalFolder ?? Path.GetDirectoryName(_fileName);

                    // With both sync and sticky notes kept, the database is zipped unchanged.
                    // Otherwise a file stripped by PrepareFTMForBackup is zipped.
                    if (_includeSync && _includeStickyNotes)
                    {
                        AddFile(zipStream, _fileName, Path.GetDirectoryName(_fileName));
                    }
                    else
                    {
                        try
                        {
                            // A closed tree has no temp copy, so it is copied into a fresh random
                            // temp folder and stripped there. The folder is deleted after adding.
                            if (_fileNameOriginalFolder == null)
                            {
                                //We've dealt with couple of user's files that can't be removed after being added to the ZIP archive
                                string tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                                Directory.CreateDirectory(tempPath);

                                // Uses the path after startFolder, e.g. C:\Trees\Family.ftm with
                                // startFolder C:\Trees gives Family.ftm inside the temp folder.
                                var newFilePath = Path.Combine(tempPath, _fileName.Substring(startFolder.Length + 1));
                                File.Copy(_fileName, newFilePath);
                                PrepareFTMForBackup(newFilePath);

                                AddFile(zipStream, newFilePath, tempPath);
                                Directory.Delete(tempPath, true);
                            }
                            else
                            {
                                // The open-tree case already works on a temp copy, so that copy is
                                // stripped in place.
                                PrepareFTMForBackup(_fileName);
                                AddFile(zipStream, _fileName, Path.GetDirectoryName(_fileName));
                            }
                        }
                        catch
                        {
                            //if failed fall back to old method that doesn't delete sync tables and sticky notes
                            AddFile(zipStream, _fileName, Path.GetDirectoryName(_fileName));
                        }
                    }

                    // The entry name is backup.ini's path below startFolder, because AddFile cuts
                    // that prefix off.
                    AddFile(zipStream, _backupIniPath, startFolder);

                    if (!_cancelBackup && _includeHistoricalFacts)
                    {
                        AddFile(zipStream, _historicalFactsPath, startFolder);
                    }
                    if (!_cancelBackup && _includeMedia)
                    {
                        AddFilesRecursively(zipStream, _mediaDirectory, startFolder);
                    }
                }
                // Cleared once the archive is closed, which lets Run's wait loop end.
                _zippingFiles = false;
                if (_cancelBackup)
                {
                    // user canceled
                    File.Delete(_destFileName);
                }
                else
                {
                    // A cancelled archive is deleted and _backupSucceeded stays false.
                    _backupSucceeded = true;
                    // Set through BeginInvoke so the change runs on the dialog's thread and
                    // DoBackup's ShowDialog returns.
                    _progressDlg.BeginInvoke(new MethodInvoker(() => { _progressDlg.DialogResult = DialogResult.OK; }));
                }
            }
            catch (Exception ex)
            {
                // _zippingFiles stays true on this path. Exceptions other than IOException and
                // UnauthorizedAccessException show no message.
                _backupSucceeded = false;
                // close progress dialog from this thread
                _progressDlg.BeginInvoke(new MethodInvoker(() => { _progressDlg.Close(); }));

                // show error message
                if (ex is IOException)
                {
                    MessageBox.Show(ex.Message, GlobalStrings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else if (ex is UnauthorizedAccessException)
                {
                    // The access-denied message names the destination folder.
                    var dstDir = Path.GetDirectoryName(_destFileName);
                    MessageBox.Show(string.Format(GlobalStrings.CannotCreateAFileInBecauseYouDoNotHaveRightsInThatDirectory,
                                    dstDir), GlobalStrings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Alters the given database file in place. Sync tables are dropped unless sync is kept;
        /// sticky notes are cleared and dynamic filters invalidated unless notes are kept.
        /// Sticky-note errors are ignored. A sync-table error reaches ZipFiles' catch, which zips
        /// _fileName directly.
        /// </summary>
        private void PrepareFTMForBackup(string backupFilename)
        {
            if (!_includeSync)
            {
                //Delete sync tables
                FTM.Sync.Manager.SyncManager.RemoveSyncTables(backupFilename);
            }

            if (!_includeStickyNotes)
            {
                // Delete sticky notes table
                IFtmFileDatabase nextDbCore = null;
                try
                {
                    nextDbCore = DbProviderFactory.Default.CreateStorageProvider(backupFilename);
                    if (nextDbCore.Open(true))
                    {
                        nextDbCore.IDatabaseManager().GetStickyNoteProvider().ClearTableIfExists();
                        nextDbCore.IDatabaseManager().GetDynamicFilterProvider().InvalidateAllFilters();
                    }
                }
                catch
                {
                    // no biggie
                }
                finally
                {
                    // Closes the storage even when opening or clearing failed.
                    nextDbCore?.Close();
                }
            }
        }

        private void CancelBackup(object sender, EventArgs e)
        {
            _cancelBackup = true;
        }

        /// <summary>
        /// Writes one file as a zip entry named by its path after startDir plus one separator.
        /// CleanName turns backslashes into slashes, e.g. startDir C:\Trees and
        /// C:\Trees\Media\a.jpg give Media/a.jpg.
        /// </summary>
        private void AddFile(ZipOutputStream zipFile, string fileName, string startDir)
        {
            // store .jpg and .gif as already compressed
            if (fileName.ToLower().EndsWith(".jpg") || fileName.ToLower().EndsWith(".gif"))
            {
                zipFile.SetLevel(0);
            }
            else
            {
                // Other files use a low compression level that favours speed.
                zipFile.SetLevel(3);
            }

            _progressDlg.SetText(0, Path.GetFileName(fileName));

            ZipEntry entry = new ZipEntry(ZipEntry.CleanName(fileName.Substring(startDir.Length + 1)));
            entry.IsUnicodeText = true;  //Added for International sort order 
            FileInfo fiFileInfo = new FileInfo(fileName);
            long longFileSize = fiFileInfo.Length;
            entry.DateTime = fiFileInfo.LastWriteTime;
            // Size is declared up front from the file length. The file is opened with
            // FileShare.ReadWrite so files still open elsewhere can be read.
            entry.Size = longFileSize;
            zipFile.PutNextEntry(entry);

            FileStream stream = System.IO.File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            // Copies in 40 KB chunks (0xA000 = 40960 bytes).
            byte[] buffer = new byte[0xA000];
            int count = 0;
            long sizefi = longFileSize;
            try
            {
                do
                {
                    count = stream.Read(buffer, 0, buffer.Length);
                    zipFile.Write(buffer, 0, count);
                    _zipFilePosition += (ulong)count;
                    // Percent of the estimated input, e.g. 30 MB written of a 120 MB estimate
                    // gives 25. Values above 100, from files larger than estimated, are ignored
                    // like 100 itself.
                    int pos = Convert.ToInt32(100UL * _zipFilePosition / _estimatedSize);
                    if (pos > _progressLastPercent && pos < 100)
                    {
                        // don't include 100%, because the dialog will automatically set the DialogResult after 100%
                        _progressDlg.StepTo(pos);
                        _progressLastPercent = pos;
                    }
                    sizefi -= (long)count;
                    if (_cancelBackup)
                    {
                        // user canceled
                        for (; sizefi > 0; sizefi -= 1000)
                        {
                            zipFile.Write(bogusData, 0, sizefi < 1000 ? (int)sizefi : 1000);
                        }
                        stream.Close();
                        break;
                    }
                }
                while (count > 0);
            }
            catch (Exception)
            {
                // Entry and archive are closed before rethrowing to ZipFiles, and the finally
                // block still closes the source stream.
                zipFile.CloseEntry();
                zipFile.Close();
                throw;
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// Adds a directory's files, then recurses into its subdirectories depth-first. It stops at
        /// the next check once cancel is set, and a missing directory adds nothing.
        /// </summary>
        private void AddFilesRecursively(ZipOutputStream zipFile, string directory, string startDir)
        {
            if (Directory.Exists(directory))
            {
                string[] fileNames = Directory.GetFiles(directory);
                string[] directoryNames = Directory.GetDirectories(directory);

                foreach (var t in fileNames)
                {
                    if (_cancelBackup)
                    {
                        break;
                    }
                    AddFile(zipFile, t, startDir);
                }

                foreach (var t in directoryNames)
                {
                    if (_cancelBackup)
                        break;
                    AddFilesRecursively(zipFile, t, startDir);
                }
            }
        }

        /// <summary>
        /// Sums file lengths under a directory recursively, and a missing directory counts as 0.
        /// Run uses it for the space check and progress estimate.
        /// </summary>
        private ulong CountFileBytesRecursively(string directory)
        {
            ulong fileCount = 0;
            if (Directory.Exists(directory))
            {
                string[] fileNames = Directory.GetFiles(directory);
                string[] directoryNames = Directory.GetDirectories(directory);

                foreach (var t in fileNames)
                {
                    fileCount += (ulong)(new FileInfo(t)).Length;
                }

                foreach (var t in directoryNames)
                {
                    fileCount += CountFileBytesRecursively(t);
                }
            }
            return fileCount;
        }
    }
}
