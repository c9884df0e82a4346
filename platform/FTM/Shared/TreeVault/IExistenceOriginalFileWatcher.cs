using System;

namespace FTM.Shared.TreeVault
{
    /// <summary>Where the local tree file that a cloud backup was made from (its original) stands (the callers' several spellings name the same values).</summary>
    public enum OriginalFileStatus
    {
        /// <summary>The open tree has no cloud backup.</summary>
        NotLinked,
        /// <summary>The original file is on this computer.</summary>
        FileExist,
        Present = FileExist,
        Available = FileExist,
        FtmFile = FileExist,
        /// <summary>The original file is gone (moved, deleted, or the open tree is only a copy of the backup).</summary>
        FileNotExist,
        AbruptlyRemoved = FileNotExist,
        BackupFile = FileNotExist
    }

    /// <summary>Watches whether the original local file of the open tree's cloud backup is still there.</summary>
    public interface IExistenceOriginalFileWatcher
    {
        OriginalFileStatus OriginalFileStatus { get; }

        string OriginalFilePath { get; }

        /// <summary>The cloud document's id (empty when not linked).</summary>
        string OriginalFileSyncId { get; }

        /// <summary>The document's version that the original file holds.</summary>
        string OriginalFileVersion { get; }

        /// <summary>The first link of the open tree to its backup is being made.</summary>
        bool IsFirstConnectingInProcess { get; }

        event EventHandler<OriginalFileStatus> OriginalFileStatusChanged;

        event EventHandler<bool> IsFirstConnectingInProcessChanged;

        /// <summary>Looks for the original file now rather than at the next check.</summary>
        void CheckExistenceImmediately();
    }
}
