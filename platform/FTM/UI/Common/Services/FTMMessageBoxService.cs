using System;
using System.Linq;
using FTM.UI.Common.CustomMessageBoxes;
using ButtonInfo = FTM.Shared.Services.MessageBoxService.ButtonInfo;

namespace FTM.UI.Common.Services
{
    /// <summary>The program's message boxes: each shown as a modal dialog with its message, details and buttons.</summary>
    public class FTMMessageBoxService : IFTMMessageBoxService
    {
        /// <summary>The service boxes use when none was handed to them.</summary>
        public static readonly FTMMessageBoxService Default = new FTMMessageBoxService();

        public int? Show(CustomMessageBox box)
        {
            int? clicked = null;
            var buttons = box.Buttons.Select((b, i) => new ButtonInfo(b.Text, () => { clicked = i; b.Click?.Invoke(); }, b.Alignment)).ToArray();
            int index = Array.IndexOf(box.Buttons, box.DefaultButton);
            using (var form = CustomMessageBoxHelper.CreateAncestrySyncDialog(null, box.Title, box.Message, box.DetailedMessage, buttons, index < 0 ? null : buttons[index]))
            {
                form.ShowDialog();
            }

            return clicked;
        }
    }
}
