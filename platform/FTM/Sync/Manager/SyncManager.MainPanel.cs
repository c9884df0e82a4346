using System;
using FTM.Shared.Services;
using WebServiceProxies.API3.ServiceProvider;

namespace FTM.Sync.Manager
{
    /// <summary>The sync manager as the service that runs the syncs of the open tree: the main panel follows them.</summary>
    public partial class SyncManager : IWorkingSyncService
    {
        private bool _syncIsInProgress;
        private volatile DownloadFullTreeServiceProvider _runningDownload;

        public event Action OnSyncBegin;

        public event Action OnSyncEnd;

        /// <summary>A sync runs; setting it raises OnSyncBegin or OnSyncEnd.</summary>
        public bool SyncIsInProgress
        {
            get { return _syncIsInProgress; }
            set
            {
                if (_syncIsInProgress == value)
                    return;
                _syncIsInProgress = value;
                (value ? OnSyncBegin : OnSyncEnd)?.Invoke();
            }
        }

        public bool IsWorking => SyncIsInProgress;

        public int GetPersonFtmId(string personId)
        {
            return GetFtmId("Person", personId);
        }

        /// <summary>Stops the download of an online tree that runs.</summary>
        public void CancelSync()
        {
            _runningDownload?.Cancel();
        }
    }
}
