// Stand-in for the cloud store's media gallery (a server): the files of the "Gallery" folder of the
// signed-in user's folder in the store (see CloudSyncService); a file's name is its id, its name
// without extension its caption, and the text of a "<file>.txt" beside it its description.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Handlers;
using System.Threading;
using System.Threading.Tasks;
using Sync.SMK.Services.GeneralClient;

namespace Sync.SMK.FTMCloud
{
    public class AlbumWalkGalleryService : IAlbumWalkGalleryCloudService
    {
        private static string GalleryFolder => Path.Combine(CloudSyncService.UserFolder, "Gallery");

        public Task<List<AlbumWalkMedia>> GetAlbumWalkMediaAsync(CancellationToken token)
        {
            return Task.Run(() =>
            {
                if (string.IsNullOrEmpty(CloudSyncService.UserName) || !Directory.Exists(GalleryFolder))
                    return new List<AlbumWalkMedia>();
                return Directory.GetFiles(GalleryFolder)
                    .Where(f => !f.EndsWith(".txt", StringComparison.OrdinalIgnoreCase))
                    .OrderBy(f => f)
                    .Select(f => new AlbumWalkMedia
                    {
                        MediaId = Path.GetFileName(f),
                        Filename = Path.GetFileName(f),
                        Caption = Path.GetFileNameWithoutExtension(f),
                        Description = File.Exists(f + ".txt") ? File.ReadAllText(f + ".txt") : string.Empty
                    }).ToList();
            }, token);
        }

        public async Task DownloadAlbumWalkMediaAsync(string mediaId, string size, Stream destination, IProgress<HttpProgressEventArgs> progress, CancellationToken token)
        {
            string file = Path.Combine(GalleryFolder, Path.GetFileName(mediaId ?? string.Empty));
            if (string.IsNullOrEmpty(CloudSyncService.UserName) || !File.Exists(file))
                throw new HttpServiceException("The gallery has no media " + mediaId);
            using (var source = File.OpenRead(file))
            {
                var buffer = new byte[81920];
                long done = 0;
                int read;
                while ((read = await source.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                {
                    await destination.WriteAsync(buffer, 0, read, token);
                    done += read;
                    progress?.Report(new HttpProgressEventArgs((int) (done * 100 / Math.Max(1, source.Length)), null, done, source.Length));
                }
            }
        }
    }
}
