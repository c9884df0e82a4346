/*
 * Builds a small tree file in a private temporary folder, opens it in MainForm through the
 * program's root WorkItem, and drives backup, restore, package export and compaction through their
 * real views and controllers. MakeTree must close its DataManager before Open loads the file.
 * Dialogs these actions show modally are answered by a WinForms timer in Answering, which closes
 * message boxes and records their captions so tests can assert what the user was told. BackUp
 * writes a process-wide settings value that Dispose resets, and each test terminates its root
 * WorkItem before the form is disposed.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.DB;
using FTM.Data.NextDB;
using FTM.Export;
using FTM.Shared;
using FTM.UI;
using FTM.UI.PlanModule;
using FTM.UI.PlanModule.Services;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;
using Xunit;
using ModuleSettings = FTM.UI.PlanModule.Properties.Settings;

namespace FTM.Tests.Backup
{
    public class BackupTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own folder for its
        /// tree, backups and restored copies.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ftm-tests-" + Guid.NewGuid().ToString("N"));

        public BackupTests()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "Backups"));
        }

        public void Dispose()
        {
            // BackUp stores its folder in the shared settings, so this is cleared to keep it from
            // becoming a later test's starting folder.
            ModuleSettings.Default.BackupCustomPath = string.Empty;
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ABackupRestoresTheSamePeopleAndHoldsTheMediaOnlyWhenChosen()
        {
            string tree = MakeTree(3, out string outside);
            using (var form = new MainForm())
            {
                WorkItem root = Open(form, tree);
                // The first backup takes external media; a single message box with the Backup
                // caption is the expected answer.
                var answers = BackUp(root, Path.Combine(_folder, "Backups"), "with.ftmb", true);
                Assert.Equal(new[] { GlobalStrings.Backup }, answers);
                BackUp(root, Path.Combine(_folder, "Backups"), "without.ftmb", false);
                var data = (DataManager)root.Services.Get<IDataService>();
                // A backup stamps the tree's backup date.
                Assert.NotEqual(string.Empty, data.Settings.FileBackupDate);
                // Backing up leaves the live tree alone: the outside file keeps its full path and
                // is not copied into the media folder.
                Assert.Equal(new[] { "photo.jpg", outside }, data.Media.GetAll().Select(m => m.Filename));
                Assert.Equal(new[] { "photo.jpg" }, Directory.GetFiles(data.MediaDirectory).Select(Path.GetFileName));

                string[] Entries(string name)
                {
                    using (var zip = new ZipFile(Path.Combine(_folder, "Backups", name)))
                        return zip.Cast<ZipEntry>().Select(e => e.Name).Distinct().OrderBy(e => e).ToArray();
                }

                // With external media, the outside scan.png is packed into "Smith Media" beside
                // photo.jpg; without it, not even the media folder's own photo.jpg is packed.
                Assert.Equal(new[] { "Smith Media/backup.ini", "Smith Media/photo.jpg", "Smith Media/scan.png", "Smith.ftm" }, Entries("with.ftmb"));
                Assert.Equal(new[] { "Smith Media/backup.ini", "Smith.ftm" }, Entries("without.ftmb"));

                // Restoring under another name gives the media folder the new name, "Jones Media",
                // as checked below.
                string restored = Path.Combine(_folder, "Restored", "Jones.ftm");
                var restorer = root.Items.FindByType<TreeBackupController<BackupFileController>>().Single();
                Assert.True(restorer.Restore(Path.Combine(_folder, "Backups", "with.ftmb"), restored));
                // Fetched again because the restore opens the restored file; the FileName check
                // confirms it.
                data = (DataManager)root.Services.Get<IDataService>();
                Assert.Equal(restored, data.FileName);
                // People were stored as "Person /i/"; the expected "Person i" shows ToString drops
                // the slashes.
                Assert.Equal(new[] { "Person 0", "Person 1", "Person 2" }, data.People.GetAll().Select(p => p.ToString()).OrderBy(n => n));
                // After the restore the outside file is listed by name only, since it now sits in
                // the new media folder.
                Assert.Equal(new[] { "photo.jpg", "scan.png" }, data.Media.GetAll().Select(m => m.Filename));
                Assert.True(File.Exists(Path.Combine(_folder, "Restored", "Jones Media", "scan.png")));
                // The Sync_State table made by MakeTree does not survive the restore.
                Assert.Equal(0, Scalar(data, "SELECT count(*) FROM sqlite_master WHERE name = 'Sync_State'"));
                root.Terminate();
            }
        }

        [Fact]
        public void AnExportedPackageRestoresAsABackupDoes()
        {
            string tree = MakeTree(3, out _);
            string package = Path.Combine(_folder, "Backups", "Smith.ftmb");
            using (var form = new MainForm())
            {
                WorkItem root = Open(form, tree);
                // As ExportDialog.RunExport drives it for a tree package with media.
                var exporter = new FTMExportProvider { FileExt = "ftmb", ZipPassword = string.Empty };
                Assert.True(exporter.InitExport((DataManager)root.Services.Get<IDataService>(), package, true));
                Assert.True(exporter.RunExport());

                string restored = Path.Combine(_folder, "Restored", "Jones.ftm");
                var restorer = root.Items.FindByType<TreeBackupController<BackupFileController>>().Single();
                // No message box may appear while the package is restored.
                Assert.Empty(Answering(() => Assert.True(restorer.Restore(package, restored)), null));
                var data = (DataManager)root.Services.Get<IDataService>();
                Assert.Equal(new[] { "Person 0", "Person 1", "Person 2" }, data.People.GetAll().Select(p => p.ToString()).OrderBy(n => n));
                Assert.Equal(new[] { "photo.jpg", "scan.png" }, data.Media.GetAll().Select(m => m.Filename));
                Assert.True(File.Exists(Path.Combine(_folder, "Restored", "Jones Media", "scan.png")));
                root.Terminate();
            }
        }

        [Fact]
        public void ABackupTargetThatCannotBeWrittenIsReported()
        {
            string tree = MakeTree(1, out _);
            using (var form = new MainForm())
            {
                WorkItem root = Open(form, tree);
                // /proc: a folder in which no file can be made, even by root.
                Assert.Equal(new[] { GlobalStrings.ProductName }, BackUp(root, "/proc", "Smith.ftmb", false));
                Assert.False(File.Exists("/proc/Smith.ftmb"));
                root.Terminate();
            }
        }

        [Fact]
        public void CompactingKeepsTheDataAndDoesNotGrowTheFile()
        {
            // 300 people, of which 290 are deleted, leave free space in the file that compacting
            // can give back; the size is taken after the deletes.
            string tree = MakeTree(300, out _);
            using (var form = new MainForm())
            {
                WorkItem root = Open(form, tree);
                var data = (DataManager)root.Services.Get<IDataService>();
                foreach (IPerson person in data.People.GetAll().Skip(10).ToList())
                    data.People.Delete(person);
                long before = new FileInfo(tree).Length;

                // The compact dialog arrives as a CompactFileView; its chkBackup box is cleared
                // before it is accepted.
                var answers = Answering(() => new CompactHelper(root).CompactTree(), dialog =>
                {
                    ((CheckBox)dialog.Controls.Find("chkBackup", false)[0]).Checked = false;
                    dialog.AcceptButton.PerformClick();
                });

                Assert.Equal(new[] { GlobalStrings.CompactDialogTitle }, answers);
                Assert.True(new FileInfo(tree).Length < before);
                // The ten kept people stay in their order.
                Assert.Equal(Enumerable.Range(0, 10).Select(i => "Person " + i), data.People.GetAll().Select(p => p.ToString()));
                root.Terminate();
            }
        }

        // Smith.ftm with that many people, a picture in its media folder, one outside it (outside), and a sync table.
        private string MakeTree(int people, out string outside)
        {
            // The file name is fixed, so a test calls this once; the outside file sits in the test
            // folder, not in the media folder.
            string file = Path.Combine(_folder, "Smith.ftm");
            outside = Path.Combine(_folder, "scan.png");
            File.WriteAllText(outside, "scan");
            Directory.CreateDirectory(FileUtils.GetMediaDirectory(file));
            File.WriteAllText(Path.Combine(FileUtils.GetMediaDirectory(file), "photo.jpg"), "photo");
            IFtmFileDatabase storage = DbProviderFactory.Default.CreateStorageProvider(file);
            Assert.True(storage.Create());
            // The storage is created first, and the data provider is built on it.
            var data = new DataManager(DbProviderFactory.Default.CreateDataProvider(storage, true));
            for (int i = 0; i < people; i++)
                data.People.Create(new PersonData { Name = $"Person /{i}/", Sex = Sex.Female });
            data.Media.Create(new MediaData { Filename = "photo.jpg" });
            data.Media.Create(new MediaData { Filename = outside });
            // Run through Scalar on its own connection; CREATE gives no value, so Scalar returns
            // 0.
            Scalar(data, "CREATE TABLE Sync_State (TreeName TEXT, TreeId INTEGER)");
            // Closed so that Open can load the file afresh.
            data.Close();
            return file;
        }

        private static WorkItem Open(MainForm form, string tree)
        {
            WorkItem root = Program.CreateRootWorkItem(form);
            // The test goes on as soon as Fire returns, so it relies on the handlers opening the
            // tree before then.
            root.EventTopics["OpenFtmFile"].Fire(null, new EventArgs<Tuple<string, bool>>(Tuple.Create(tree, false)), root);
            return root;
        }

        // The backup dialog as BackupFileController makes it, shown in a window of its own: backs up to
        // the folder last picked, with or without media; gives the captions of the messages shown.
        private static List<string> BackUp(WorkItem root, string folder, string name, bool media)
        {
            // The value the view offers when rbtnCustomDirectory is chosen.
            ModuleSettings.Default.BackupCustomPath = folder;
            // A child WorkItem holds the view and whatever it builds, and is terminated after the
            // click.
            WorkItem backup = root.WorkItems.AddNew<WorkItem>();
            using (var host = new Form())
            {
                var view = backup.Items.AddNew<BackupFileView>();
                host.ClientSize = view.Size;
                host.Controls.Add(view);
                // Shown so the controls are created and Find (searching nested controls) reaches
                // them.
                host.Show();
                Assert.False(view.Controls.Find("chkIncludeHistoricalFacts", true)[0].Visible);
                ((RadioButton)view.Controls.Find("rbtnCustomDirectory", true)[0]).Checked = true;
                view.Controls.Find("textBackupFileName", true)[0].Text = name;
                ((CheckBox)view.Controls.Find("cboxIncludeExternalMedia", true)[0]).Checked = media;
                // PerformClick runs the backup; any message box it shows is closed by Answering.
                var answers = Answering(((Button)view.Controls.Find("btnOK", true)[0]).PerformClick, null);
                backup.Terminate();
                return answers;
            }
        }

        // Runs the action while a timer answers the windows it shows: message boxes are closed (their
        // captions are returned), a CompactFileView is handed to answer.
        internal static List<string> Answering(Action action, Action<Form> answer)
        {
            var captions = new List<string>();
            // A WinForms timer ticks on this thread, so its ticks run only while something pumps
            // messages, such as the modal loop of a dialog the action shows; it stops when
            // disposed after the action returns.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Copied with ToList because closing a form changes OpenForms while it is
                    // being walked.
                    foreach (Form shown in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                    {
                        // Matched by type name because the message box form's type is not
                        // referenced here.
                        if (shown.GetType().Name == "MessageBoxForm")
                        {
                            captions.Add(shown.Text);
                            shown.Close();
                        }
                        else if (shown is CompactFileView)
                        {
                            answer(shown);
                        }
                    }
                };
                timer.Start();
                action();
            }

            return captions;
        }

        private static long Scalar(DataManager data, string sql)
        {
            // Opens its own connection to the tree's file; a command with no result, such as
            // CREATE TABLE, yields 0.
            using (var connection = new SQLiteConnection("Data Source=" + data.FileName))
            using (var command = new SQLiteCommand(sql, connection.OpenAndReturn()))
                return Convert.ToInt64(command.ExecuteScalar() ?? 0L);
        }
    }
}
