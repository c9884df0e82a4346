namespace FTM.Shared.Services
{
    /// <summary>The service that syncs the open tree with its online copy.</summary>
    public interface ISyncService
    {
        /// <summary>The state of the sync that runs now, or null when none runs; refresh reads it again rather than giving the one last read.</summary>
        FtmSyncState GetCurrentState(bool refresh = true);

        bool SyncIsInProgress { get; }

        /// <summary>The last error of a sync (null: none).</summary>
        System.Exception GetLastError();

        /// <summary>The online tree's attributes (null when it cannot be read); refresh reads them from the service again.</summary>
        FTM.Services.MemberTreeAttributes GetTreeAttributes(long treeId, bool refresh = true);

        FTM.Sync.Shared.SyncAttributes GetSyncRecordForMachine(FTM.Services.MemberTreeAttributes tree, bool use2012Db = false, bool refresh = true);

        FTM.Data.DF.Sync.DataObjects.SyncEditLockState GetEditLockState(long treeId);

        void SetEditLockState(FTM.Data.DF.Sync.DataObjects.SyncEditLockState state);

        /// <summary>The open tree's person that the online person of that ID is (0: none).</summary>
        int GetPersonFtmId(string personId);
    }
}
