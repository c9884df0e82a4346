using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using FTM.Data;
using FTM.Shared;
using FTM.Services;
using FTM.Shared.Services;
using FTM.Sync.Data;
using FTM.Sync.Manager;
using FTM.Sync.Manager.SpecificSyncEntities;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared.Interfaces;

namespace FTM.UI
{
    /// <summary>The dialog that prepares an upload: it exports the tree and makes the entity that uploads it.</summary>
    public interface IBulkUploadDialog : IDisposable
    {
        void InitBulkUpload(DataManager dataManager, ISyncService syncService, SyncImportOptions importOptions, ITransferService transferService);

        DialogResult ShowDialog();

        ISpecificSyncEntity SyncEntity { get; }

        /// <summary>Why the upload may not run (empty when it may).</summary>
        string AuthorizeErrorMessage { get; }
    }

    /// <summary>
    /// Uploads the open tree, which is not linked, to a new online tree (the InitialSyncToAncestry command):
    /// the module's upload dialog (CreateDialog) exports it, then its entity makes the online tree; the tree
    /// file is then linked to it, and SyncUIComplete tells the modules.
    /// </summary>
    public class InitialSyncController
    {
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        /// <summary>Makes the module's upload dialog.</summary>
        public Func<IBulkUploadDialog> CreateDialog { get; set; }

        [EventPublication("SyncUIComplete", PublicationScope.Global)]
        public event EventHandler<EventArgs<FtmSyncState>> SyncUIComplete;

        [CommandHandler("InitialSyncToAncestry")]
        public void OnInitialSyncToAncestry(object sender, EventArgs e)
        {
            var data = WorkItem.Services.Get<IDataService>() as DataManager;
            if (data == null || CreateDialog == null)
                return;
            var syncManager = OpenSync(data);
            var options = new SyncImportOptions { TreeName = Path.GetFileNameWithoutExtension(data.FileName), FtmFullFilename = data.FileName };
            using (var dialog = CreateDialog())
            {
                dialog.InitBulkUpload(data, syncManager, options, WorkItem.Services.Get<ITransferService>());
                if (dialog.ShowDialog() != DialogResult.OK || dialog.SyncEntity == null)
                {
                    if (!string.IsNullOrEmpty(dialog.AuthorizeErrorMessage))
                        MessageBox.Show(dialog.AuthorizeErrorMessage, GlobalStrings.UploadProgress, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (!Upload(dialog.SyncEntity, CancellationToken.None))
                    MessageBox.Show(GlobalStrings.AnErrorOccurredDuringTheDataUploadToAncestry, GlobalStrings.UploadProgress, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>The program's sync manager, working on the open tree.</summary>
        public SyncManager OpenSync(DataManager data)
        {
            var syncManager = (SyncManager)WorkItem.Services.Get<ISyncService>();
            syncManager.OpenDatabase(data.NextDB.Storage, data.Settings.ProjectID, false);
            return syncManager;
        }

        /// <summary>Runs the upload (waiting for it, the window kept answering); true when the online tree was made and the file linked.</summary>
        public bool Upload(ISpecificSyncEntity entity, CancellationToken cancellationToken)
        {
            var task = entity.ExecuteAsync(cancellationToken);
            while (!task.IsCompleted)
            {
                Application.DoEvents();
                task.Wait(20);
            }
            bool done = !task.IsFaulted && !task.IsCanceled && task.Result;
            var state = (WorkItem.Services.Get<ISyncService>())?.GetCurrentState();
            if (done)
            {
                state.TaskType = SyncType.UploadTree;
                SyncUIComplete?.Invoke(this, new EventArgs<FtmSyncState>(state));
            }
            return done;
        }
    }
}
