/*
 * Exercises the dashboard's search over three places: tree files in the settings' project folder,
 * online trees and cloud backup records. The constructor points the online and cloud stores at
 * folders under a fresh temp folder through environment variables and signs out. Dispose restores
 * the project folder setting, signs out, clears those variables and deletes the folder. Each
 * engine is called directly and judged on what it returns, and the search manager is judged on its
 * events when started with a cancelled token.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using FTM.Data.NextDB;
using FTM.Shared;
using FTM.UI.PlanModule.SearchManager;
using Newtonsoft.Json;
using Sync.ATM3.JSON;
using Sync.SMK.FTMCloud;
using Sync.SMK.FTMCloud.Model;
using WebServiceProxies;
using Xunit;

namespace FTM.Tests.Dashboard
{
    /// <summary>The tree dashboard's search over the trees on this computer, online trees and cloud backups, and what it does with a picked file.</summary>
    public class SearchTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ftm-search-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read at construction so Dispose can put back the value a test changes.
        /// </summary>
        private readonly string _projectFolder = (string)Settings.Default["ProjectFolder"];

        public SearchTests()
        {
            Environment.SetEnvironmentVariable("FTM_ONLINE_STORE", Path.Combine(_folder, "online"));
            Environment.SetEnvironmentVariable("FTM_ONLINE_USER", "tester");
            Environment.SetEnvironmentVariable("FTM_CLOUD_STORE", Path.Combine(_folder, "cloud"));
            Environment.SetEnvironmentVariable("FTM_CLOUD_USER", "tester");
            // Starts signed out, so the test's own Login is the one in effect.
            FTMSecurity.Logout();
        }

        public void Dispose()
        {
            Settings.Default.ProjectFolder = _projectFolder;
            FTMSecurity.Logout();
            foreach (var name in new[] { "FTM_ONLINE_STORE", "FTM_ONLINE_USER", "FTM_CLOUD_STORE", "FTM_CLOUD_USER" })
            {
                Environment.SetEnvironmentVariable(name, null);
            }

            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        /// <summary>
        /// The engines are tested for what they find: the summary models they make of each hit carry a WPF
        /// ImageSource, which does not load under Mono.
        /// </summary>
        [Fact]
        public void SearchFindsMisspeltNameOnlineAndInCloudAndFinishesWhenCancelled()
        {
            OnlineTreeStore.CreateTree(new OnlineTree { Name = "Jones Tree", Owner = "tester" });
            OnlineTreeStore.CreateTree(new OnlineTree { Name = "Smith Family", Owner = "tester" });
            AddBackup("b1", "Miller Tree");
            AddBackup("b2", "Smith Backup");
            AddBackup("b3", "Smyth");
            // Login relies on the store variables set in the constructor; the engines below then
            // search the signed-in user's trees and backups.
            Assert.True(FTMSecurity.Login(false));
            var syncManager = new FTM.Sync.Composite.SyncManager();
            var cloud = new CloudSyncService();

            var online = new AncestrySearchEngine { SyncManager = syncManager }.FindTrees("Smyth", CancellationToken.None);
            // The misspelt query matches only the tree whose name is close to it, and the other
            // online tree is not returned.
            Assert.Equal(new[] { "Smith Family" }, online.Select(t => t.Name));
            var backups = new BackupsSearchEngine { CloudSyncService = cloud }.FindTrees("Smyth", CancellationToken.None);
            // The backup whose name matches exactly comes before the near match, and the unrelated
            // backup is left out.
            Assert.Equal(new[] { "Smyth", "Smith Backup" }, backups.Select(t => t.DocName));

            var finished = new ManualResetEventSlim();
            var found = 0;
            var searchManager = new SearchManager(syncManager, cloud);
            searchManager.FoundSomething += (sender, args) => found++;
            searchManager.SearchFinished += (sender, args) => finished.Set();
            // The token is already cancelled, so the search is expected to raise SearchFinished
            // within the wait below while FoundSomething never fires.
            searchManager.StartSearch("Smyth", new CancellationToken(true));
            Assert.True(finished.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(0, found);
        }

        [Fact]
        public void SearchFindsTheTreesInTheTreesFolder()
        {
            // The engine looks in the settings' project folder, so that setting is pointed at a
            // folder of this test's own.
            Settings.Default.ProjectFolder = Path.Combine(_folder, "trees");
            Directory.CreateDirectory(Settings.Default.ProjectFolder);
            foreach (var name in new[] { "Smith", "Smith Family", "Smithson", "Jones" })
            {
                Assert.True(DbProviderFactory.Default.CreateStorageProvider(Path.Combine(Settings.Default.ProjectFolder, name + ".ftm")).Create());
            }

            var found = new LocalSearchEngine().FindTrees("Smith", CancellationToken.None);
            // The engine's order isn't checked, so names are sorted ordinally: a space sorts
            // before a dot, which puts the two-word file name ahead of the one-word one, and the
            // unrelated tree is not found.
            Assert.Equal(new[] { "Smith Family.ftm", "Smith.ftm", "Smithson.ftm" }, found.Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal));
        }

        [Fact]
        public void OpenActionFollowsTheKindOfFile()
        {
            // Only the extension decides the action; the paths need not exist, and the backup
            // extension is matched in upper case.
            Assert.Equal(OpenAction.Open, OpenActionUtils.GetOpenActionForFile(@"C:\Trees\Smith.ftm"));
            Assert.Equal(OpenAction.Restore, OpenActionUtils.GetOpenActionForFile(@"C:\Trees\Smith_2024-01-02.FTMB"));
            Assert.Equal(OpenAction.Import, OpenActionUtils.GetOpenActionForFile(@"C:\Trees\Smith.ged"));
        }

        /// <summary>Puts an uploaded backup record in the signed-in user's cloud folder.</summary>
        private void AddBackup(string id, string name)
        {
            // The user folder is named after the user set in the constructor's environment, and
            // each record is stored as JSON in a file named after its id.
            var userFolder = Path.Combine(_folder, "cloud", "tester");
            Directory.CreateDirectory(userFolder);
            var record = new DocumentGetResponse { SyncId = id, DocName = name, DatabaseAlreadyUploaded = true };
            File.WriteAllText(Path.Combine(userFolder, id + ".json"), JsonConvert.SerializeObject(record));
        }
    }
}
