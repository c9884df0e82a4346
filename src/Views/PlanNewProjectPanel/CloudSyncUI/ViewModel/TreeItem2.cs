/*
 * Extends the tree item with download tracking and a check for a local copy. A download service
 * assigned to DownloadService feeds its start, progress and finish events into CloudSyncState and
 * DownloadProgress. Each such change is copied to the manager's selected item when that is a
 * different object for the same document. Local presence combines LastLocalFile, the subscription
 * state and an optional file watcher taken from the root work item's services. The watcher's
 * status events re-raise the path and presence properties, and Clear unhooks that handler.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using FTM.Services.Contracts.TreeVault.Model;
using FTM.Shared;
using FTM.Shared.TreeVault;
using Microsoft.Practices.CompositeUI;
using Sync.SMK;
using Sync.SMK.FTMCloud.Model;
using Sync.SMK.Services;
using Sync.SMK.Services.Common;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel
{
    public class TreeItem2: TreeItem, IProgressExtender, IProgress<(long, long, string)>, IDownloadProgress
    {
        private ITreeDownloadService _downloadService;
        private IExistenceOriginalFileWatcher _tvFileWatcher;
        public TreeItem2(IBackupManager backupManager) : base(backupManager)
        { }

        public TreeItem2(IBackupManager backupManager, WorkItem workItem, CancellationToken token) : base(backupManager, token)
        {
            // The watcher is optional. Without it, local presence falls back to a plain
            // file-exists check.
            _tvFileWatcher = workItem.RootWorkItem.Services.Get<IExistenceOriginalFileWatcher>();
            if (_tvFileWatcher != null)
            {
                _tvFileWatcher.OriginalFileStatusChanged += TvFileWatcherOriginalFileStatusChanged;
            }
                
        }

        private void TvFileWatcherOriginalFileStatusChanged(object sender, OriginalFileStatus e)
        {
            RaisePropertyChanged();
        }

        CloudItemSyncState _cloudSyncState;
        public CloudItemSyncState CloudSyncState
        {
            get => _cloudSyncState;
            set
            {
                _cloudSyncState = value;
                // Entering Downloading always restarts the progress at zero.
                if (_cloudSyncState == CloudItemSyncState.Downloading)
                    this.DownloadProgress = 0;


                RaisePropertyChanged(nameof(CloudSyncState));
                UpdateRelatedTreeItem();
            }
        }

        public string LastLocalFile { get; set; }
        public string LocalPath { get; set; }

        public bool IsExistOnLocalMachine
        {
            get 
            {
                // The cast requires the backup manager to be a NewBackupVM. With no recorded file,
                // or with an expired subscription, the tree is never shown as local.
                if (string.IsNullOrEmpty(LastLocalFile) || ((NewBackupVM)BackupManager).SubscriptionExpired)
                    return false;


                // Without a watcher the status defaults to BackupFile, which is not FtmFile.
                var originalFileExists = _tvFileWatcher?.OriginalFileStatus ?? OriginalFileStatus.BackupFile;

                try
                {
                    // LastLocalFile holds a URI, and LocalPath turns it into a disk path. Any
                    // exception here lands in the empty catch, and the watcher status read above
                    // then decides the result.
                    var path = new System.Uri(LastLocalFile).LocalPath;
                    var localFileExists = System.IO.File.Exists(path);

                    if (_tvFileWatcher == null)
                        return System.IO.File.Exists(path);


                    // The status returned below was read before this call, so a recheck started
                    // here only shows up in later reads.
                    CheckIfNeedToUpdateTVWatcherState(originalFileExists, localFileExists, path);
                }
                catch
                { }


                return originalFileExists == OriginalFileStatus.FtmFile;
            }
        }

        /// <summary>
        /// Asks the watcher to check again when its view disagrees with the disk. That happens when
        /// it reports the original file but the file is missing or its path differs, or when it
        /// reports no original file while the file exists.
        /// </summary>
        void CheckIfNeedToUpdateTVWatcherState(OriginalFileStatus originalFileExists, bool isLocalFileExists, string path)
        {
            var shouldRecheckTVWatcherState = false;
            
            if (originalFileExists == OriginalFileStatus.FtmFile)
            {
                if (!isLocalFileExists || _tvFileWatcher.OriginalFilePath != path)
                    shouldRecheckTVWatcherState = true;
            }
            else
            {
                if (isLocalFileExists)
                    shouldRecheckTVWatcherState = true;
            }

            if (shouldRecheckTVWatcherState)
                _tvFileWatcher.CheckExistenceImmediately();
        }

        double _downloadProgress;
        public double DownloadProgress
        {
            get => _downloadProgress;
            set
            {
                _downloadProgress = value;
                RaisePropertyChanged(nameof(DownloadProgress));
            }
        }
        public long TotalSteps { get; set; }
        public void OnDownloadStarted(long totalSteps)
        {
            CloudSyncState = CloudItemSyncState.Downloading;
            this.TotalSteps = totalSteps;
        }

        public void Report((long, long, string) value)
        {
            // Progress is a whole percentage: 30 of 120 steps gives (int)25.0, which is 25. A
            // current value past the total is clamped to 100.
            this.DownloadProgress = (int)(value.Item1 * 100d / value.Item2);

            if (this.DownloadProgress > 100)
            {
                this.DownloadProgress = 100;
            }

            UpdateRelatedTreeItem();
        }

        public ITreeDownloadService DownloadService
        {
            get => _downloadService;
            set
            {
                // The old service is detached before the new one is attached, so only the current
                // service feeds this item. In between, the state is resynced from the new service.
                _downloadService?.DetachDownloadEventHandlers(this);
                _downloadService = value;
                UpdateCloudSyncStateFromDownloadService();
                _downloadService?.AttachDownloadEventHandlers(this);
            }
        }

        private void UpdateCloudSyncStateFromDownloadService()
        {
            if (_downloadService == null)
            {
                CloudSyncState = CloudItemSyncState.None;
                return;
            }

            if (_downloadService.IsDownloading)
            {
                CloudSyncState = CloudItemSyncState.Downloading;
                return;
            }

            // A service that is idle but has made progress counts as having finished a download.
            CloudSyncState = _downloadService.CurrentProgressStep == 0 ?  CloudItemSyncState.None : CloudItemSyncState.Downloaded;
        }


        public void DownloadService_DownloadFinished(ITreeDownloadService sender, TreeVaultDownloadArgs args)
        {
            // A failed download puts the item back to None rather than leaving it in Downloading.
            if (args.IsSuccessfull)
                this.CloudSyncState = CloudItemSyncState.Downloaded;
            else
                this.CloudSyncState = CloudItemSyncState.None;
        }

        public void DownloadService_DownloadStarted(ITreeDownloadService sender)
        {
            CloudSyncState = CloudItemSyncState.Downloading;
        }

        public void DownloadService_DownloadProgressChanged(ITreeDownloadService sender, long current, long total, string description)
        {
            this.Report((current, total, description));
        }

        public void ReportTableProgress(string description, long records = 0)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Extends the base refresh with the properties that depend on the local file and the
        /// watcher.
        /// </summary>
        public override void RaisePropertyChanged()
        {
            base.RaisePropertyChanged();
            this.RaisePropertyChanged("LocalPath");
            this.RaisePropertyChanged("IsExistOnLocalMachine");
        }


        internal override void Update(DocumentGetResponse doc, Dispatcher dispatcher)
        {
            base.Update(doc, dispatcher);
            // Unlike the base method, this line reads the document directly, so it needs a
            // non-null document.
            this.LastLocalFile = doc.LastFileLocationURI;
            this.RaisePropertyChanged("IsExistOnLocalMachine");
        }

        private void UpdateRelatedTreeItem()
        {
            var bm = this.BackupManager as NewBackupVM;
            if (bm != null)
            {
                // Copying is skipped when this item is itself the selected one. This also stops
                // the copy from bouncing back when the selected item's own setter runs this
                // method.
                if (bm.SelectedItem != this)
                {
                    if (bm.SelectedItem is TreeItem2 item && bm.SelectedItem.DocumentID == DocumentID)
                    {
                        item.CloudSyncState = this.CloudSyncState;
                        item.DownloadProgress = this.DownloadProgress;
                    }
                }
            }
        }

        internal void Clear()
        {
            if (_tvFileWatcher != null)
                _tvFileWatcher.OriginalFileStatusChanged -= TvFileWatcherOriginalFileStatusChanged;
        }
    }
}
