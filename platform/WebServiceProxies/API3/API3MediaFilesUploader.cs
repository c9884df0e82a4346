using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FTM.Sync.Data;

namespace WebServiceProxies.API3
{
    /// <summary>Uploads the media files of a tree to the online service (before the tree is made), several at a time.</summary>
    public class API3MediaFilesUploader : FTM.Services.ITransferService
    {
        private static readonly string[] Supported = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".tiff", ".pdf", ".txt", ".rtf", ".doc", ".docx", ".mp3", ".wav", ".mp4", ".avi", ".mov" };

        public static API3MediaFilesUploader Instance { get; } = new API3MediaFilesUploader();

        /// <summary>The media files of the upload that runs.</summary>
        public int MediaToUploadCout { get; protected set; }

        /// <summary>Raised after each file (from the worker tasks) with the number done so far.</summary>
        public event Action<int> MediaFileProcessed;

        /// <summary>Raised (from the worker tasks) for each file of the project's upload that could not be uploaded, with the error.</summary>
        public event Action<Project, MediaUploaded, System.Exception> MediaFailed;

        protected void OnMediaFileProcessed(int processedCount)
        {
            MediaFileProcessed?.Invoke(processedCount);
        }

        /// <summary>
        /// Uploads the files: successMedias gets each uploaded file's online ID by its media ID, failedMediaIDs
        /// the media ID and error of each file that could not be uploaded (after maxFailCount tries);
        /// unsupported is told of each file of a kind the service does not take.
        /// </summary>
        public void ProcessUploadMediaToAncestry(ref Project project, List<MediaUploaded> mediaToUpload, List<Tuple<int, System.Exception>> failedMediaIDs,
            Dictionary<string, string> successMedias, Action<int> unsupported, int maxTaskCount, int maxFailCount, CancellationToken cancellationToken = default(CancellationToken))
        {
            MediaToUploadCout = mediaToUpload?.Count ?? 0;
            if (MediaToUploadCout == 0)
                return;
            var queue = new Queue<MediaUploaded>(mediaToUpload);
            var owner = project;
            int done = 0;
            var workers = Enumerable.Range(0, Math.Max(1, Math.Min(maxTaskCount, mediaToUpload.Count))).Select(_ => Task.Run(() =>
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    MediaUploaded media;
                    lock (queue)
                    {
                        if (queue.Count == 0)
                            return;
                        media = queue.Dequeue();
                    }
                    var error = Upload(media, unsupported, Math.Max(1, maxFailCount));
                    int processed;
                    lock (queue)
                    {
                        if (error == null)
                            successMedias[media.Id.ToString()] = media.AmtId;
                        else
                            failedMediaIDs.Add(Tuple.Create(media.Id, error));
                        processed = ++done;
                    }
                    if (error != null)
                        MediaFailed?.Invoke(owner, media, error);
                    OnMediaFileProcessed(processed);
                }
            })).ToArray();
            Task.WaitAll(workers);
        }

        internal static System.Exception Upload(MediaUploaded media, Action<int> unsupported, int tries)
        {
            if (!File.Exists(media.Path))
                return new FileNotFoundException("The media file is missing.", media.Path);
            if (!Supported.Contains(Path.GetExtension(media.Path).ToLowerInvariant()))
            {
                unsupported?.Invoke(media.Id);
                return new NotSupportedException("The online tree does not take files of this kind: " + media.Path);
            }
            System.Exception error = null;
            for (int i = 0; i < tries; i++)
            {
                try
                {
                    media.AmtId = OnlineTreeStore.UploadMedia(media.Path);
                    return null;
                }
                catch (System.Exception ex)
                {
                    error = ex;
                }
            }
            return error;
        }
    }
}
