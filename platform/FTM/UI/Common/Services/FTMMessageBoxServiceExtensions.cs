using FTM.Shared;
using FTM.UI.Common.CustomMessageBoxes;
using ButtonInfo = FTM.Shared.Services.MessageBoxService.ButtonInfo;

namespace FTM.UI.Common.Services
{
    /// <summary>The message boxes of the tree file commands.</summary>
    public static class FTMMessageBoxServiceExtensions
    {
        public static void ShowCannotFindTreeFileForDeleteMessage(this IFTMMessageBoxService service, string treeFile)
        {
            CustomMessageBoxHelper.CreateSimpleDialog(service, GlobalStrings.DeleteProject, string.Format(GlobalStrings.CannotFindTreeFileForDelete, treeFile)).ShowDialog();
        }

        /// <summary>Asks whether to back the tree up before changing it; true when the user wants the backup.</summary>
        public static bool ShowBackupWarningDialog(this IFTMMessageBoxService service)
        {
            var backUp = new ButtonInfo(GlobalStrings.BackUpFirst, null, ButtonInfo.HorizontalAlignment.Right);
            var carryOn = new ButtonInfo(GlobalStrings.ContinueWithoutBackup, null, ButtonInfo.HorizontalAlignment.Right);
            return new CustomMessageBox(service, GlobalStrings.BackupWarningTitle, GlobalStrings.BackupWarningMessage, null, new[] { backUp, carryOn }, backUp).ShowDialog() == 0;
        }
    }
}
