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

        public bool IsMediaAllowed => Setting("TreeVaultMediaAllowed") == "1";

        /// <summary>A job with changes of the tree is still to be merged into its backup.</summary>
        public bool HasChanges => !string.IsNullOrEmpty(_db.Scalar("SELECT TreeVaultPendingJobID FROM Versions LIMIT 1") as string);

        public event EventHandler<bool> HasChangesChanged;

        public bool IsMediaUploadedToTreeVault => Setting("TreeVaultMediaUploaded") == "1";

        /// <summary>The store's data about the media goes up with the tree itself.</summary>
        public bool IsServiceMediaUploaded => SyncId != Guid.Empty;

        /// <summary>Forgets what the account allowed, so the next backup asks again.</summary>
        public void ResetIsMediaAllowed() => _db.Settings["TreeVaultMediaAllowed"] = null;

        public void SetLink(Guid syncId, string version)
        {
            var values = new (string, object)[] { ("TreeVaultSyncID", syncId == Guid.Empty ? null : syncId.ToString()), ("VersionMergedToTreeVault", version) };
            var id = _db.Scalar("SELECT ID FROM Versions LIMIT 1");
            if (id == null)
                _db.Insert("Versions", values);
            else
                _db.Update("Versions", Convert.ToInt64(id), values);
        }

        private string Setting(string name) => _db.Scalar("SELECT StringValue FROM Setting WHERE Name = @p0", name) as string;
    }
}
