namespace FTM.Shared
{
    /// <summary>Where the check of the open tree against its online copy stands.</summary>
    public enum SyncValidateState
    {
        Valid,
        StartValidate,
        Validating,
        Inconsistent,
        SyncNeeded,
        TreeSyncing,
        SynchronizationFailed,
        Error
    }
}
