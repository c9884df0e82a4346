// Stand-in for the online tree service's media uploader (a server): tells how many media files an upload holds and each one processed.
using System;

namespace WebServiceProxies.API3
{
    public class API3MediaFilesUploader
    {
        public static API3MediaFilesUploader Instance { get; } = new API3MediaFilesUploader();

        /// <summary>The media files of the upload that runs.</summary>
        public int MediaToUploadCout { get; protected set; }

        /// <summary>A media file was processed: the count processed so far.</summary>
        public event Action<int> MediaFileProcessed;

        protected void OnMediaFileProcessed(int processedCount)
        {
            MediaFileProcessed?.Invoke(processedCount);
        }
    }
}
