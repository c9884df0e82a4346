namespace MyFamily.Shared
{
    /// <summary>The tree's cloud backup options, kept in the tree file.</summary>
    public interface ITreeVaultSettings
    {
        /// <summary>Changes are backed up as they are made; null when the user has not chosen yet.</summary>
        bool? TreeVaultAutoBackup { get; set; }

        /// <summary>The media are backed up with the tree; null when the user has not chosen yet.</summary>
        bool? TreeVaultIncludeMedia { get; set; }

        /// <summary>Media were ever included in the tree's backup.</summary>
        bool TreeVaultMediaStartSyncing { get; }

        /// <summary>Forgets the auto backup choice (the tree is to be backed up afresh).</summary>
        void ResetTreeVaultAutoBackup();
    }
}
