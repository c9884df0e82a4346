namespace FTM.Shared.Helpers
{
    /// <summary>Keeps the logs of failed syncs, for error reports.</summary>
    public interface ISyncErrorLogManager
    {
    }
}
