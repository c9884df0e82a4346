/*
 * Presents the backup view and runs a backup from the options chosen in it. BackupFile checks that
 * a directory was entered, then hands the data manager, sync service, paths and option flags to a
 * new BackupFileWorker. On success it marks the work item as succeeded, stores the backup time in
 * the tree's settings and raises the global summary-panel event. Cloud backups instead pass the
 * file name through root work item state and execute a command.
 */
using System;
using System.Windows.Forms;
using FTM.Data.NextDB;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.UI.PlanModule.Views;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace FTM.UI.PlanModule
{
    public class BackupFilePresenter : Microsoft.Practices.SmartClient.Library.Presenter<IBackupFileView>
    {
        [EventPublication("Update_Summary_Panel", PublicationScope.Global)]
        public event EventHandler<EventArgs> UpdateSummaryPanel;
        private MyFamily.Shared.Interfaces.IDataService _data;
        private IFtmDatabaseNext _db;
        private ISyncService _syncService;

        public MyFamily.Shared.Interfaces.IDataService DataService
        {
            set
            {
                _data = value;
                // Casting to DataManager throws InvalidCastException for any other implementation.
                // Setting this property also overwrites a database assigned earlier through DB.
                _db = ((FTM.Data.DataManager)_data).NextDB;
            }
        }

        public IFtmDatabaseNext DB
        {
            set => _db = value;
        }

        public ISyncService SyncService
        {
            get => _syncService;
            set => _syncService = value;
        }

        public string ProjectFileName
        {
            get
            {
                // Prefers the database's file name, falls back to the data service's, and returns
                // an empty string when neither is set.
                if (_db != null)
                    return _db.FileName;
                if (_data != null)
                    return _data.FileName;
                return string.Empty;
            }
        }

        public void BackupFile()
        {
            if (View.BackupDirectory.Length == 0)
            {
                MessageBox.Show(GlobalStrings.NoBackupDirectoryEntered);
                return;
            }

            try
            {
                var backupFileWorker = new BackupFileWorker();
                // The data service goes to the worker as a DataManager. A null one makes the
                // worker throw, and the catch below reports it. Success is recorded only when the
                // worker returns true and a data service exists.
                if (backupFileWorker.Run(_data as FTM.Data.DataManager,
                        _syncService,
                        View.BackupDirectory,
                        View.BackupFileName,
                        View.IncludeLinkedMedia,
                        View.IncludeSync,
                        View.IncludeHistoricalFacts,
                        View.IncludeWebFavorites,
                        View.IncludeStickyNotes) && _data != null)
                {
                    // Sets the flag the controller initialised to false. The backup time is then
                    // stored in the current culture's short general date-time format.
                    WorkItem.State["Succeeded"] = true;
                    ((FTM.Data.DataManager)_data).Settings.FileBackupDate = DateTime.Now.ToString("g");
                    UpdateSummaryPanel.Invoke(this, null);
                }
            }
            catch
            {
                // Any exception from the worker, including a read-only tree file, ends here with
                // the target directory and file name in the message.
                MessageBox.Show(GlobalStrings.FailedToBackup + View.BackupDirectory + View.BackupFileName, GlobalStrings.Backup, MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
            }
        }

        public void JaltalorCloudCreateBackup()
        {
            // The command takes no arguments, so the file name is placed under this root state key
            // before the command is executed.
            WorkItem.RootWorkItem.State["SmkCloudCreateBackupFileName"] = View.BackupFileName;
            WorkItem.RootWorkItem.Commands["SmkCloudCreateBackup"].Execute();
        }
    }
}
