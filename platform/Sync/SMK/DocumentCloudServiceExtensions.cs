/*
 * Overwrites the open tree's SQLite database with a cloud document's tree. The tree file is first
 * downloaded to a temporary file through a new download service. It is then copied into the live
 * connection with SQLite's backup. The temporary file is deleted whether or not these steps
 * succeed.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FTM.Data.DB;
using FTM.Data.DB.SQLite;
using FTM.Data.DF.Utils;
using Sync.SMK.Services;

namespace Sync.SMK
{
    public static class DocumentCloudServiceExtensions
    {
        /// <summary>Replaces the whole content of the open tree file with the document's tree file in the cloud store.</summary>
        public static async Task DownloadDatabase(this IDocumentCloudService document, DatabaseManager database, CancellationToken cancellationToken = default(CancellationToken))
        {
            string file = Path.GetTempFileName();
            try
            {
                // The service is made by a new aggregator of its own, so listeners of any other
                // aggregator instance hear nothing of this download.
                var download = new TreeDownloadAggregatorService().CreateDownloadService(document, file, null, null, false);
                using (cancellationToken.Register(download.Cancel))
                {
                    await download.DownloadAsync(true).ConfigureAwait(false);
                }

                var storage = (SQLiteStorageProviderNext)database.SyncManager;
                using (var source = ConnectionGenerator.Open(file, true))
                {
                    lock (storage.SyncRoot)
                    {
                        // The copy runs while the storage's SyncRoot is held, so code locking the
                        // same root waits; -1 copies all pages in one step.
                        source.BackupDatabase(storage.Connection, "main", "main", -1, null, 0);
                    }
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
