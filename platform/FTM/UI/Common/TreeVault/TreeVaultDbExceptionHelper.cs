using FTM.Shared;
using FTM.UI.Common.CustomMessageBoxes;
using FTM.UI.Common.Services;
using Sync.SMK;

namespace FTM.UI.Common.TreeVault
{
    /// <summary>Tells the user of a database error in a cloud backup job.</summary>
    public static class TreeVaultDbExceptionHelper
    {
        /// <summary>Shows the job's id and the database error, so that the user can report them.</summary>
        public static void HandleDownloadSendErrorReport(IFTMMessageBoxService service, ICloudSyncService cloudService, string jobId, int sqliteErrorCode, string message, string details)
        {
            CustomMessageBoxHelper.CreateSimpleDialog(service, GlobalStrings.CannotDownloadFromTreeVault,
                string.Format(GlobalStrings.TreeVaultDbErrorReport, jobId, sqliteErrorCode, message, details)).ShowDialog();
        }
    }
}
