using System.Data.SQLite;
using FTM.Data.DB.SQLite;
using FTM.Data.DF.Utils;

namespace FTM.Data.DB
{
    /// <summary>The parts of an open tree file that other layers keep in it: the sync tables, the sticky notes and the dynamic filters.</summary>
    public sealed class DatabaseManager
    {
        private readonly SQLiteStorageProviderNext _storage;

        internal DatabaseManager(SQLiteStorageProviderNext storage)
        {
            _storage = storage;
        }

        /// <summary>The tree file whose Sync_* tables hold its link to its online copy.</summary>
        public IFtmFileDatabase SyncManager => _storage;

        public StickyNoteProvider GetStickyNoteProvider() => new StickyNoteProvider(this);

        public DynamicFilterProvider GetDynamicFilterProvider() => new DynamicFilterProvider(this);

        public CloudMediaProvider GetCloudMediaProvider() => new CloudMediaProvider(this);

        private void ExecuteIfTableExists(string table, string sql)
        {
            lock (_storage.SyncRoot)
            {
                if (!_storage.Connection.IsTableExist(table, false))
                    return;
                using (var command = new SQLiteCommand(sql, _storage.Connection))
                    command.ExecuteNonQuery();
            }
        }

        /// <summary>The sticky notes on the tree's records (table StickyNote, kept by trees that have notes).</summary>
        public sealed class StickyNoteProvider
        {
            private readonly DatabaseManager _manager;

            internal StickyNoteProvider(DatabaseManager manager)
            {
                _manager = manager;
            }

            /// <summary>Deletes every sticky note of the tree.</summary>
            public void ClearTableIfExists() => _manager.ExecuteIfTableExists("StickyNote", "DELETE FROM StickyNote");
        }

        /// <summary>
        /// The saved person filters: each keeps the people it matched when last worked out (table
        /// DynamicFilterResult), and is worked out again when it has none there.
        /// </summary>
        public sealed class DynamicFilterProvider
        {
            private readonly DatabaseManager _manager;

            internal DynamicFilterProvider(DatabaseManager manager)
            {
                _manager = manager;
            }

            /// <summary>Drops what every filter matched, so each is worked out again on its next use.</summary>
            public void InvalidateAllFilters() => _manager.ExecuteIfTableExists("DynamicFilterResult", "DELETE FROM DynamicFilterResult");
        }
    }
}
