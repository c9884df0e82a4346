using System;
using FTM.Data;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared.Interfaces;
using Sync.SMK;

namespace FTM.UI.Common.Services
{
    /// <summary>The guests of the open tree's cloud backup, as the cloud store lists them; read again when a tree opens or closes.</summary>
    public class TreeVaultSharingService : ITreeVaultSharingService
    {
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        public int GuestCount { get; private set; }

        public event EventHandler GuestCountChanged;

        [EventSubscription("FtmDatabaseOpened")]
        public void OnFtmDatabaseOpened(object sender, EventArgs<string> e)
        {
            Refresh();
        }

        [EventSubscription("FtmDatabaseClosed")]
        public void OnFtmDatabaseClosed(object sender, EventArgs e)
        {
            Refresh();
        }

        private async void Refresh()
        {
            Guid syncId = (WorkItem.Services.Get<IDataService>() as DataManager)?.NextDB?.TreeVaultJournalJournalProvider.SyncId ?? Guid.Empty;
            ICloudSyncService cloud = WorkItem.Services.Get<ICloudSyncService>();
            int count = 0;
            if (syncId != Guid.Empty && cloud?.IsLoggedIn == true)
            {
                try
                {
                    count = (await cloud.Documents.GetDocument(syncId.ToString()).GetGuests()).Count;
                }
                catch (Exception)
                {
                    // A document the store no longer has has no guests.
                }
            }

            if (count != GuestCount)
            {
                GuestCount = count;
                GuestCountChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
