using System;

namespace FTM.Shared
{
    /// <summary>The state of a sync between a tree file and its online copy.</summary>
    public class FtmSyncState
    {
        public bool IsSyncing { get; set; }

        /// <summary>The tree file's own ID (its ProjectId).</summary>
        public Guid FtmId { get; set; }

        /// <summary>The ID of the online tree the file is linked to (0: none).</summary>
        public long TreeId { get; set; }

        public string TreeName { get; set; }

        /// <summary>The ID of this link between the file and the online tree.</summary>
        public Guid SyncId { get; set; }

        /// <summary>The file the download writes (removed when the download fails).</summary>
        public string DownloadFile { get; set; }

        public string FtmFilePath { get; set; }

        public string ProjectFile { get; set; }

        /// <summary>The dates (UTC) of the sync; the Unix epoch stands for "never".</summary>
        public DateTime SyncStart { get; set; } = Epoch;
        public DateTime SyncEnd { get; set; } = Epoch;
        public DateTime LastSync { get; set; } = Epoch;

        /// <summary>When the online tree was last changed, as the last sync saw it.</summary>
        public DateTime TreeModified { get; set; } = Epoch;

        public SyncType TaskType { get; set; } = SyncType.UserStarted;

        public SyncStatus Status { get; set; } = new SyncStatus();

        public HintsSyncState HintsSyncState { get; set; }

        /// <summary>Status.State as a number.</summary>
        [Newtonsoft.Json.JsonIgnore]
        public int State => (int)(Status?.State ?? SyncState.None);

        public static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    }

    /// <summary>What started a sync.</summary>
    public enum SyncType
    {
        UserStarted,
        TreeShare,
        InitialDownload,
        InitialUpload,
        UploadTree,
        ExplicitUpload,
        ExplicitDownload,
        Syncronize,
        CheckForChanges,
        FileUpload,
        FileBackUp,
        /// <summary>The online tree list was synced.</summary>
        Tree,
        Upload,
        BulkUpload
    }

    /// <summary>Where a sync has got to.</summary>
    public enum SyncState
    {
        None,
        Working,
        Downloading,
        Downloaded,
        Completed,
        Aborted,
        Success
    }

    /// <summary>Where a sync has got to, and how far (percent).</summary>
    public class SyncStatus
    {
        /// <summary>The ID of the online tree the status is of.</summary>
        public long TreeId { get; set; }

        public SyncState State { get; set; }
        public int Progress { get; set; }
    }

    /// <summary>Where the fetching of the online hints of a linked tree has got to.</summary>
    public enum HintsSyncState
    {
        Idle,
        PendingDescription,
        Completed
    }
}
