/*
 * Checks that downloading an online tree from a store in a temporary folder gives a linked tree
 * file, and that a failed or cancelled download leaves the trees folder empty. Each test first
 * puts a tree into OnlineTreeStore. Fetch records the sync project and gets the full-tree
 * response. Download then runs the import on a worker thread behind a shown progress dialog, while
 * the calling thread pumps window messages. The first test then opens the file through the
 * program's root work item and reads back its people, couple, citation, repository and sync links.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FTM.Data;
using FTM.Services;
using FTM.Shared;
using FTM.Sync.Shared;
using FTM.UI.PlanModule;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;
using Sync.ATM3.JSON;
using WebServiceProxies;
using WebServiceProxies.API3.ServiceProvider;
using Xunit;

namespace FTM.Tests.Online
{
    /// <summary>
    /// Sets the store location and signed-in user for each test, and removes them again in Dispose,
    /// together with the project recorded for _treeId.
    /// </summary>
    public class DownloadTests : IDisposable
    {
        /// <summary>
        /// Each instance gets a fresh folder name. xUnit builds a new instance for each test, so
        /// tests never share files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ftm-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string _trees;
        /// <summary>
        /// Each test sets this before Dispose runs, and Dispose removes the sync project recorded
        /// under this id.
        /// </summary>
        private long _treeId;

        public DownloadTests()
        {
            _trees = Directory.CreateDirectory(Path.Combine(_folder, "trees")).FullName;
            // Points the online store at a folder inside the temporary one and names the user
            // "tester", the Owner that SmithTree gives, before signing in.
            Environment.SetEnvironmentVariable("FTM_ONLINE_STORE", Path.Combine(_folder, "store"));
            Environment.SetEnvironmentVariable("FTM_ONLINE_USER", "tester");
            FTMSecurity.Login(true);
        }

        public void Dispose()
        {
            var projects = new SyncProjects();
            // Removes the project that Fetch records. xUnit calls Dispose after every test, so
            // this also runs when an assertion has failed.
            projects.RemoveProject(new FtmSyncState { TreeId = _treeId });
            projects.SaveChanges();
            FTMSecurity.Logout();
            Environment.SetEnvironmentVariable("FTM_ONLINE_STORE", null);
            // Deletes the trees folder and the store together, recursively.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ADownloadedOnlineTreeBecomesALinkedTreeFileInANewFolderWithTheSamePeopleFamiliesAndSources()
        {
            _treeId = OnlineTreeStore.CreateTree(SmithTree(0));
            // The file path lies under a "Family Trees" subfolder that does not exist yet, so the
            // download itself has to create it.
            string tree = Path.Combine(_trees, "Family Trees", "Smith.ftm");
            var syncManager = new FTM.Sync.Composite.SyncManager();

            // No user action is passed, so the import runs until it finishes or reaches the
            // two-minute limit inside Download.
            Assert.True(Download(syncManager, tree, Fetch(syncManager), null));

            using (MainForm form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                // Opens the downloaded file the way the program does, through the OpenFtmFile
                // event topic, with false as the tuple's second item.
                root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(tree, false)), root);
                IDataService data = root.Services.Get<IDataService>();
                Assert.Equal(new[] { "Ann Smith", "John Smith", "Mary Jones" }, data.People.GetAll().Select(p => p.ToString()).OrderBy(n => n));
                IPerson john = data.People.Get(data.HomePerson);
                // The "ls" format is expected to render John's birth (12 MAR 1900) and death
                // (1970) facts as "1900-1970".
                Assert.Equal(new object[] { "John Smith", Sex.Male, "1900-1970" }, new object[] { john.ToString(), john.Sex, john.ToString("ls") });
                IRelationship couple = data.Relationships.GetAll().Single();
                Assert.Equal(new[] { "John Smith", "Mary Jones" }, new[] { couple.Primary.ToString(), couple.Secondary.ToString() });
                Assert.Equal("Boston birth register, p. 12", data.Citations.GetAll().Single().ToString());
                Assert.Equal("City archive", data.Repositories.GetAll().Single().Name);

                // Linked: the file's sync state names the online tree, and the people are mapped to the online ones.
                var link = new FTM.Sync.Manager.SyncManager();
                // A second sync manager is opened on the storage the program already has open, so
                // the test can read the link records directly.
                link.OpenDatabase(((DataManager)data).NextDB.Storage, Guid.Empty, false);
                Assert.Equal(_treeId, link.GetCurrentState().TreeId);
                // Online person "I1" must map to the local id of the home person.
                Assert.Equal((int)john.ID, link.GetFtmId("Person", "I1"));
                Assert.Equal(tree, new SyncProjects(true).FindProject(_treeId).FtmFilePath);
                // The database is closed before the work item is terminated.
                root.Commands["CloseFtmDatabase"].Execute();
                root.Terminate();
            }
        }

        [Fact]
        public void AFailedDownloadLeavesNoFilesBehind()
        {
            // The store folder is new and empty, so no tree has this id and the full-tree request
            // finds nothing.
            _treeId = 424242;
            var syncManager = new FTM.Sync.Composite.SyncManager();
            // Fetch is skipped, so no sync project is recorded for this id before the download.
            API3DownloadTreeResponse nothing = new DownloadFullTreeServiceProvider(_treeId).SendRequest();

            Assert.False(Download(syncManager, Path.Combine(_trees, "Missing.ftm"), nothing, null));
            // The constructor created the trees folder empty, and it must still be empty
            // afterwards.
            Assert.Equal(new string[0], Directory.GetFileSystemEntries(_trees));
        }

        [Fact]
        public void ACancelledDownloadLeavesNoFilesBehind()
        {
            // 3000 extra people make 3003 persons, a large record set for the import to still be
            // writing when the click comes.
            _treeId = OnlineTreeStore.CreateTree(SmithTree(3000));
            var syncManager = new FTM.Sync.Composite.SyncManager();
            API3DownloadTreeResponse response = Fetch(syncManager);
            string tree = Path.Combine(_trees, "Smith.ftm");

            // Cancel once the records are being written, as the user does with the dialog's Cancel button while the import works.
            Assert.False(Download(syncManager, tree, response, dlg =>
            {
                // Waits up to 60 seconds for the dialog to reach the processing step. If it never
                // gets there, the click still happens once the wait ends.
                SpinWait.SpinUntil(() => dlg.CurrentStepLabel == GlobalStrings.ProcessingDataFromAncestry, 60000);
                // The dialog's only Button is taken as the cancel button. Single throws unless
                // there is exactly one.
                dlg.Controls.OfType<Button>().Single().PerformClick();
            }));
            Assert.Equal(new string[0], Directory.GetFileSystemEntries(_trees));
        }

        /// <summary>Downloads the tree as the progress dialog does: records the sync project, fetches the whole tree, marks it downloaded.</summary>
        private API3DownloadTreeResponse Fetch(FTM.Sync.Manager.SyncManager syncManager)
        {
            // SyncStart is stamped with the current UTC time. Download later looks this project up
            // by _treeId, so Fetch has to run before it for a successful import.
            new SyncProjects().UpdateProject(new FtmSyncState { TreeId = _treeId, TreeName = "Smith", SyncStart = DateTime.UtcNow });
            API3DownloadTreeResponse response = new DownloadFullTreeServiceProvider(_treeId).SendRequest();
            // A null response fails the test here rather than inside the import.
            Assert.NotNull(response);
            return response;
        }

        /// <summary>Imports the response into the tree file behind a shown progress dialog (RunImport on a worker, as BulkDownloadProgressDialog runs it); user acts on the dialog meanwhile.</summary>
        private bool Download(FTM.Sync.Manager.SyncManager syncManager, string tree, API3DownloadTreeResponse response, Action<SyncProgressDialog> user)
        {
            var projects = new SyncProjects();
            FtmSyncState state = projects.FindProject(_treeId);
            // The online tree's attributes are fetched with true and checked against the stored
            // project state before the import starts.
            syncManager.ValidateSyncState(syncManager.GetTreeAttributes(_treeId, true), state);
            // The dialog has no owner. Disposing it at the end of the block also disposes it if
            // the worker is still running.
            using (var dlg = new SyncProgressDialog(null))
            {
                dlg.Init("Download Tree", "Downloading", Path.GetFileName(tree), "Smith", 10);
                dlg.Show();
                // The controller imports the response into the file as a linked tree and reports
                // its progress to dlg.
                var controller = new SyncImportController(_treeId, response, tree, syncManager, null, LinkedUnlinkedAction.Linked, state, dlg);
                bool? done = null;
                // done stays null until RunImport returns, so null means the import is still
                // running.
                var worker = new Thread(() => done = controller.RunImport());
                worker.Start();
                if (user != null)
                {
                    // The user action runs on its own thread, so it can wait on the dialog while
                    // this thread pumps messages.
                    new Thread(() => user(dlg)).Start();
                }

                var timeout = DateTime.Now.AddMinutes(2);
                // Pumps the message queue every 20 ms, for at most two minutes, so the dialog
                // shown on this thread repaints and handles the click.
                while (done == null && DateTime.Now < timeout)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }

                // Closes the sync manager's database whether the import finished, failed or timed
                // out.
                syncManager.CloseDatabase();
                // Two cases count as a failed download: a timed-out import, where done is still
                // null, and RunImport returning false.
                return done == true;
            }
        }

        /// <summary>John Smith (born in Boston, cited from a register kept by the city archive) and Mary Jones, with their daughter Ann; extra more people.</summary>
        private static OnlineTree SmithTree(int extra)
        {
            // Root person "I1" is the person the downloaded file is expected to set as its home
            // person.
            var tree = new OnlineTree { Name = "Smith", Owner = "tester", RootPersonGid = "I1" };
            tree.Repositories.Add(new OnlineRepository { Gid = "R1", Name = "City archive" });
            tree.Sources.Add(new OnlineSource { Gid = "S1", Title = "Boston birth register", RepositoryGid = "R1" });
            tree.Citations.Add(new OnlineCitation { Gid = "C1", SourceGid = "S1", Page = "p. 12" });
            var john = new OnlinePerson { Gid = "I1", GivenName = "John", Surname = "Smith", Sex = "M" };
            // John's birth cites C1, which links to source S1 and through it to repository R1, so
            // the download has to carry the whole chain.
            john.Facts.Add(new OnlineFact { Gid = "F1", Type = "BIRT", Date = "12 MAR 1900", Place = "Boston", CitationGids = { "C1" } });
            john.Facts.Add(new OnlineFact { Gid = "F2", Type = "DEAT", Date = "1970" });
            tree.Persons.Add(john);
            tree.Persons.Add(new OnlinePerson { Gid = "I2", GivenName = "Mary", Surname = "Jones", Sex = "F" });
            tree.Persons.Add(new OnlinePerson { Gid = "I3", GivenName = "Ann", Surname = "Smith", Sex = "F" });
            var family = new OnlineFamily { Gid = "FAM1", FatherGid = "I1", MotherGid = "I2", ChildGids = { "I3" } };
            family.Facts.Add(new OnlineFact { Gid = "F3", Type = "MARR", Date = "1 JUN 1922", Place = "Boston" });
            tree.Families.Add(family);
            // The extra people are named "Person 0", "Person 1" and so on, with sex "U" and no
            // facts or families.
            for (int i = 0; i < extra; i++)
            {
                tree.Persons.Add(new OnlinePerson { Gid = "X" + i, GivenName = "Person " + i, Surname = "Smith", Sex = "U" });
            }

            return tree;
        }
    }
}
