using FTM.Shared.Services;
using FTM.Sync.Shared;

namespace FTM.Sync.Manager
{
    /// <summary>Syncs the open tree with its online copy, one sync at a time.</summary>
    public class SyncManager : ISyncService
    {
        private FtmSyncState _currentState;

        public FtmSyncState GetCurrentState()
        {
            return _currentState;
        }
    }
}
