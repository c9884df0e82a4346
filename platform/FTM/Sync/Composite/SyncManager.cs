using System;
using System.Data.SQLite;
using FTM.Data.DB;
using FTM.Data.DB.SQLite;
using FTM.Data.DF.Utils;
using FTM.Shared;
using FTM.Shared.Services;

namespace FTM.Sync.Composite
{
    /// <summary>The sync state of one tree file, read from the file's Sync_State table (none when the tree is not linked).</summary>
    public class SyncManager : ISyncService
    {
        private SQLiteStorageProviderNext _database;
        private Guid _ftmId;
        private FtmSyncState _state;

        /// <summary>Takes the open tree file of that ID; loadOnDemand leaves reading its state to the first GetCurrentState.</summary>
        public void OpenDatabase(IFtmFileDatabase database, Guid ftmId, bool loadOnDemand)
        {
            _database = (SQLiteStorageProviderNext)database;
            _ftmId = ftmId;
            _state = loadOnDemand ? null : ReadState();
        }

        public void CloseDatabase()
        {
            _database = null;
            _state = null;
        }

        public FtmSyncState GetCurrentState(bool refresh = true)
        {
            if (refresh || _state == null)
                _state = ReadState();
            return _state;
        }

        private FtmSyncState ReadState()
        {
            if (_database == null || !_database.IsOpen)
                return null;
            lock (_database.SyncRoot)
            {
                if (!_database.Connection.IsTableExist("Sync_State", false))
                    return null;
                using (var command = new SQLiteCommand("SELECT TreeId FROM Sync_State LIMIT 1", _database.Connection))
                {
                    object treeId = command.ExecuteScalar();
                    return treeId == null || treeId is DBNull ? null : new FtmSyncState { FtmId = _ftmId, TreeId = Convert.ToInt64(treeId) };
                }
            }
        }
    }
}
