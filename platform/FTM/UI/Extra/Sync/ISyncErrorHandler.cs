namespace FTM.UI.Extra.Sync
{
    /// <summary>A sync dialog that, once it failed, tells whether to send an error report and whether to retry.</summary>
    public interface ISyncErrorHandler
    {
        bool ShouldSendErrorReport { get; set; }

        bool ShouldRetrySync { get; set; }
    }
}
