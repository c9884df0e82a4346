namespace FTM.Shared.Services
{
    /// <summary>Shows messages to the user (the program's message boxes, IFTMMessageBoxService, are one).</summary>
    public interface IMessageBoxService
    {
    }
}
