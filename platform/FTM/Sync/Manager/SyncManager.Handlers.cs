using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using FTM.Data.DF.Sync.DataObjects;
using FTM.Services;
using FTM.Shared;
using FTM.Sync.Data;
using Sync.ATM3;
using Sync.ATM3.Model;
using WebServiceProxies.API3;
using WebServiceProxies.API3.ServiceProvider;

namespace FTM.Sync.Manager
{
    public partial class SyncManager
    {
        /// <summary>
        /// Unlinks the open tree from its online tree: this machine's records of the link (online and in
        /// SyncProjects), the tree's sync tables and its mappings database go; the online tree stays.
        /// </summary>
        public bool UnlinkOpenTree()
        {
            var state = GetCurrentState();
            if (_database == null || state == null)
                return false;
            UnlinkTree(new MemberTreeAttributes { TreeId = state.TreeId }, true, false, false, false);
            lock (_database.SyncRoot)
                DropSyncTables(_database.Connection);
            string mappings = FileUtils.GetSyncMappingsDbFilePath(_database.FileName);
            if (File.Exists(mappings))
                File.Delete(mappings);
            OnTreeChanged(null);
            return true;
        }

        private static void DropSyncTables(SQLiteConnection connection)
        {
            var tables = new List<string>();
            using (var command = new SQLiteCommand("SELECT name FROM sqlite_master WHERE type = 'table' AND name LIKE 'Sync$_%' ESCAPE '$'", connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                    tables.Add(reader.GetString(0));
            }

            foreach (var table in tables)
            {
                using (var command = new SQLiteCommand("DROP TABLE \"" + table + "\"", connection))
                    command.ExecuteNonQuery();
            }
        }

        /// <summary>A media file of the upload of the open tree could not be uploaded.</summary>
        private void OnMediaFailed(Project project, MediaUploaded media, Exception error)
        {
            if (_database != null && Guid.TryParse(project?.Id, out Guid id) && id == _ftmId && media.Id != 0)
                RecordFailedMedia(media, error);
        }

        /// <summary>Lists a media file of the open tree that could not be uploaded (one row a media file, keyed by its ID) with its tries.</summary>
        private void RecordFailedMedia(MediaUploaded media, Exception error)
        {
            _database.CreateTables();
            string status = (error is FileNotFoundException ? MediaStatus.NotFound : MediaStatus.ErrorUploading).ToString();
            Execute("INSERT OR IGNORE INTO Sync_Media (ID, FtmMediaID, Status) VALUES (@p0, @p0, @p1)", (long)media.Id, status);
            Execute("UPDATE Sync_Media SET Path = @p0, Status = @p1, Attempts = Attempts + 1, LastAttemptDate = @p2 WHERE ID = @p3",
                media.Path, status, DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture), (long)media.Id);
        }

        /// <summary>Sends the queued media files to the open tree's online tree: each sent one leaves the list, one that fails again stays on it; then tells that the media are done.</summary>
        private void SendQueuedMedia(IEnumerable<MediaEntity> items)
        {
            long treeId = GetCurrentState()?.TreeId ?? 0;
            var queued = items.Where(m => m.FtmMediaId > 0 && string.IsNullOrEmpty(m.DownloadUrl)).ToList();
            foreach (var item in queued)
            {
                var media = new MediaUploaded((int)item.FtmMediaId.Value, item.Path, null);
                var error = API3MediaFilesUploader.Upload(media, null, 1);
                if (error == null && treeId != 0)
                {
                    var request = new API3UpdateContainerRequest
                    {
                        Container = new Container { Media = new List<Media> { new Media { Gid = GidHelper.Create(media.Id.ToString(), GidHelper.MediaType, treeId), MediaId = media.AmtId, Title = Path.GetFileName(media.Path), Us = EntityBase.UsEnum.Add } } }
                    };
                    var response = new UpdateContainerProvider(request).SendRequest();
                    if (response?.AddMediaResponse?.ErrorCode == 0 && response.AddMediaResponse.Errors?.Any() != true)
                    {
                        ImportMapping("Media", media.Id, media.AmtId);
                        Execute("DELETE FROM Sync_Media WHERE ID = @p0", item.Id);
                        continue;
                    }

                    error = new WebServiceProxies.API3.Exception.API3ResponseException(response);
                }

                RecordFailedMedia(media, error ?? new InvalidOperationException("The tree is not linked."));
            }

            if (queued.Count > 0)
                OnSyncMediaProgress(true, 0, queued.Count);
        }
    }
}
