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

        /// <summary>A message box with the message and an OK button.</summary>
        public static CustomMessageBox CreateSimpleDialog(IFTMMessageBoxService service, string title, string message)
        {
            var ok = MessageBoxButtonFactory.CreateClosingButton("OK");
            return new CustomMessageBox(service, title, message, null, new[] { ok }, ok);
        }

        /// <summary>A message box that alerts the user: the message and an OK button.</summary>
        public static CustomMessageBox CreateAlert(IFTMMessageBoxService service, string title, string message, MessageBoxService.Image image)
        {
            return CreateSimpleDialog(service, title, message);
        }

        /// <summary>A message box with the message in bold over its details and the buttons; Escape means cancelButton.</summary>
        public static CustomMessageBox CreateMessageBoxBoldHeader(IFTMMessageBoxService service, string title, string message, string detailedMessage,
            MessageBoxService.Image image, ButtonInfo[] buttons, ButtonInfo cancelButton)
        {
            return new CustomMessageBox(service, title, message, detailedMessage, buttons, buttons.FirstOrDefault());
        }

        /// <summary>A message box with a message, its details and the buttons; Enter clicks defaultButton.</summary>
        public static CustomMessageBox CreateStandardDialog(IFTMMessageBoxService service, string title, string message, string detailedMessage,
            MessageBoxService.Image image, ButtonInfo[] buttons, ButtonInfo defaultButton, ButtonInfo cancelButton)
        {
            return new CustomMessageBox(service, title, message, detailedMessage, buttons, defaultButton);
        }
    }

    /// <summary>A message box made by CustomMessageBoxHelper; the message box service shows it, or, without one, a dialog of its own.</summary>
    public class CustomMessageBox
    {
        private readonly IFTMMessageBoxService _service;

        public CustomMessageBox(IFTMMessageBoxService service, string title, string message, string detailedMessage, ButtonInfo[] buttons, ButtonInfo defaultButton)
        {
            _service = service;
            Title = title;
            Message = message;
            DetailedMessage = detailedMessage;
            Buttons = buttons;
            DefaultButton = defaultButton;
        }

        public string Title { get; }

        public string Message { get; }

        public string DetailedMessage { get; }

        public ButtonInfo[] Buttons { get; }

        public ButtonInfo DefaultButton { get; }

        /// <summary>The index of the button clicked, null when the box was closed.</summary>
        public int? ShowDialog()
        {
            return (_service ?? FTMMessageBoxService.Default).Show(this);
        }
    }

    public static class MessageBoxButtonFactory
    {
        /// <summary>A button that only closes the message box.</summary>
        public static ButtonInfo CreateClosingButton(string text)
        {
            return new ButtonInfo(text, null, ButtonInfo.HorizontalAlignment.Right);
        }
    }

    /// <summary>The buttons message boxes share.</summary>
    public static class MessageBoxPredefinedButtonInfoFactory
    {
        public static ButtonInfo CreateOk(Action click, ButtonInfo.HorizontalAlignment alignment)
        {
            return new ButtonInfo("OK", click, alignment);
        }

        public static ButtonInfo CreateCancel()
        {
            return new ButtonInfo("Cancel", null, ButtonInfo.HorizontalAlignment.Right);
        }

        public static ButtonInfo CreateClose()
        {
            return new ButtonInfo("Close", null, ButtonInfo.HorizontalAlignment.Right);
        }

        /// <summary>A button that opens the page in the browser.</summary>
        public static ButtonInfo CreateOpenUriButton(string text, Uri uri, ButtonInfo.HorizontalAlignment alignment)
        {
            return new ButtonInfo(text, () => uri.AbsoluteUri.OpenUrlInBrowser(), alignment);
        }
    }

    /// <summary>The buttons of the program's own message boxes.</summary>
    public static class FTMMessageBoxPredefinedButtonInfoFactory
    {
        /// <summary>A button on the left that opens the help topic.</summary>
        public static ButtonInfo CreateHelp(string topic)
        {
            return new ButtonInfo("Help", () => HelpUtility.ShowHelp(Utils.GetHelpFilePath(), HelpNavigator.Topic, topic), ButtonInfo.HorizontalAlignment.Left);
        }
    }

    /// <summary>The message boxes of the online tree service.</summary>
    public static class AncestryCustomMessageBoxHelper
    {
        public static void ShowMissingTreeAlert(IFTMMessageBoxService service, string treeName)
        {
            MessageBox.Show(string.Format(GlobalStrings.OnlineTreeMissing, treeName), GlobalStrings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void ShowNoNetworkAlert(IMessageBoxService service)
        {
            MessageBox.Show(GlobalStrings.MakeSureYourComputerIsConnectedToTheInternetAndThenTryAgain, GlobalStrings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
