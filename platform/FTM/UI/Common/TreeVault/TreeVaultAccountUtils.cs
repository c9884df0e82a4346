using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Sync.SMK;
using Sync.SMK.FTMCloud.Model;

namespace FTM.UI.Common.TreeVault
{
    public static class TreeVaultAccountUtils
    {
        /// <summary>Whether the tree file (with its media where the plan allows media) fits in the room left in the account, and its size in kilobytes.</summary>
        public static async Task<(bool Fits, long SizeKb)> WillTreeFit(ICloudSyncService cloudSyncService, string treeFile, string mediaDirectory, CancellationToken token)
        {
            var profile = cloudSyncService?.GetUserProfileService();
            if (profile == null)
            {
                return (false, 0);
            }

            long bytes = new FileInfo(treeFile).Length;
            if (profile.IsMediaAllowed == true && Directory.Exists(mediaDirectory))
            {
                bytes += Directory.GetFiles(mediaDirectory, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length);
            }

            long sizeKb = (bytes + 1023) / 1024;
            var free = (await profile.GetUserSizeAsync(System.TimeSpan.Zero, token).ConfigureAwait(false))?.GetFreeSize();
            return (free == null || sizeKb <= free, sizeKb);
        }
    }
}
