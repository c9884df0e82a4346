// Stand-in for the cloud backup store's client (a server): the answers about a document and the account's storage.
namespace Sync.SMK.FTMCloud.Model
{
    public class DocumentStatusResponse
    {
        public bool Exists { get; set; }

        public bool DatabaseAlreadyUploaded { get; set; }
    }

    public class SyncStatusResponse
    {
        /// <summary>The number of uploads of the document so far.</summary>
        public string Version { get; set; }
    }

    /// <summary>Sizes in kilobytes.</summary>
    public class UserSizeResponse
    {
        public int? MaxSizeAvailable { get; set; }

        /// <summary>The largest capacity a plan can give.</summary>
        public int? DeadLimitSize { get; set; }

        public int? DocumentsDBSize { get; set; }

        public int? DocumentsMediaSize { get; set; }

        public int? AlbumWalkMediaSize { get; set; }
    }

    /// <summary>The store's error record.</summary>
    public class Error
    {
        public enum CodeEnum
        {
            _74 = 74,
            SMK_TASK_IS_IN_PROGRESS_EXIT_EXCEPTION,
            SMK_SYNC_NOT_FOUND_BY_SYNCID,
            SMK_SERVER_NOT_ALLOWED_EXCEPTION,
            SMK_OPERATION_POSTPONED_DUE_TO_SERVER_MAINTENANCE_EXCEPTION,
            SMK_DATABASE_SIZE_EXCEEDS_LIMIT,
            REACH_TREE_MEDIA_SIZE_LIMIT,
            SERVER_UNDER_MAINTENANCE,
            SEQUELIZE_DATABASE_ERROR
        }

        public CodeEnum Code { get; set; }

        /// <summary>The store's own words for the error.</summary>
        public string _Error { get; set; }

        /// <summary>A page that tells the user more (maintenance, out-of-date client).</summary>
        public string ExplanationURL { get; set; }

        /// <summary>The store's job that failed.</summary>
        public string JobId { get; set; }
    }
}
