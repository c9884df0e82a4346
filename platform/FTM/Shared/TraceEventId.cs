namespace FTM.Shared
{
    /// <summary>The IDs of the events InstrumentationTracer records.</summary>
    public enum TraceEventId
    {
        None = 0,
        BulkUploadStarted = 100
    }
}
