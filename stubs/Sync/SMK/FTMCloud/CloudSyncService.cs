// Stand-in for the cloud backup store (a server) and its sign-in: the store is a folder on this machine
// that the FTM_CLOUD_STORE environment variable names (default FTM/CloudStore under the user's local
// application data), one folder a user holding one <id>.json record a document; the user that
// FTM_CLOUD_USER names is signed in (none when unset). Nothing leaves this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Sync.SMK.FTMCloud.Model;

namespace Sync.SMK.FTMCloud
{
    public class CloudSyncService : ICloudSyncService, IDocumentsCloudService
    {
        private List<DocumentGetResponse> _documents;
        private DateTime _listed;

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

        public bool IsLoggedIn => !string.IsNullOrEmpty(UserName);

        public IDocumentsCloudService Documents => this;

        public Task<List<DocumentGetResponse>> GetListOfDocuments(TimeSpan maxAge, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                if (_documents != null && DateTime.UtcNow - _listed < maxAge)
                    return _documents;
                string folder = Path.Combine(Folder, UserName ?? string.Empty);
                var documents = new List<DocumentGetResponse>();
                if (IsLoggedIn && Directory.Exists(folder))
                {
                    foreach (string file in Directory.GetFiles(folder, "*.json").OrderBy(f => f))
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        documents.Add(JsonConvert.DeserializeObject<DocumentGetResponse>(File.ReadAllText(file)));
                    }
                }

                _listed = DateTime.UtcNow;
                return _documents = documents;
            }, cancellationToken);
        }
    }
}
