using System;
using System.IO;
using System.Threading.Tasks;
using FTM.Data;
using FTM.Shared;
using FTM.Shared.TreeVault;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared.Interfaces;
using Sync.SMK;

namespace FTM.UI
{
    /// <summary>
    /// Watches the original local file of the open tree's cloud backup: the file the store says the
    /// backup was last made from. Looked at again when a tree opens or closes, and when asked.
    /// </summary>
    public class ExistenceOriginalFileWatcher : IExistenceOriginalFileWatcher
    {
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        public OriginalFileStatus OriginalFileStatus { get; private set; }

        public string OriginalFilePath { get; private set; }

        public string OriginalFileSyncId { get; private set; } = string.Empty;

        public string OriginalFileVersion { get; private set; }

        /// <summary>The store is a folder on this machine: linking needs no first connection.</summary>
        public bool IsFirstConnectingInProcess => false;

        public event EventHandler<OriginalFileStatus> OriginalFileStatusChanged;

        public event EventHandler<bool> IsFirstConnectingInProcessChanged;

        [EventSubscription("FtmDatabaseOpened")]
        public void OnFtmDatabaseOpened(object sender, EventArgs<string> e)
        {
            CheckExistenceImmediately();
        }

        [EventSubscription("FtmDatabaseClosed")]
        public void OnFtmDatabaseClosed(object sender, EventArgs e)
        {
            CheckExistenceImmediately();
        }

        public async void CheckExistenceImmediately()
        {
            Guid syncId = (WorkItem.Services.Get<IDataService>() as DataManager)?.NextDB?.TreeVaultJournalJournalProvider.SyncId ?? Guid.Empty;
            ICloudSyncService cloud = WorkItem.Services.Get<ICloudSyncService>();
            var status = OriginalFileStatus.NotLinked;
            string path = null, version = null;
            if (syncId != Guid.Empty && cloud?.IsLoggedIn == true)
            {
                try
                {
                    var document = cloud.Documents.GetDocument(syncId.ToString());
                    var model = await document.GetModel().ConfigureAwait(false);
                    version = (await document.GetSyncStatus(TimeSpan.Zero).ConfigureAwait(false)).Version;
                    path = new Uri(model.LastFileLocationURI).LocalPath;
                    status = File.Exists(path) ? OriginalFileStatus.FileExist : OriginalFileStatus.FileNotExist;
                }
                catch (Exception)
                {
                    // A document the store no longer has leaves the tree unlinked.
                }
            }

            OriginalFileSyncId = status == OriginalFileStatus.NotLinked ? string.Empty : syncId.ToString();
            OriginalFilePath = path;
            OriginalFileVersion = version;
            if (status != OriginalFileStatus)
            {
                OriginalFileStatus = status;
                OriginalFileStatusChanged?.Invoke(this, status);
            }
        }
    }
}
