// Stand-in for the cloud backup store's client (a server): the room left in an account.
namespace Sync.SMK.FTMCloud.Model
{
    public static class UserSizeResponseExtensions
    {
        /// <summary>Kilobytes left (null when the capacity is not known).</summary>
        public static long? GetFreeSize(this UserSizeResponse size)
        {
            return size.MaxSizeAvailable - ((long)(size.DocumentsDBSize ?? 0) + (size.DocumentsMediaSize ?? 0) + (size.AlbumWalkMediaSize ?? 0));
        }
    }
}
