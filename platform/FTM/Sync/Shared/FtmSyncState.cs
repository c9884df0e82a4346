namespace FTM.Sync.Shared
{
    /// <summary>The state of a sync between a tree file and its online copy.</summary>
    public class FtmSyncState
    {
        public bool IsSyncing { get; set; }
    }
}
