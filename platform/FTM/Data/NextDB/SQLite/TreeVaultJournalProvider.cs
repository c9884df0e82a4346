using System;
using FTM.Data.DF.DataObjectProvider.Journal;

namespace FTM.Data.NextDB.SQLite
{
    /// <summary>The tree's record of its cloud backup: the Versions row and the tree's settings.</summary>
    internal sealed class TreeVaultJournalProvider : ITreeVaultJournalProvider
    {
        private readonly SQLiteDatabaseNext _db;

        public TreeVaultJournalProvider(SQLiteDatabaseNext db)
        {
            _db = db;
        }

        public Guid SyncId => Guid.TryParse(_db.Scalar("SELECT TreeVaultSyncID FROM Versions LIMIT 1") as string, out var id) ? id : Guid.Empty;

        public bool? IsMediaAllowed => _db.Scalar("SELECT StringValue FROM Setting WHERE Name = @p0", "TreeVaultMediaAllowed") is string value ? value == "1" : (bool?)null;
    }
}
