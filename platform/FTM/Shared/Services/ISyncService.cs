namespace FTM.Shared.Services
{
    /// <summary>The service that syncs the open tree with its online copy.</summary>
    public interface ISyncService
    {
        /// <summary>The state of the sync that runs now, or null when none runs; refresh reads it again rather than giving the one last read.</summary>
        FtmSyncState GetCurrentState(bool refresh = true);

        /// <summary>The online tree's attributes (null when it cannot be read); refresh reads them from the service again.</summary>
        FTM.Services.MemberTreeAttributes GetTreeAttributes(long treeId, bool refresh);
    }
}
