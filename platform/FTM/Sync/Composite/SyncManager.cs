using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FTM.Services;
using FTM.Sync.Shared;
using WebServiceProxies;

namespace FTM.Sync.Composite
{
    /// <summary>The sync manager the program runs: the sync of the open tree and the queue of media files to fetch from the online tree.</summary>
    public class SyncManager : Manager.SyncManager
    {
        private readonly ConcurrentQueue<MediaDownloadInfo> _mediaQueue = new ConcurrentQueue<MediaDownloadInfo>();
        private Task _mediaWorker = Task.CompletedTask;
        private int _mediaTotal;

        /// <summary>Where the online service is.</summary>
        public ILocatorService LocatorService { get; set; }

        /// <summary>Queues media files to fetch into the tree's media folder; startNow starts fetching them unless that runs already.</summary>
        public void AddMediaToDownload(List<MediaDownloadInfo> items, bool startNow)
        {
            foreach (var item in items)
                _mediaQueue.Enqueue(item);
            Interlocked.Add(ref _mediaTotal, items.Count);
            lock (_mediaQueue)
            {
                if (startNow && _mediaWorker.IsCompleted)
                    _mediaWorker = Task.Run(() => DownloadMedia());
            }
        }

        private void DownloadMedia()
        {
            MediaDownloadInfo item;
            while (_mediaQueue.TryDequeue(out item))
            {
                try
                {
                    string source = Path.Combine(OnlineTreeStore.MediaFolder(item.TreeId), item.FileName);
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(item.TargetPath)));
                    File.Copy(source, item.TargetPath, true);
                }
                catch (System.Exception ex)
                {
                    SyncLog.AddLogEntry(ex, "Media download failed: " + item.FileName);
                }

                int total = _mediaTotal;
                if (_mediaQueue.IsEmpty)
                    Interlocked.Add(ref _mediaTotal, -total);
                OnSyncMediaProgress(false, _mediaQueue.Count, total);
            }
        }
    }
}
