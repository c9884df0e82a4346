// Stand-in for the cloud backup store (a server) and its sign-in: the store is a folder on this machine
// that the FTM_CLOUD_STORE environment variable names (default FTM/CloudStore under the user's local
// application data), one folder a user holding one <id>.json record a document and an <id> folder with
// its tree file and media; the user that FTM_CLOUD_USER names is signed in (none when unset) until
// Logout, and again after Login. Nothing leaves this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Sync.SMK.CloudServices;
using Sync.SMK.FTMCloud.Model;

namespace Sync.SMK.FTMCloud
{
    public class CloudSyncService : ICloudSyncService, IDocumentsCloudService
    {
        private readonly UserProfileService _profile = new UserProfileService();
        private List<DocumentGetResponse> _documents;
        private DateTime _listed;
        private bool _signedOut;

        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("FTM_CLOUD_STORE");
                return string.IsNullOrEmpty(folder)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FTM", "CloudStore")
                    : folder;
            }
        }

        public static string UserName => Environment.GetEnvironmentVariable("FTM_CLOUD_USER");

        /// <summary>The signed-in user's folder in the store.</summary>
        internal static string UserFolder => Path.Combine(Folder, UserName ?? string.Empty);

        public bool IsLoggedIn => !_signedOut && !string.IsNullOrEmpty(UserName);

        public bool Login()
        {
            if (!IsLoggedIn && !string.IsNullOrEmpty(UserName))
            {
                _signedOut = false;
                _documents = null;
                LoginStateChanged?.Invoke(this, Tuple.Create(true, UserName));
            }

            return IsLoggedIn;
        }

        public void Logout()
        {
            if (IsLoggedIn)
            {
                _signedOut = true;
                _documents = null;
                LoginStateChanged?.Invoke(this, Tuple.Create(false, UserName));
            }
        }

        public IDocumentsCloudService Documents => this;

        public IAlbumWalkGalleryCloudService AlbumWalkGallery { get; } = new AlbumWalkGalleryService();

        public event EventHandler<Tuple<bool, string>> LoginStateChanged;

        public event EventHandler DocumentDeleted;

        public event EventHandler<(string DocumentId, CloudDocumentOperation Operation)> DocumentsChanged;

        public IUserProfileService GetUserProfileService() => IsLoggedIn ? _profile : null;

        /// <summary>The store is a folder on this machine: it is always reached.</summary>
        public bool HasConnectionError => false;

        public event EventHandler<bool> HasConnectionErrorChanged;

        public event EventHandler<(bool Success, FtmServiceId Id)> ServiceRequestCompleted;

        public event EventHandler<(bool Success, FtmServiceId Id)> CloudServiceRequestCompleted;

        public event EventHandler<(Services.GeneralClient.HttpApiException Exception, FtmServiceId Id)> HttpApiException;

        public event EventHandler LogoutedByCloud;

        /// <summary>Tells the watchers that a request to the documents service ended.</summary>
        private void Completed(bool success)
        {
            ServiceRequestCompleted?.Invoke(this, (success, FtmServiceId.Documents));
            CloudServiceRequestCompleted?.Invoke(this, (success, FtmServiceId.Documents));
        }

        public Task<List<DocumentGetResponse>> GetListOfDocuments(TimeSpan maxAge, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                if (_documents != null && DateTime.UtcNow - _listed < maxAge)
                    return _documents;
                var documents = new List<DocumentGetResponse>();
                if (IsLoggedIn && Directory.Exists(UserFolder))
                {
                    foreach (string file in Directory.GetFiles(UserFolder, "*.json").OrderBy(f => f))
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        documents.Add(JsonConvert.DeserializeObject<DocumentGetResponse>(File.ReadAllText(file)));
                    }
                }

                _listed = DateTime.UtcNow;
                _documents = documents;
                Completed(true);
                return documents;
            }, cancellationToken);
        }

        public IDocumentCloudService GetDocument(string documentId) => new CloudDocument(documentId);

        public Task<DocumentGetResponse> UploadDocument(DocumentGetResponse model, string treeFile, string mediaFolder, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                if (!IsLoggedIn)
                    throw new InvalidOperationException("Nobody is signed in to the cloud store.");
                string id = string.IsNullOrEmpty(model.SyncId) ? Guid.NewGuid().ToString() : model.SyncId;
                var document = new CloudDocument(id);
                StoredDocument old = document.Read();
                string files = document.FilesFolder;
                if (Directory.Exists(files))
                    Directory.Delete(files, true);
                Directory.CreateDirectory(files);
                File.Copy(treeFile, Path.Combine(files, Path.GetFileName(treeFile)));
                long mediaBytes = 0;
                if (!string.IsNullOrEmpty(mediaFolder) && Directory.Exists(mediaFolder))
                {
                    foreach (string file in Directory.GetFiles(mediaFolder, "*", SearchOption.AllDirectories))
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        string target = Path.Combine(files, "media", file.Substring(mediaFolder.Length).TrimStart('\\', '/'));
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.Copy(file, target);
                        mediaBytes += new FileInfo(file).Length;
                    }
                }

                var stored = JsonConvert.DeserializeObject<StoredDocument>(JsonConvert.SerializeObject(model));
                stored.SyncId = id;
                stored.TreeFileName = Path.GetFileName(treeFile);
                stored.DatabaseAlreadyUploaded = true;
                stored.DBSize = (new FileInfo(treeFile).Length + 1023) / 1024;
                stored.MediaSize = (mediaBytes + 1023) / 1024;
                stored.CreateDate = old?.CreateDate ?? DateTime.UtcNow;
                stored.Guests = old?.Guests;
                stored.ModifyDate = DateTime.UtcNow;
                stored.Version = (old?.Version ?? 0) + 1;
                File.WriteAllText(document.RecordFile, JsonConvert.SerializeObject(stored));
                _documents = null;
                DocumentsChanged?.Invoke(this, (id, CloudDocumentOperation.Upload));
                return (DocumentGetResponse)stored;
            }, cancellationToken);
        }

        public Task DeleteDocument(string documentId)
        {
            return Task.Run(() =>
            {
                var document = new CloudDocument(documentId);
                if (!File.Exists(document.RecordFile))
                    throw new FileNotFoundException("The cloud store has no document " + documentId);
                File.Delete(document.RecordFile);
                if (Directory.Exists(document.FilesFolder))
                    Directory.Delete(document.FilesFolder, true);
                _documents = null;
                DocumentDeleted?.Invoke(this, EventArgs.Empty);
                DocumentsChanged?.Invoke(this, (documentId, CloudDocumentOperation.Delete));
            });
        }

        /// <summary>A document's record as the store keeps it.</summary>
        internal class StoredDocument : DocumentGetResponse
        {
            public string TreeFileName { get; set; }

            public int Version { get; set; }

            /// <summary>The users the document is shared with (the store's sharing page fills it).</summary>
            public List<string> Guests { get; set; }
        }

        /// <summary>One document of the signed-in user.</summary>
        internal class CloudDocument : IDocumentCloudService
        {
            public CloudDocument(string documentId)
            {
                DocumentId = documentId;
            }

            public string DocumentId { get; }

            public string RecordFile => Path.Combine(UserFolder, DocumentId + ".json");

            public string FilesFolder => Path.Combine(UserFolder, DocumentId);

            public StoredDocument Read()
            {
                return File.Exists(RecordFile) ? JsonConvert.DeserializeObject<StoredDocument>(File.ReadAllText(RecordFile)) : null;
            }

            public Task<DocumentGetResponse> GetModel(TimeSpan maxAge = default(TimeSpan))
            {
                return Task.Run(() => (DocumentGetResponse)Read() ?? throw new FileNotFoundException("The cloud store has no document " + DocumentId));
            }

            public Task<DocumentStatusResponse> GetDocumentStatus(TimeSpan maxAge, CancellationToken cancellationToken = default(CancellationToken))
            {
                return Task.Run(() =>
                {
                    StoredDocument stored = Read();
                    return new DocumentStatusResponse { Exists = stored != null, DatabaseAlreadyUploaded = stored?.DatabaseAlreadyUploaded == true };
                }, cancellationToken);
            }

            public Task<SyncStatusResponse> GetSyncStatus(TimeSpan maxAge, CancellationToken cancellationToken = default(CancellationToken))
            {
                return Task.Run(() => new SyncStatusResponse { Version = (Read()?.Version ?? 0).ToString() }, cancellationToken);
            }

            public Task<List<string>> GetGuests()
            {
                return Task.Run(() => Read()?.Guests ?? new List<string>());
            }

            public event EventHandler SharingOperationExecuted;

            public event EventHandler<TreeSharingOperationCompletedEventArgs> SharingOperationCompleted;

            public Task<IDisposable> LockDocument(CancellationToken cancellationToken = default(CancellationToken))
            {
                return Task.Run(() =>
                {
                    if (Read() == null)
                        throw new FileNotFoundException("The cloud store has no document " + DocumentId);
                    string lockFile = Path.Combine(UserFolder, DocumentId + ".lock");
                    return (IDisposable)new FileStream(lockFile, FileMode.Create, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose);
                }, cancellationToken);
            }
        }
    }
}
