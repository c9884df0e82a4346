// Stand-in for the cloud backup store's client (a server): how a download ended.
namespace Sync.SMK.Services
{
    public class TreeVaultDownloadArgs
    {
        /// <summary>The files were all written (false when cancelled or failed).</summary>
        public bool IsSuccessfull { get; set; }
    }
}
