using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.UI.Common.Services;
using ButtonInfo = FTM.Shared.Services.MessageBoxService.ButtonInfo;

namespace FTM.UI.Common.CustomMessageBoxes
{
    /// <summary>Makes the program's message boxes: a message in bold, the details under it and a row of buttons.</summary>
    public static class CustomMessageBoxHelper
    {
        /// <summary>A sync message box; defaultButton is the one Enter clicks.</summary>
        public static Form CreateAncestrySyncDialog(IFTMMessageBoxService service, string title, string message, string detailedMessage, ButtonInfo[] buttons, ButtonInfo defaultButton)
        {
            var form = new Form
            {
                Text = title, FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false,
                ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(440, 170)
            };
            form.Controls.Add(new Label { Text = message, Font = new Font(form.Font, FontStyle.Bold), Location = new Point(12, 12), Size = new Size(416, 44) });
            form.Controls.Add(new Label { Text = detailedMessage, Location = new Point(12, 60), Size = new Size(416, 60) });
            var row = new FlowLayoutPanel { Location = new Point(12, 128), Size = new Size(416, 32), FlowDirection = FlowDirection.RightToLeft };
            foreach (var info in Enumerable.Reverse(buttons))
            {
                var button = new Button { Text = info.Text, AutoSize = true, DialogResult = DialogResult.OK };
                button.Click += (sender, e) => info.Click?.Invoke();
                row.Controls.Add(button);
                if (info == defaultButton)
                {
                    form.AcceptButton = button;
                }
            }

            form.Controls.Add(row);
            return form;
        }
    }

    /// <summary>The buttons message boxes share.</summary>
    public static class MessageBoxPredefinedButtonInfoFactory
    {
        public static ButtonInfo CreateOk(Action click, ButtonInfo.HorizontalAlignment alignment)
        {
            return new ButtonInfo("OK", click, alignment);
        }

        /// <summary>A button that opens the page in the browser.</summary>
        public static ButtonInfo CreateOpenUriButton(string text, Uri uri, ButtonInfo.HorizontalAlignment alignment)
        {
            return new ButtonInfo(text, () => uri.AbsoluteUri.OpenUrlInBrowser(), alignment);
        }
    }

    /// <summary>The message boxes of the online tree service.</summary>
    public static class AncestryCustomMessageBoxHelper
    {
        public static void ShowMissingTreeAlert(IFTMMessageBoxService service, string treeName)
        {
            MessageBox.Show(string.Format(GlobalStrings.OnlineTreeMissing, treeName), GlobalStrings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void ShowNoNetworkAlert(IFTMMessageBoxService service)
        {
            MessageBox.Show(GlobalStrings.MakeSureYourComputerIsConnectedToTheInternetAndThenTryAgain, GlobalStrings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
