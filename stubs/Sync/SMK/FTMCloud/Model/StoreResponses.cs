// Stand-in for the cloud backup store's client (a server): the answers about a document and the account's storage.
namespace Sync.SMK.FTMCloud.Model
{
    public class DocumentStatusResponse
    {
        public bool Exists { get; set; }

        public bool? DatabaseAlreadyUploaded { get; set; }
    }

    public class SyncStatusResponse
    {
        /// <summary>The number of uploads of the document so far.</summary>
        public int Version { get; set; }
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
            _74 = 74
        }

        public CodeEnum Code { get; set; }
    }
}
