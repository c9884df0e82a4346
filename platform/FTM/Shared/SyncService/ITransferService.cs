namespace FTM.Shared.SyncService
{
    /// <summary>The program's transfer of media files with the online tree service; an upload is given it to hand on.</summary>
    public interface ITransferService
    {
    }
}
