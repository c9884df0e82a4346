using System;
using System.Collections.Generic;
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

        public TreeVaultInviteGuest.TreeInfoViewModel TreeInfo { get; private set; }

        private List<string> _guests = new List<string>();

        public void SendInvitationEmail()
        {
            Utils.OpenUrlInBrowser("mailto:?subject=" + Uri.EscapeDataString(string.Format(GlobalStrings.TreeVaultInvitationSubject, TreeInfo?.Name)));
        }

        public void ShowInvitedPersonDetailsDlg()
        {
            System.Windows.Forms.MessageBox.Show(FTMApplicationContext.Instance.MainForm, string.Join(Environment.NewLine, _guests), GlobalStrings.TreeVaultGuests);
        }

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
            TreeInfo = null;
            if (syncId != Guid.Empty && cloud?.IsLoggedIn == true)
            {
                try
                {
                    var document = cloud.Documents.GetDocument(syncId.ToString());
                    _guests = await document.GetGuests();
                    count = _guests.Count;
                    var model = await document.GetModel();
                    TreeInfo = new TreeVaultInviteGuest.TreeInfoViewModel { Name = model.DocName, Created = model.CreateDate, Modified = model.ModifyDate };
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
