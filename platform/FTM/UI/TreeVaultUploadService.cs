using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FTM.Data;
using FTM.Data.DB.SQLite;
using FTM.Data.NextDB;
using FTM.Shared;
using FTM.Shared.TreeVault;
using FTM.Shared.TreeVault.ArgsEvent;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared.Interfaces;
using Sync.SMK;
using Sync.SMK.FTMCloud.Model;

namespace FTM.UI
{
    /// <summary>
    /// Backs the open tree up to the cloud store as a whole (a copy of the file, with its media where the
    /// tree and the plan include them) and links the tree to its document: the upload asked for by the
    /// UpdateTreeVaultSync event and the REUploadToTreeVault command; UnlinkTree forgets the link. While a
    /// tree is open it is also the tree's file sync (IFileSyncSmkCloudService): SyncNow backs the tree up
    /// again.
    /// </summary>
    public class TreeVaultUploadService : ISmkCloudTreeUploadService, IUploadProgressReporter, IFileSyncSmkCloudService, MyFamily.Shared.IFileSyncSmkCloudServiceController
    {
        private const int Steps = 3;
        private CancellationTokenSource _cancel;
        private bool _autoSyncEnabled;
        private bool _suspended;

        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        public bool IsUploading { get; private set; }

        /// <summary>An upload starts as soon as it is asked for.</summary>
        public bool IsWaitingForUploading => false;

        public int CurrentProgressStep { get; private set; }

        public int CurrentProgressStepCount => Steps;

        public string CurrentProgressMessage { get; private set; }

        public IUploadProgressReporter ProgressUpload => this;

        public event Action UploadStarted;

        public event Action UploadStartWaitingChanged;

        public event Action<int, int, string> UploadProgressChanged;

        public event Action<bool> UploadFinished;

        public event Action<Exception> UploadFailed;

        public event EventHandler<UploadProgressReportArgs> ReportProgress;

        public event Action<Guid> SyncFinished;

        public event Action SyncStarted;

        public event Action<(int, int)> SyncProgress;

        public event Action<Exception> SyncFailed;

        public event Action<bool?> SyncMediaSizeLimitChanged;

        public event Action DocumentNotFound;

        public event Action<bool> KeepCloudDialogShowing;

        public event Action<bool> AutoSyncEnabledChanged;

        public event EventHandler<bool> HasConnectionErrorChanged;

        /// <summary>The store is a folder on this machine: it is always reached.</summary>
        public bool HasConnectionError { get; set; }

        public bool AutoSyncEnabled
        {
            get => _autoSyncEnabled;
            set
            {
                if (_autoSyncEnabled != value)
                {
                    _autoSyncEnabled = value;
                    AutoSyncEnabledChanged?.Invoke(value);
                }
            }
        }

        public bool IsSyncing { get; private set; }

        /// <summary>The whole tree goes up at once: there is no separate service data or media phase.</summary>
        public bool IsInitialServiceDataSyncing => false;

        public bool IsServiceDataSyncing => false;

        public bool IsMediaSyncing => false;

        public Uri LocalFileLocationURI => WorkItem.Services.Get<IDataService>() is DataManager data ? new Uri(data.FileName) : null;

        /// <summary>The open tree is synced while it is linked to a document, the user is signed in and auto backup is on.</summary>
        public void UpdateAutoSyncEnabled()
        {
            var data = WorkItem.Services.Get<IDataService>() as DataManager;
            AutoSyncEnabled = data != null && WorkItem.Services.Get<ICloudSyncService>()?.IsLoggedIn == true
                && data.NextDB.TreeVaultJournalJournalProvider.SyncId != Guid.Empty && data.Settings.TreeVaultAutoBackup == true;
        }

        public void SuspendSync() => _suspended = true;

        public void ResumeSync() => _suspended = false;

        /// <summary>No retry timer runs after a failed sync.</summary>
        public void StopErrorTimer()
        {
        }

        Task IFileSyncSmkCloudService.Cancel() => Cancel();

        /// <summary>Backs the linked tree up again (force: even when auto backup is off); a tree whose document the store lost is told of.</summary>
        public async Task SyncNow(bool force)
        {
            var data = WorkItem.Services.Get<IDataService>() as DataManager;
            var cloud = WorkItem.Services.Get<ICloudSyncService>();
            Guid syncId = data?.NextDB.TreeVaultJournalJournalProvider.SyncId ?? Guid.Empty;
            if (syncId == Guid.Empty || cloud?.IsLoggedIn != true || IsSyncing || IsUploading || _suspended || !(force || AutoSyncEnabled))
            {
                return;
            }

            IsSyncing = true;
            _cancel = new CancellationTokenSource();
            SyncStarted?.Invoke();
            try
            {
                if (!(await cloud.Documents.GetDocument(syncId.ToString()).GetDocumentStatus(TimeSpan.Zero).ConfigureAwait(false)).Exists)
                {
                    IsSyncing = false;
                    DocumentNotFound?.Invoke();
                    return;
                }

                SyncProgress?.Invoke((1, 2));
                await Store(data, cloud).ConfigureAwait(false);
                IsSyncing = false;
                SyncProgress?.Invoke((2, 2));
                SyncFinished?.Invoke(syncId);
            }
            catch (Exception ex)
            {
                IsSyncing = false;
                SyncFailed?.Invoke(ex);
                SyncFinished?.Invoke(syncId);
            }
        }

        /// <summary>The open tree's file sync is this service while a tree is open.</summary>
        [EventSubscription("FtmDatabaseOpened")]
        public void OnFtmDatabaseOpened(object sender, EventArgs<string> e)
        {
            if (WorkItem.Services.Get<IFileSyncSmkCloudService>() == null)
            {
                WorkItem.Services.Add<IFileSyncSmkCloudService>(this);
            }

            UpdateAutoSyncEnabled();
        }

        [EventSubscription("FtmDatabaseClosed")]
        public void OnFtmDatabaseClosed(object sender, EventArgs e)
        {
            if (WorkItem.Services.Get<IFileSyncSmkCloudService>() == this)
            {
                WorkItem.Services.Remove<IFileSyncSmkCloudService>();
            }
        }

        /// <summary>A change to the open tree goes to its cloud copy while auto backup is on (SyncNow checks).</summary>
        [EventSubscription("DatabaseHasChanged")]
        public async void OnDatabaseHasChanged(object sender, EventArgs<DateTime> e)
        {
            await SyncNow(false);
        }

        [EventSubscription("UpdateTreeVaultSync")]
        public void OnUpdateTreeVaultSync(object sender, TreeVaultEventArgs e)
        {
            if (e.HasToBeUploaded)
            {
                Upload();
            }
        }

        [CommandHandler("REUploadToTreeVault")]
        public void OnReUploadToTreeVault(object sender, EventArgs e)
        {
            Upload();
        }

        /// <summary>Backs the open tree up to the cloud store under the name of the backup file it was asked for as (State "SmkCloudCreateBackupFileName").</summary>
        [CommandHandler("SmkCloudCreateBackup")]
        public void OnSmkCloudCreateBackup(object sender, EventArgs e)
        {
            Upload(Path.GetFileNameWithoutExtension(WorkItem.RootWorkItem.State["SmkCloudCreateBackupFileName"] as string));
        }

        [CommandHandler("UnlinkTree")]
        public void OnUnlinkTree(object sender, EventArgs e)
        {
            if (WorkItem.Services.Get<IDataService>() is DataManager data)
            {
                data.NextDB.TreeVaultJournalJournalProvider.SetLink(Guid.Empty, null);
                data.Settings.TreeVaultAutoBackup = null;
                WorkItem.Services.Get<IExistenceOriginalFileWatcher>()?.CheckExistenceImmediately();
            }
        }

        public void CancelUploading()
        {
            _cancel?.Cancel();
        }

        public Task Cancel(CancellationReason reason = CancellationReason.None)
        {
            CancelUploading();
            return Task.CompletedTask;
        }

        /// <summary>Uploads the open tree unless none is open, nobody is signed in to the store, or an upload runs.</summary>
        public async void Upload(string name = null)
        {
            var data = WorkItem.Services.Get<IDataService>() as DataManager;
            var cloud = WorkItem.Services.Get<ICloudSyncService>();
            if (data == null || cloud?.IsLoggedIn != true || IsUploading)
            {
                return;
            }

            IsUploading = true;
            _cancel = new CancellationTokenSource();
            try
            {
                UploadStarted?.Invoke();
                Report(0, ProgressState.Start, GlobalStrings.ConnectToTV);
                await Store(data, cloud, name).ConfigureAwait(false);
                if (data.Settings.TreeVaultAutoBackup == null)
                {
                    data.Settings.TreeVaultAutoBackup = true;
                }

                Report(Steps, ProgressState.LastStep, string.Empty);
                IsUploading = false;
                UpdateAutoSyncEnabled();
                WorkItem.Services.Get<IExistenceOriginalFileWatcher>()?.CheckExistenceImmediately();
                UploadFinished?.Invoke(true);
            }
            catch (Exception ex)
            {
                IsUploading = false;
                UploadFailed?.Invoke(ex);
                UploadFinished?.Invoke(false);
            }
        }

        /// <summary>Uploads a copy of the open tree (as a document of that name; none: the tree's) and records the document and its version in the tree.</summary>
        private async Task Store(DataManager data, ICloudSyncService cloud, string name = null)
        {
            string folder = Path.Combine(FileUtils.TempDirectory, Guid.NewGuid().ToString("N"));
            try
            {
                string copy = Path.Combine(folder, Path.GetFileName(data.FileName));
                Directory.CreateDirectory(folder);
                var journal = data.NextDB.TreeVaultJournalJournalProvider;
                // A first upload names its new document here and links the copy to it, so that a restore of the store's copy is linked.
                Guid linked = journal.SyncId, syncId = linked == Guid.Empty ? Guid.NewGuid() : linked;
                await Task.Run(() =>
                {
                    IFtmDatabaseNext stored = DbProviderFactory.Default.CreateDataProvider(((SQLiteStorageProviderNext)data.NextDB.Storage).BackupTo(copy, null), true);
                    if (linked == Guid.Empty)
                    {
                        stored.TreeVaultJournalJournalProvider.SetLink(syncId, null);
                    }

                    stored.Close();
                }).ConfigureAwait(false);
                Report(1, ProgressState.Uploading, GlobalStrings.UploadingData);

                var info = DbProviderFactory.Default.GetFileInfo(copy);
                var model = new DocumentGetResponse
                {
                    SyncId = syncId.ToString(),
                    DocName = string.IsNullOrEmpty(name) ? Path.GetFileNameWithoutExtension(data.FileName) : name,
                    PersonsCount = info.PeopleCount,
                    MediaCount = info.MediaCount,
                    HomePerson = info.HomePersonName,
                    LastMachine = Environment.MachineName,
                    LastFileLocationURI = new Uri(data.FileName).AbsoluteUri
                };
                bool media = data.Settings.TreeVaultIncludeMedia == true && cloud.GetUserProfileService()?.IsMediaAllowed == true;
                var stored = await cloud.Documents.UploadDocument(model, copy, media ? data.MediaDirectory : null, _cancel.Token).ConfigureAwait(false);
                var status = await cloud.Documents.GetDocument(stored.SyncId).GetSyncStatus(TimeSpan.Zero).ConfigureAwait(false);
                Report(2, ProgressState.Verifying, GlobalStrings.Verifying);

                journal.SetLink(Guid.Parse(stored.SyncId), status.Version);
            }
            finally
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        private void Report(int step, ProgressState state, string message)
        {
            CurrentProgressStep = step;
            CurrentProgressMessage = message;
            UploadProgressChanged?.Invoke(step, Steps, message);
            ReportProgress?.Invoke(this, new UploadProgressReportArgs { State = state, UploadAction = ProgressAction.UploadingTree, Percent = step * 100 / Steps });
        }
    }
}
