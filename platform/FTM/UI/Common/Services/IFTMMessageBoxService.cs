using FTM.Shared.Services;

namespace FTM.UI.Common.Services
{
    /// <summary>The program's message boxes.</summary>
    public interface IFTMMessageBoxService : IMessageBoxService
    {
        /// <summary>Shows the message box: the index of the button clicked, null when it was closed.</summary>
        int? Show(CustomMessageBoxes.CustomMessageBox box);
    }
}
