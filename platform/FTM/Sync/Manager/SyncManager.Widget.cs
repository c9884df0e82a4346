/*
 * Reads and requeues rows of the open tree file's Sync_Media table, and creates the sync tables in
 * a tree file. GetFailedMedia maps every row whose Status is not Queued into MediaEntity objects.
 * RetryMediaItems writes each item back as Queued with its current Path, then passes the whole
 * list to SendQueuedMedia. Both use the shared _database connection under its SyncRoot lock.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using FTM.Data.DF.Sync.DataObjects;
using FTM.Data.DF.Utils;

namespace FTM.Sync.Manager
{
    public partial class SyncManager
    {
        /// <summary>The media of the open tree whose transfer failed (empty when none is open or none failed).</summary>
        public IList<MediaEntity> GetFailedMedia()
        {
            var failed = new List<MediaEntity>();
            // With no tree open, or a closed one, the caller gets an empty list, never null.
            if (_database == null || !_database.IsOpen)
                return failed;
            lock (_database.SyncRoot)
            {
                // A tree file without the media table yields an empty list instead of a SQL error.
                if (!_database.Connection.IsTableExist("Sync_Media", false))
                    return failed;
                using (var command = new SQLiteCommand("SELECT ID, FtmMediaID, DownloadUrl, Path, Status, Attempts, LastAttemptDate FROM Sync_Media WHERE Status <> @p0", _database.Connection))
                {
                    // Status is stored as the enum member's name, the same text RetryMediaItems
                    // writes with ToString.
                    command.Parameters.AddWithValue("@p0", MediaStatus.Queued.ToString());
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Enum.Parse throws when stored status text names no MediaStatus
                            // member, which ends the whole read.
                            failed.Add(new MediaEntity
                            {
                                Id = reader.GetInt64(0),
                                FtmMediaId = reader.IsDBNull(1) ? (long?)null : reader.GetInt64(1),
                                DownloadUrl = reader[2] as string,
                                Path = reader[3] as string,
                                Status = (MediaStatus)Enum.Parse(typeof(MediaStatus), (string)reader[4]),
                                Attempts = reader.GetInt32(5),
                                LastAttemptDate = reader.IsDBNull(6) ? (DateTime?)null : DateTime.Parse((string)reader[6], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
                            });
                        }
                    }
                }
            }
            return failed;
        }

        /// <summary>Puts the media back in the open tree's queue (with their paths as given), to be transferred again.</summary>
        public void RetryMediaItems(IList<MediaEntity> items)
        {
            foreach (var media in items)
            {
                // Execute binds the values to @p0, @p1 and @p2 in order, and does nothing when no
                // tree is open.
                Execute("UPDATE Sync_Media SET Status = @p0, Path = @p1 WHERE ID = @p2", MediaStatus.Queued.ToString(), media.Path, media.Id);
                // The in-memory items are updated too, so the list passed on matches the rows.
                media.Status = MediaStatus.Queued;
            }
            SendQueuedMedia(items);
        }
    }

    public static class SyncTables
    {
        /// <summary>Adds the tables the sync layer keeps in a tree file (its link, settings and media queue) where missing.</summary>
        public static void CreateTables(this FTM.Data.DB.IFtmFileDatabase database)
        {
            var storage = (FTM.Data.DB.SQLite.SQLiteStorageProviderNext)database;
            // IF NOT EXISTS leaves existing tables unaltered, so a Sync_State without a State
            // column keeps lacking it until SetSyncState adds it.
            lock (storage.SyncRoot)
            using (var command = new SQLiteCommand("CREATE TABLE IF NOT EXISTS Sync_State (TreeName TEXT, TreeId INTEGER, State TEXT); "
                + "CREATE TABLE IF NOT EXISTS Sync_Setting (Value TEXT); "
                + "CREATE TABLE IF NOT EXISTS Sync_Media (ID INTEGER PRIMARY KEY, FtmMediaID INTEGER, DownloadUrl TEXT, Path TEXT, Status TEXT NOT NULL, "
                + "Attempts INTEGER NOT NULL DEFAULT 0, LastAttemptDate TEXT)", storage.Connection))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
