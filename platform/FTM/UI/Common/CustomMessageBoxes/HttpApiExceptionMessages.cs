using System;
using FTM.Shared;
using Sync.SMK.Services.GeneralClient;

namespace FTM.UI.Common.CustomMessageBoxes
{
    /// <summary>Tells the user that the cloud store refused a request.</summary>
    public static class HttpApiExceptionMessages
    {
        /// <summary>Shows the refusal with Learn More and OK; learnMore gets the box and the index of the button clicked.</summary>
        public static void Process(this HttpApiException exception, Action<CustomMessageBox, int> learnMore)
        {
            var more = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.LearnMore);
            var ok = MessageBoxButtonFactory.CreateClosingButton("OK");
            var box = new CustomMessageBox(null, GlobalStrings.ProductName, GlobalStrings.TreeVaultOperationFailedTitle, exception.Message, new[] { more, ok }, ok);
            int? clicked = box.ShowDialog();
            if (clicked == 0)
            {
                learnMore(box, 0);
            }
        }
    }
}
