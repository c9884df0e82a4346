namespace FTM.Data.DF.DataObjectProvider.Journal
{
    /// <summary>The tree's record of its cloud backup, kept in the tree file.</summary>
    public interface ITreeVaultJournalProvider
    {
        /// <summary>Whether the account let media be backed up when the tree was last backed up (false: not known yet).</summary>
        bool IsMediaAllowed { get; }

        /// <summary>The tree has changes that its backup lacks.</summary>
        bool HasChanges { get; }

        event System.EventHandler<bool> HasChangesChanged;

        bool IsMediaUploadedToTreeVault { get; }

        bool IsServiceMediaUploaded { get; }

        void ResetIsMediaAllowed();

        /// <summary>Records the tree's backup document and the version of it the tree holds (Guid.Empty: none).</summary>
        void SetLink(System.Guid syncId, string version);

        /// <summary>The id of the tree's cloud backup document; empty when the tree has none.</summary>
        System.Guid SyncId { get; }
    }
}
