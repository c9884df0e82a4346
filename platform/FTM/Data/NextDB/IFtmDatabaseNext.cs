using System;
using FTM.Data.DB;
using FTM.Data.DF.Utils;
using FTM.Data.NextDB.Managers;

namespace FTM.Data.NextDB
{
    /// <summary>The managers of a tree's tables.</summary>
    public interface IDbManagersProvider
    {
        IDbSettingsManager DbSettingsManager { get; }

        IDbPersonManager DbPersonManager { get; }

        IDbFactManager DbFactManager { get; }

        IDbRelationshipManager DbRelationshipManager { get; }

        IDbChildRelationshipManager DbChildRelationshipManager { get; }

        IDbPlaceManager DbPlaceManager { get; }

        IDbMediaFileManager DbMediaFileManager { get; }

        IDbTagManager DbTagManager { get; }

        IDbSourceManager DbSourceManager { get; }

        IDbNoteManager DbNoteManager { get; }

        /// <summary>Counts the changes that sync has taken into the tree.</summary>
        ISyncVersionManager SyncVersionManager { get; }

        bool IsPrivitized { get; }
    }

    /// <summary>An open tree file, row by row. Writes are saved at once (or at Commit inside a transaction).</summary>
    public interface IFtmDatabaseNext : IDbManagersProvider
    {
        IFtmFileDatabase Storage { get; }

        /// <summary>The tree's record of its cloud backup.</summary>
        DF.DataObjectProvider.Journal.ITreeVaultJournalProvider TreeVaultJournalJournalProvider { get; }

        string FileName { get; }

        bool IsOpen { get; }

        /// <summary>The tree's media folder (StorageProvider.GetMediaDirectory).</summary>
        string MediaDirectory { get; }

        /// <summary>A transaction; inside another one it joins it (only the outer one commits). immediate takes the write lock at once.</summary>
        IDQTransaction BeginTransaction(bool immediate = false);

        /// <summary>Nothing is held back: each write is in the file once made (or its transaction committed).</summary>
        void SaveAllChanges();

        /// <summary>Copies the whole tree, even an in-memory one, to a new file; returns that copy, open (the caller closes it).</summary>
        IFtmFileDatabase FullBackupTo(string fileName, Func<int, bool> progress);

        IMediaConsolidator CreateMediaConsolidator();

        /// <summary>Makes thumbnails, on a background thread, for the media pictures that have none.</summary>
        void GenerateAllMediaThumbnailsThreaded();

        /// <summary>Holds the background work that writes to the tree (thumbnails) until ResumeUpdateOperations.</summary>
        void SuspendUpdateOperations();

        void ResumeUpdateOperations();

        /// <summary>Closes the tree, and its storage when the provider was made to own it.</summary>
        void Close();

        /// <summary>Who is told of the errors of the tree's background work (null: nobody).</summary>
        IExceptionNotifyee GetExceptionNotifyee();

        void SetExceptionNotifyee(IExceptionNotifyee notifyee);

        /// <summary>The live filters that follow each change of the tree (null: the tree keeps none).</summary>
        IDbDynamicFilterManager DbDynamicFilterManager { get; }

        long GetLatestVersion();

        DateTime GetLatestChange();

        /// <summary>The titles of the records deleted from the tree.</summary>
        IDbDeletedManager DbDeletedManager { get; }
    }

    public interface IDbDeletedManager
    {
        /// <summary>The title kept of a deleted record of that table and ID (for a fact or citation of the sync model, the part after the person's); null when none is kept.</summary>
        string GetTitleFromDeletedItem(string id, NextDbUtil.TableID table);
    }

    /// <summary>Told of an error of the tree's background work.</summary>
    public interface IExceptionNotifyee
    {
        void Notify(Exception exception);
    }

    /// <summary>Live filters, held back during a long import.</summary>
    public interface IDbDynamicFilterManager
    {
        void PauseFiltersUpdate();

        void ResumeFiltersUpdate();
    }

    public interface ISyncVersionManager
    {
        /// <summary>The tree's sync version (the Setting SyncVersion), raised each time sync writes the tree.</summary>
        int Version { get; set; }
    }
}
