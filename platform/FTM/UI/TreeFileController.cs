using System;
using System.IO;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.DB;
using FTM.Data.NextDB;
using FTM.Shared;
using FTM.Shared.Commands;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared.Interfaces;

namespace FTM.UI
{
    /// <summary>
    /// Opens and closes the tree file that the program works on: answers the OpenFtmFile event and
    /// the CloseFtmDatabase command, keeps the open tree as the IDataService service (with its
    /// CommandManager, the undo list) and tells the
    /// modules through FtmDatabaseOpened, FtmDatabaseClosing and FtmDatabaseClosed.
    /// </summary>
    public class TreeFileController
    {
        private DataManager _dataManager;

        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        [EventPublication("FtmDatabaseOpened", PublicationScope.Global)]
        public event EventHandler<EventArgs<string>> FtmDatabaseOpened;

        [EventPublication("FtmDatabaseClosing", PublicationScope.Global)]
        public event EventHandler FtmDatabaseClosing;

        [EventPublication("FtmDatabaseClosed", PublicationScope.Global)]
        public event EventHandler FtmDatabaseClosed;

        /// <summary>The open tree was changed (a change made, undone or redone through its command manager), and when.</summary>
        [EventPublication("DatabaseHasChanged", PublicationScope.Global)]
        public event EventHandler<EventArgs<DateTime>> DatabaseHasChanged;

        /// <summary>
        /// Opens the file of e.Data.Item1 in place of the open tree; Item2 set skips the check that no
        /// other program holds the file.
        /// </summary>
        [EventSubscription("OpenFtmFile", ThreadOption.UserInterface)]
        public void OnOpenFtmFile(object sender, EventArgs<Tuple<string, bool>> e)
        {
            string fileName = Path.GetFullPath(e.Data.Item1);
            if (!e.Data.Item2 && !IsFileFree(fileName))
            {
                MessageBox.Show($"The tree file \"{fileName}\" is in use by another program.", "Open tree");
                return;
            }

            IFtmFileDatabase storage = DbProviderFactory.Default.CreateStorageProvider(fileName);
            if (!storage.Open(false))
            {
                MessageBox.Show($"\"{fileName}\" is not a family tree file, or it could not be opened.", "Open tree");
                return;
            }

            CloseTree();

            _dataManager = new DataManager(DbProviderFactory.Default.CreateDataProvider(storage, true));
            WorkItem.RootWorkItem.Services.Add<IDataService>(_dataManager);
            var commands = new CommandManager();
            commands.Changed += OnTreeChanged;
            WorkItem.RootWorkItem.Services.Add(commands);
            (WorkItem.RootWorkItem.Services.Get<FTM.Shared.Services.ISyncService>() as FTM.Sync.Manager.SyncManager)?.OpenDatabase(storage, _dataManager.Settings.ProjectID, true);

            Settings.Default.CurrentProject = fileName;
            Settings.Default.MRU.Add(new MRUItem(fileName));
            Settings.Default.TrySave();

            FtmDatabaseOpened?.Invoke(this, new EventArgs<string>(fileName));

            // A tree opened to be linked (a restored backup, or the found original of one) becomes the original
            // of its cloud backup: it is backed up from where it is now, which the store then records.
            if (e is OpenFtmFileEventArgs open && !string.IsNullOrEmpty(open.Relink) && _dataManager.NextDB.TreeVaultJournalJournalProvider.SyncId != Guid.Empty)
            {
                WorkItem.RootWorkItem.Commands["REUploadToTreeVault"].Execute();
            }
        }

        /// <summary>
        /// Closes the open tree, and says so in State["CommandExecutionResult"].
        /// </summary>
        [CommandHandler("CloseFtmDatabase")]
        public void OnCloseFtmDatabase(object sender, EventArgs e)
        {
            CloseTree();
            WorkItem.RootWorkItem.State["CommandExecutionResult"] = true;
        }

        private void CloseTree()
        {
            if (_dataManager == null)
                return;

            FtmDatabaseClosing?.Invoke(this, EventArgs.Empty);
            (WorkItem.RootWorkItem.Services.Get<FTM.Shared.Services.ISyncService>() as FTM.Sync.Manager.SyncManager)?.CloseDatabase();
            WorkItem.RootWorkItem.Services.Remove<IDataService>();
            var commands = WorkItem.RootWorkItem.Services.Get<CommandManager>();
            if (commands != null)
            {
                commands.Changed -= OnTreeChanged;
                commands.Clear();
            }
            WorkItem.RootWorkItem.Services.Remove<CommandManager>();
            DataManager closing = _dataManager;
            _dataManager = null;
            closing.Close();
            FtmDatabaseClosed?.Invoke(this, EventArgs.Empty);
        }

        private void OnTreeChanged(object sender, EventArgs e)
        {
            DatabaseHasChanged?.Invoke(this, new EventArgs<DateTime>(DateTime.Now));
        }

        private static bool IsFileFree(string fileName)
        {
            try
            {
                using (new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return true;
                }
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
