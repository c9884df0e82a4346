using System.Collections.Generic;
using System.Data.SQLite;
using FTM.Data.DF.Utils;
using FTM.Shared;
using FTM.Shared.Services;

namespace FTM.Sync.Manager
{
    /// <summary>Syncs the open tree with its online copy, one sync at a time.</summary>
    public class SyncManager : ISyncService
    {
        private FtmSyncState _currentState;

        public FtmSyncState GetCurrentState(bool refresh = true)
        {
            return _currentState;
        }

        /// <summary>Drops the sync tables (Sync_*) of a tree file that is not open, unlinking it from its online copy.</summary>
        public static void RemoveSyncTables(string treeFile)
        {
            using (var connection = ConnectionGenerator.Open(treeFile, false))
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
        }
    }
}
