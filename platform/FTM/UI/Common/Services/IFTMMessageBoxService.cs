using FTM.Shared.Services;

namespace FTM.UI.Common.Services
{
    /// <summary>The program's message boxes.</summary>
    public interface IFTMMessageBoxService : IMessageBoxService
    {
    }
}
