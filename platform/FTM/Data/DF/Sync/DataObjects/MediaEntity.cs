using System;

namespace FTM.Data.DF.Sync.DataObjects
{
    /// <summary>Where a media file's transfer between the tree and its online copy stands.</summary>
    public enum MediaStatus
    {
        Queued,
        ErrorUploading,
        ErrorDownloading,
        NotFound,
        Removed
    }

    /// <summary>A media file in the open tree's sync media queue (table Sync_Media).</summary>
    public class MediaEntity
    {
        public long Id { get; set; }

        /// <summary>The tree's media record (null when the file is still to come from the online tree).</summary>
        public long? FtmMediaId { get; set; }

        /// <summary>Where the online copy is (null when the file is still to go up).</summary>
        public string DownloadUrl { get; set; }

        public string Path { get; set; }

        public MediaStatus Status { get; set; }

        public int Attempts { get; set; }

        public DateTime? LastAttemptDate { get; set; }
    }
}
