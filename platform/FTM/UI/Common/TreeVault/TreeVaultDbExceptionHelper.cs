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

        /// <summary>Asks whether to compact the tree and try the failed backup of its changes again.</summary>
        public static bool UpdateTryCompactDialog(IFTMMessageBoxService service)
        {
            var compact = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.CompactAndRetry);
            var cancel = MessageBoxPredefinedButtonInfoFactory.CreateCancel();
            return CustomMessageBoxHelper.CreateStandardDialog(service, GlobalStrings.TreeVaultCloudServices, GlobalStrings.TreeVaultUpdateFailedCompactMessage, null,
                Shared.Services.MessageBoxService.Image.Warning, new[] { compact, cancel }, compact, cancel).ShowDialog() == 0;
        }

        /// <summary>Shows the failed job's id, so that the user can report it.</summary>
        public static void HandleUpdateSendErrorReport(IFTMMessageBoxService service, ICloudSyncService cloudService, string jobId)
        {
            CustomMessageBoxHelper.CreateSimpleDialog(service, GlobalStrings.TreeVaultCloudServices, string.Format(GlobalStrings.TreeVaultUpdateErrorReport, jobId)).ShowDialog();
        }
    }
}
