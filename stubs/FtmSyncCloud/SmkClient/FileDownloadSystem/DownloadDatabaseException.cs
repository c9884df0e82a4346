// Stand-in for the cloud backup store's client (a server): a download whose tree database could not be written.
using System;

namespace FtmSyncCloud.SmkClient.FileDownloadSystem
{
    public class DownloadDatabaseException : Exception
    {
        public DownloadDatabaseException(string jobId, Exception innerException)
            : base("The downloaded tree could not be written.", innerException)
        {
            JobId = jobId;
        }

        /// <summary>The store's id of the download job, for the error report.</summary>
        public string JobId { get; }
    }
}
