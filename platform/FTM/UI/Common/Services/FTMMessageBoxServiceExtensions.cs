using FTM.Shared;
using FTM.UI.Common.CustomMessageBoxes;
using ButtonInfo = FTM.Shared.Services.MessageBoxService.ButtonInfo;

namespace FTM.UI.Common.Services
{
    /// <summary>The program's message boxes that several modules show.</summary>
    public static class FTMMessageBoxServiceExtensions
    {
        /// <summary>A warning with Try Again (and Cancel); true when the user chose to try again.</summary>
        public static bool ShowWarningWithTryAgainDialog(this IFTMMessageBoxService service, string title, string message, bool needCancelButton = true)
        {
            var tryAgain = MessageBoxButtonFactory.CreateClosingButton("Try Again");
            ButtonInfo[] buttons = needCancelButton ? new[] { tryAgain, MessageBoxPredefinedButtonInfoFactory.CreateCancel() } : new[] { tryAgain };
            return new CustomMessageBox(service, GlobalStrings.ProductName, title, message, buttons, tryAgain).ShowDialog() == 0;
        }

        public static void ShowCannotRestoreTreeMediaNotSupportedDialog(this IFTMMessageBoxService service)
        {
            CustomMessageBoxHelper.CreateSimpleDialog(service, GlobalStrings.ProductName, GlobalStrings.CannotRestoreTreeMediaNotSupported).ShowDialog();
        }

        public static void ShowCannotFindTreeFileMessage(this IFTMMessageBoxService service, string treeFilePath)
        {
            CustomMessageBoxHelper.CreateSimpleDialog(service, GlobalStrings.PlanOpenDB_FileDoesNotExistTitle, string.Format(GlobalStrings.PlanOpenDB_FileDoesNotExist, treeFilePath)).ShowDialog();
        }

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
