using System.Windows.Forms;
using FTM.Shared;
using FTM.Shared.Services;
using Microsoft.Practices.CompositeUI;
using Sync.SMK;

namespace FTM.UI.Common
{
    /// <summary>Before the open tree is closed or replaced: asks the user to stop the online sync and the cloud upload that run.</summary>
    public static class CheckFileSyncState
    {
        /// <summary>
        /// True when nothing runs, or the user chose to stop what runs (it is stopped); false when the user keeps it running.
        /// caption names what the user asked for; the upload is asked about with uploadMessage and stopText. runSyncState
        /// also counts a sync that the tree's sync state (ISyncService) says runs.
        /// </summary>
        public static bool CheckSyncAndAskUserToCancel(WorkItem workItem, IWorkingSyncService syncService, string caption, string uploadMessage,
            string stopText, ISmkCloudTreeUploadService cloudService, bool runSyncState)
        {
            bool syncing = syncService?.IsWorking == true
                || (runSyncState && workItem.RootWorkItem.Services.Get<ISyncService>()?.GetCurrentState(false)?.IsSyncing == true);
            if (syncing)
            {
                if (MessageBox.Show(GlobalStrings.StopSyncMessage, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return false;
                syncService?.CancelSync();
            }

            if (cloudService?.IsUploading == true)
            {
                if (MessageBox.Show(uploadMessage + "\n\n" + stopText + "?", caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return false;
                InterruptUploadingToCloudIfCan(cloudService);
            }

            return true;
        }

        /// <summary>Stops the cloud upload when one runs.</summary>
        public static void InterruptUploadingToCloudIfCan(ISmkCloudTreeUploadService cloudService)
        {
            if (cloudService?.IsUploading == true)
                cloudService.CancelUploading();
        }
    }
}
