namespace FTM.UI.PlanModule
{
    /// <summary>
    /// Backup settings collected from the user; each Include flag adds one kind of data to the
    /// backup file.
    /// </summary>
    public interface IBackupFileView
    {
        /// <summary>
        /// Destination directory of backup file.
        /// </summary>
        string BackupDirectory { get; }

        /// <summary>
        /// Name of backup file.
        /// </summary>
        string BackupFileName { get; }

        /// <summary>
        /// Includes Linked media in the backup if true.
        /// </summary>
        bool IncludeLinkedMedia { get; }

        /// <summary>
        /// Includes Sync Reference Numbers in the backup if true.
        /// </summary>
        bool IncludeSync { get; }

        /// <summary>
        /// Includes historical facts in the backup if true.
        /// </summary>
        bool IncludeHistoricalFacts { get; }

        /// <summary>
        /// Includes web favorites in the backup if true.
        /// </summary>
        bool IncludeWebFavorites { get; }

        /// <summary>
        /// Includes sticky notes in the backup if true.
        /// </summary>
        bool IncludeStickyNotes { get; }
    }
}
