using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http.Handlers;
using System.Threading;
using System.Threading.Tasks;

namespace Sync.SMK
{
    /// <summary>The media gallery of the signed-in user in the cloud store.</summary>
    public interface IAlbumWalkGalleryCloudService
    {
        Task<List<AlbumWalkMedia>> GetAlbumWalkMediaAsync(CancellationToken token);

        /// <summary>Writes the media (its original when size is null) to destination, reporting the progress.</summary>
        Task DownloadAlbumWalkMediaAsync(string mediaId, string size, Stream destination, IProgress<HttpProgressEventArgs> progress, CancellationToken token);
    }

    /// <summary>One media of the gallery.</summary>
    public class AlbumWalkMedia
    {
        public string MediaId { get; set; }

        public string Filename { get; set; }

        public string Caption { get; set; }

        public string Description { get; set; }
    }
}
