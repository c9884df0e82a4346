namespace FTM.UI.PlanModule
{
    /// <summary>
    /// Enums for describing the state of the SyncProcess
    /// </summary>
    public enum IncrementalValidateState
    {
        /// <summary>
        /// Steps of the incremental validation in the order listed, ending with CompletedSuccess.
        /// </summary>
        Begin,
        AddMediaToUpload,
        AddMediaToDownload,
        DeleteFtmMappings,
        ImportFtmChangesMappings,
        DeleteAmtMappings,
        ImportAmtChangesMappings,
        CompactDatabase,
        PullHints,
        PushHints,
        CompletedSuccess,
    }
}
