using System;
using System.Windows.Forms;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.Sync.Manager;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace FTM.UI
{
    /// <summary>Unlinks the open tree from its online tree (UnlinkTrees, and ShowSyncIsInvalidDialog when the two can no longer be synced).</summary>
    public class SyncLinkController
    {
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        [EventPublication("SyncOnlineChanged", PublicationScope.Global)]
        public event EventHandler<EventArgs<FtmSyncState>> SyncOnlineChanged;

        [CommandHandler("UnlinkTrees")]
        public void OnUnlinkTrees(object sender, EventArgs e)
        {
            Ask(GlobalStrings.UnlinkTreeQuestion, MessageBoxIcon.Question);
        }

        [CommandHandler("ShowSyncIsInvalidDialog")]
        public void OnShowSyncIsInvalid(object sender, EventArgs e)
        {
            Ask(GlobalStrings.SyncIsInvalidQuestion, MessageBoxIcon.Warning);
        }

        /// <summary>Unlinks the open tree, then tells the panels that it is no longer linked; the check of the link that is gone no longer stands.</summary>
        public void Unlink()
        {
            if ((WorkItem.Services.Get<ISyncService>() as SyncManager)?.UnlinkOpenTree() == true)
            {
                Settings.Default.SyncValidateState = SyncValidateState.Valid;
                Settings.Default.TrySave();
                SyncOnlineChanged?.Invoke(this, new EventArgs<FtmSyncState>(null));
            }
        }

        private void Ask(string question, MessageBoxIcon icon)
        {
            if (MessageBox.Show(FTMApplicationContext.Instance.MainForm, question, GlobalStrings.UnlinkTree, MessageBoxButtons.YesNo, icon) == DialogResult.Yes)
            {
                Unlink();
            }
        }
    }
}
