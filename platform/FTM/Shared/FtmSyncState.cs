namespace FTM.Shared
{
    /// <summary>The state of a sync between a tree file and its online copy.</summary>
    public class FtmSyncState
    {
        public bool IsSyncing { get; set; }

        /// <summary>The tree file's own ID (its ProjectId).</summary>
        public System.Guid FtmId { get; set; }

        /// <summary>The ID of the online tree the file is linked to (0: none).</summary>
        public long TreeId { get; set; }
    }
}
