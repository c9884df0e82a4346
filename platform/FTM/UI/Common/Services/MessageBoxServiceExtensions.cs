using System;
using FTM.Shared.Services;
using FTM.UI.Common.CustomMessageBoxes;

namespace FTM.UI.Common.Services
{
    public static class MessageBoxServiceExtensions
    {
        /// <summary>A message box with a header over its message and the buttons, over the window given.</summary>
        public static CustomMessageBox CreateStandardDialog(this IFTMMessageBoxService service, string title, string header, string message,
            MessageBoxService.Image image, MessageBoxService.ButtonInfo[] buttons, MessageBoxService.ButtonInfo defaultButton, IntPtr owner)
        {
            return new CustomMessageBox(service, title, header, message, buttons, defaultButton);
        }

        public static int? Show(this CustomMessageBox box) => box.ShowDialog();
    }
}
