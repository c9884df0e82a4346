namespace FTM.Services
{
    /// <summary>The online service's media transfer (the sync manager is given it to move media files).</summary>
    public interface ITransferService
    {
    }
}
