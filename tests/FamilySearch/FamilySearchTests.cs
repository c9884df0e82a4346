/*
 * Builds a small FamilySearch family in a temporary store, then runs the tree downloader, the
 * FamilySearch service and the tree importer against it and checks the .ftm files they produce.
 * The files are checked either by opening them in the application's root work item or by querying
 * their SQLite tables directly. The constructor saves twelve people and logs in, each test
 * instance gets its own temporary folder, and Dispose clears the two environment variables and
 * deletes that folder. Download sets the downloader's private fields by reflection and runs its
 * download task without a window, with ProgressDialog passing the task straight through and
 * MessageBoxes recording each message box instead of showing it.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using FTM.Communication;
using FTM.Data;
using FTM.Shared;
using FTM.Shared.Controls.ResearchService;
using FTM.Shared.Interfaces;
using FTM.Sync.Data;
using FTM.UI.Common.CustomMessageBoxes;
using FTM.UI.Common.DoubleProgressDialog;
using FTM.UI.Common.Services;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.FamilySearchPanel;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;
using WebServiceProxies.FamilySearch;
using Xunit;

namespace FTM.Tests.FamilySearch
{
    public class FamilySearchTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance, and xUnit builds one instance per test, so every test writes
        /// into its own folder and Dispose can delete it whole.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ftm-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string _trees;
        /// <summary>
        /// Collects the message boxes the downloader would show, so tests can assert on their
        /// titles or that none appeared.
        /// </summary>
        private readonly MessageBoxes _messages = new MessageBoxes();

        public FamilySearchTests()
        {
            _trees = Directory.CreateDirectory(Path.Combine(_folder, "trees")).FullName;
            // Environment variables are process-wide; they are set here before any person is saved
            // or Login runs, and cleared in Dispose so the next test's values replace them.
            Environment.SetEnvironmentVariable("FTM_FS_STORE", Path.Combine(_folder, "store"));
            Environment.SetEnvironmentVariable("FTM_FS_USER", "KW7S-VQJ");
            // Three generations above the user, the user's wife and sister, a son and a grandson.
            Person("KWGG-001", "Adam", "Reed", "Male", children: new[] { "KWGF-001" });
            Person("KWGF-001", "Amos", "Reed", "Male", "KWGM-001", new[] { "KWF1-001" }, "KWGG-001");
            Person("KWGM-001", "Ada", "Lang", "Female", "KWGF-001", new[] { "KWF1-001" });
            Person("KWGF-002", "Carl", "Holt", "Male", "KWGM-002", new[] { "KWM1-001" });
            Person("KWGM-002", "Cora", "Finn", "Female", "KWGF-002", new[] { "KWM1-001" });
            Person("KWF1-001", "Bert", "Reed", "Male", "KWM1-001", new[] { "KW7S-VQJ", "KWSI-001" }, "KWGF-001", "KWGM-001");
            Person("KWM1-001", "Bess", "Holt", "Female", "KWF1-001", new[] { "KW7S-VQJ", "KWSI-001" }, "KWGF-002", "KWGM-002");
            Person("KW7S-VQJ", "John", "Reed", "Male", "KWWI-001", new[] { "KWSO-001" }, "KWF1-001", "KWM1-001");
            Person("KWSI-001", "Jane", "Reed", "Female", null, null, "KWF1-001", "KWM1-001");
            Person("KWWI-001", "Mary", "Dunn", "Female", "KW7S-VQJ", new[] { "KWSO-001" });
            Person("KWSO-001", "Paul", "Reed", "Male", null, new[] { "KWGS-001" }, "KW7S-VQJ", "KWWI-001");
            Person("KWGS-001", "Luke", "Reed", "Male", null, null, "KWSO-001");
            // Asserting the login makes a failed login fail the setup, rather than surfacing later
            // as a refused download.
            Assert.True(FamilySearchSecurity.Login());
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("FTM_FS_STORE", null);
            Environment.SetEnvironmentVariable("FTM_FS_USER", null);
            // The recursive delete removes the store, the trees folder and any downloaded .ftm
            // file together.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void TwoGenerationsUpAndOneDownGiveATreeWithThosePeopleTheirFamiliesAndTheirFamilySearchLinks()
        {
            string tree = Path.Combine(_trees, "Reed.ftm");

            // Two generations up and one down from the user keep eight of the twelve people: the
            // great-grandfather (three up), the grandson (two down), the sister and the wife are
            // left out, as the name list below expects.
            Assert.True(Download("KW7S-VQJ", 2, 1, tree));

            Assert.Empty(_messages.Shown);
            using (MainForm form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(tree, false)), root);
                IDataService data = root.Services.Get<IDataService>();
                Assert.Equal(new[] { "Ada Lang", "Amos Reed", "Bert Reed", "Bess Holt", "Carl Holt", "Cora Finn", "John Reed", "Paul Reed" },
                    data.People.GetAll().Select(p => p.ToString()).OrderBy(n => n));
                // The downloaded tree's home person is the root of the download.
                Assert.Equal("John Reed", data.People.Get(data.HomePerson).ToString());
                root.Commands["CloseFtmDatabase"].Execute();
                root.Terminate();
            }

            // Each person has one FamilySearch link fact (holding the ID); each family its father, mother and children by those IDs.
            Assert.Equal(new[] { "KW7S-VQJ", "KWF1-001", "KWGF-001", "KWGF-002", "KWGM-001", "KWGM-002", "KWM1-001", "KWSO-001" },
                Query(tree, "SELECT Fact.Text FROM Person JOIN Fact ON Fact.LinkID = Person.ID AND Fact.FactTypeID = 92 ORDER BY Fact.Text"));
            // Each row reads father+mother:children by link ID, with coalesce turning a missing
            // part into an empty string; the user's own family reads KW7S-VQJ+:KWSO-001 because
            // the wife was not downloaded, so the mother's side is empty.
            Assert.Equal(new[] { "KW7S-VQJ+:KWSO-001", "KWF1-001+KWM1-001:KW7S-VQJ", "KWGF-001+KWGM-001:KWF1-001", "KWGF-002+KWGM-002:KWM1-001" },
                Query(tree, "SELECT coalesce(f1.Text, '') || '+' || coalesce(f2.Text, '') || ':' || coalesce((SELECT group_concat(fc.Text) FROM ChildRelationship c "
                    + "JOIN Fact fc ON fc.LinkID = c.PersonID AND fc.FactTypeID = 92 WHERE c.RelationshipID = r.ID), '') AS Family FROM Relationship r "
                    + "LEFT JOIN Fact f1 ON f1.LinkID = r.Person1ID AND f1.FactTypeID = 92 LEFT JOIN Fact f2 ON f2.LinkID = r.Person2ID AND f2.FactTypeID = 92 ORDER BY Family"));
        }

        [Fact]
        public void ADownloadWithATreeOpenEndsWithTheNewTreeOpen()
        {
            string open = Path.Combine(_trees, "Open.ftm"), tree = Path.Combine(_trees, "Reed.ftm");
            // The smaller first tree (one generation up, none down) only has to be open when the
            // second is switched in.
            Assert.True(Download("KW7S-VQJ", 1, 0, open) && Download("KW7S-VQJ", 2, 1, tree));

            using (MainForm form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(open, false)), root);
                // The end of DownloadTree: the panel's service gave the downloader the data service and forwards its OpenFtmFile;
                // the downloader opens the new file, then builds thumbnails through the data manager it was given.
                var held = (DataManager)root.Services.Get<IDataService>();
                var downloader = new TreeDownloader();
                downloader.OpenFtmFile += (sender, e) => root.EventTopics["OpenFtmFile"].Fire(sender, e, root);
                // OpenNewFile is private, so it is called by reflection with the new tree's path
                // and the same false flag the event arguments above carry.
                typeof(TreeDownloader).GetMethod("OpenNewFile", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(downloader, new object[] { tree, false });
                // held was taken before the switch, so thumbnails are built on the data manager
                // that was current when the download began; NextDB may be null, hence the
                // null-conditional call.
                held.NextDB?.GenerateAllMediaThumbnailsThreaded();

                // The data service looked up afresh must now report the downloaded file.
                Assert.Equal(tree, root.Services.Get<IDataService>().FileName);
                root.Commands["CloseFtmDatabase"].Execute();
                root.Terminate();
            }
        }

        [Fact]
        public void AnUnknownPersonIdIsRefused()
        {
            string tree = Path.Combine(_trees, "Nobody.ftm");

            // An ID absent from the store makes the download return false.
            Assert.False(Download("ZZZZ-999", 2, 1, tree));

            // Single throws unless exactly one message box was shown; its title names the ID, and
            // no tree file or folder is created.
            Assert.Equal(string.Format(GlobalStrings.CannotFindFormatter1, "ZZZZ-999"), _messages.Shown.Single().Title);
            Assert.Empty(Directory.GetFileSystemEntries(_trees));
            Assert.Throws<KeyNotFoundException>(() =>
            {
                try
                {
                    // Wait wraps the task's exception in an AggregateException; rethrowing the
                    // inner one lets Assert.Throws see the KeyNotFoundException the service
                    // raised.
                    new FamilySearchService().GetFSPersonName("ZZZZ-999").Wait();
                }
                catch (AggregateException e)
                {
                    throw e.InnerException;
                }
            });
        }

        [Fact]
        public void AFailedImportLeavesNoFile()
        {
            string tree = Path.Combine(_trees, "Empty.ftm");
            var importer = new TreeImporter(new CustomDoubleProgress(), null);
            string failure = null;
            importer.ImportFailed += (sender, e) => failure = e.Data;

            // ImportFile runs on a thread-pool thread and Result blocks until it finishes; the
            // import must return false and raise ImportFailed with a message.
            Assert.False(Task.Run(() => importer.ImportFile(new Project { RootPerson = "KW7S-VQJ" }, tree, CancellationToken.None)).Result);

            Assert.NotNull(failure);
            // No Empty.ftm or other entry may be left in the trees folder.
            Assert.Empty(Directory.GetFileSystemEntries(_trees));
        }

        /// <summary>Runs the download task of a TreeDownloader with the arguments the panel gives it (DownloadTree itself shows a WPF dialog).</summary>
        private bool Download(string rootId, int ancestors, int descendants, string tree)
        {
            var downloader = new TreeDownloader();
            var dialog = new ProgressDialog();
            // Keys must match TreeDownloader's private field names exactly: GetField returns null
            // for an unknown name, and SetValue on that null then throws, failing the test.
            var fields = new Dictionary<string, object>
            {
                ["_familySearchService"] = new FamilySearchService(), ["_messageBoxService"] = _messages, ["_rootId"] = rootId,
                ["_numberOfAncestorGenerations"] = ancestors, ["_numberOfDescendantGenerations"] = descendants,
                ["_generationsOfDescendantsToInclude"] = 0, ["_projectLocationText"] = tree, ["_progressDlg"] = dialog
            };
            foreach (var field in fields)
            {
                typeof(TreeDownloader).GetField(field.Key, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(downloader, field.Value);
            }

            // GetDownloadTask takes the progress object and returns a Task<bool>, true on success
            // and false when the download is refused, as the tests check; Task.Run plus Result
            // waits for it on a pool thread.
            MethodInfo task = typeof(TreeDownloader).GetMethod("GetDownloadTask", BindingFlags.NonPublic | BindingFlags.Instance);
            return Task.Run(() => (Task<bool>)task.Invoke(downloader, new object[] { dialog.Progress })).Result;
        }

        /// <summary>
        /// Opens the .ftm file as an SQLite database and returns the first column of every row as
        /// text, in the order the SQL gives; the family query coalesces its NULL parts so each row
        /// reads as a string.
        /// </summary>
        private static string[] Query(string file, string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + file))
            using (var command = new SQLiteCommand(sql, connection.OpenAndReturn()))
            using (var reader = command.ExecuteReader())
            {
                var rows = new List<string>();
                while (reader.Read())
                {
                    rows.Add(reader.GetString(0));
                }

                return rows.ToArray();
            }
        }

        /// <summary>
        /// Saves one person to the FamilySearch store with a fixed birth fact; a null spouse or
        /// null children become empty lists, and the trailing arguments give zero, one or two
        /// parent IDs. The fixture records each link by ID on both people it joins.
        /// </summary>
        private static void Person(string id, string given, string surname, string gender, string spouse = null, string[] children = null, params string[] parents)
        {
            var person = new FamilySearchPerson { Id = id, GivenName = given, Surname = surname, Gender = gender };
            person.Facts.Add(new FamilySearchFact { Type = "Birth", Date = "1900", Place = "Leeds" });
            person.Parents.AddRange(parents);
            person.Spouses.AddRange(spouse == null ? new string[0] : new[] { spouse });
            person.Children.AddRange(children ?? new string[0]);
            FamilySearchStore.Save(person);
        }

        /// <summary>
        /// Runs without a window: ShowDialogAndWaitTask hands back the task itself, so the caller
        /// waits on the download directly, and added buttons are ignored.
        /// </summary>
        private class ProgressDialog : ICustomDoubleProgressDialog
        {
            public ICustomDoubleProgress Progress { get; } = new CustomDoubleProgress();

            public string ProgressText { get; set; }

            public void AddButton(string text, Action click, CustomButtonAlignment alignment)
            {
            }

            public Task<bool> ShowDialogAndWaitTask(Task<bool> task, bool closeOnEnd) => task;
        }

        private class MessageBoxes : IFTMMessageBoxService
        {
            public List<CustomMessageBox> Shown { get; } = new List<CustomMessageBox>();

            /// <summary>
            /// Records the box and answers 0 without showing anything.
            /// </summary>
            public int? Show(CustomMessageBox box)
            {
                Shown.Add(box);
                return 0;
            }
        }
    }
}
