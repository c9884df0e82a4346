/*
 * Checks the project summary panel and the change log against trees made for each test. One test
 * builds a tree with a birth, a marriage, home and current persons and a backup time, then
 * compares every summary field. The other tests start from a tree with no home person, where
 * OpenAndPickJohn presses the home person button and a timer answers the picker. They then check
 * the chosen home person and its undo entry, and the change log after the tree is reopened. Each
 * test closes its tree before terminating the root.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.DB;
using FTM.Data.NextDB;
using FTM.Shared;
using FTM.Shared.Commands;
using FTM.Shared.Controls.WPFConverters;
using FTM.UI.Common;
using FTM.UI.Common.ChangeLogControl;
using FTM.UI.PlanModule;
using FTM.UI.PlanModule.Views.PlanProjectChangesPanel;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.Tests.Current
{
    public class SummaryTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ftm-tests-" + Guid.NewGuid().ToString("N"));

        public SummaryTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void TheSummaryShowsTheCountsAndHomePersonOfATreeMadeForTheTest()
        {
            string file = Path.Combine(_folder, "Smith.ftm");
            // The seconds are zero because the backup time is stored in the "g" format, which
            // keeps only hours and minutes.
            DateTime backup = new DateTime(2024, 3, 12, 15, 45, 0);
            MakeTree(file, backup);

            using (MainForm form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                PlanProjectSummaryPanel view = root.SmartParts.AddNew<PlanProjectSummaryPanel>();
                // The panel is shown in the main workspace and the form made visible before the
                // tree opens.
                root.Workspaces[Program.MainWorkspace].Show(view);
                form.Show();

                root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(file, false)), root);

                DateTime deadline = DateTime.Now.AddSeconds(10);
                // Both counts arrive through UI messages, so messages are pumped until each has
                // its expected value or ten seconds pass.
                while ((Text(view, "valuePeopleCount") != "3" || Text(view, "valueMarriageCount") != "1") && DateTime.Now < deadline)
                {
                    Application.DoEvents();
                }

                Assert.Equal(new[] { "3", "1" }, new[] { Text(view, "valuePeopleCount"), Text(view, "valueMarriageCount") });
                // The lifespan is the birth year followed by a dash, since the tree has no death
                // fact.
                Assert.Equal(new[] { "Ann Smith", "1950-", "John Smith" },
                    new[] { Text(view, "valueRootPerson"), Text(view, "valueRootPersonLifespan"), Text(view, "valueCurrentPerson") });
                // Assert.Same requires the exact shared image objects: female for the home person
                // and male for the current person.
                Assert.Same(GlobalResources.female_pink, ((PictureBox)view.Controls.Find("pictRootPerson", true)[0]).Image);
                Assert.Same(GlobalResources.male_blue, ((PictureBox)view.Controls.Find("pictCurrentPerson", true)[0]).Image);
                // The size is in whole kilobytes rounded down, with digit grouping; for example,
                // 2,097,152 bytes gives 2,048 KB under comma grouping.
                Assert.Equal($"{new FileInfo(file).Length / 1024:N0} KB", Text(view, "valueFileSize"));
                // Formatting the expected text with the same converter keeps the check independent
                // of the culture's date format.
                Assert.Equal(GlobalDateTimeFormatConverter.ConvertToString(backup, null), Text(view, "valueLastBackup"));

                root.Commands["CloseFtmDatabase"].Execute();
                // Closing the tree clears the panel's fields.
                Assert.Equal("", Text(view, "valueRootPerson"));
                root.Terminate();
            }
        }

        [Fact]
        public void ATreeWithNoHomePersonGetsThePickedOne()
        {
            using (MainForm form = new MainForm())
            {
                WorkItem root = OpenAndPickJohn(form, out PlanProjectSummaryPanel view);
                IDataService data = root.Services.Get<IDataService>();
                // The picked person is now the tree's home person and is shown in the panel.
                Assert.Equal("John Smith", data.People.Get(data.HomePerson).ToString());
                Assert.Equal("John Smith", Text(view, "valueRootPerson"));
                // Picking made exactly one undoable command, whose description names the chosen
                // person.
                Assert.Equal("Set home person: John Smith", root.Services.Get<CommandManager>().UndoCommands.Single().Description);
                root.Commands["CloseFtmDatabase"].Execute();
                root.Terminate();
            }
        }

        [Fact]
        public void TheChangeLogListsAChangeAfterTheTreeIsReopened()
        {
            using (MainForm form = new MainForm())
            {
                WorkItem root = OpenAndPickJohn(form, out _);
                PersonID john = root.Services.Get<IDataService>().HomePerson;
                string file = root.Services.Get<IDataService>().FileName;
                // The tree is closed and reopened, so the change log must come from what was
                // stored in the file.
                root.Commands["CloseFtmDatabase"].Execute();
                root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(file, false)), root);

                // The change log's presenter made with the tree open, and refreshed as its view does when shown.
                ChangeLogViewModel model = root.Items.AddNew<PlanProjectChangesPanelPresenter>().GetModel();
                // Refresh(false) fills the entries the way the view does when shown; only the home
                // person change is expected.
                model.Refresh(false);
                Command change = model.Entries.Single();
                // The entry's owner is People, and its item id is the home person's id as an int.
                Assert.Equal(new object[] { "Set home person: John Smith", CommandOwner.People, (int)john }, new object[] { change.Description, change.Owner, change.ItemId });
                root.Commands["CloseFtmDatabase"].Execute();
                root.Terminate();
            }
        }

        // A tree of Ann and John with no home person, opened through the start with the summary shown, where
        // "Home person:" is pressed and John picked (a timer types his name in the picker and presses OK).
        private WorkItem OpenAndPickJohn(MainForm form, out PlanProjectSummaryPanel view)
        {
            string file = Path.Combine(_folder, "New.ftm");
            IFtmFileDatabase storage = DbProviderFactory.Default.CreateStorageProvider(file);
            Assert.True(storage.Create());
            DataManager data = new DataManager(DbProviderFactory.Default.CreateDataProvider(storage, true));
            data.People.Create(new PersonData { Name = "Ann /Smith/", Sex = Sex.Female });
            data.People.Create(new PersonData { Name = "John /Smith/", Sex = Sex.Male });
            // The tree is closed with no home person set.
            data.Close();

            WorkItem root = Program.CreateRootWorkItem(form);
            view = root.SmartParts.AddNew<PlanProjectSummaryPanel>();
            root.Workspaces[Program.MainWorkspace].Show(view);
            form.Show();
            root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(file, false)), root);
            // The timer starts before the button click because the picker is shown modally; each
            // Tick types the name into the picker's only text box and presses OK.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Only a visible picker is answered, so ticks before it appears do nothing.
                    FindPersonDialog picker = Application.OpenForms.OfType<FindPersonDialog>().FirstOrDefault(f => f.Visible);
                    if (picker != null)
                    {
                        picker.Controls.OfType<TextBox>().Single().Text = "John";
                        picker.AcceptButton.PerformClick();
                    }
                };
                timer.Start();
                view.btnIndex.PerformClick();
            }

            return root;
        }

        // Ann (born 1950, the home person), and John (the current person) married to Mary; backed up at backup.
        private static void MakeTree(string file, DateTime backup)
        {
            IFtmFileDatabase storage = DbProviderFactory.Default.CreateStorageProvider(file);
            Assert.True(storage.Create());
            DataManager data = new DataManager(DbProviderFactory.Default.CreateDataProvider(storage, true));
            try
            {
                IPerson ann = data.People.Create(new PersonData { Name = "Ann /Smith/", Sex = Sex.Female });
                IPerson john = data.People.Create(new PersonData { Name = "John /Smith/", Sex = Sex.Male });
                IPerson mary = data.People.Create(new PersonData { Name = "Mary /Jones/", Sex = Sex.Female });
                // The birth and the marriage are written through the lower-level managers, using
                // each person's row fetched by id.
                IDbPerson annRow = data.NextDB.DbPersonManager.Get((int)ann.ID);
                IDbFact birth = data.NextDB.DbFactManager.CreateFact(annRow, FactTypeID.Birth);
                birth.Date = "1950-03-01";
                data.NextDB.DbFactManager.SaveObject(birth);
                annRow.SetFactPreferred(birth);
                IDbRelationship couple = data.NextDB.DbRelationshipManager.CreateRelationship(data.NextDB.DbPersonManager.Get((int)john.ID), data.NextDB.DbPersonManager.Get((int)mary.ID));
                couple.Status = (int)RelationshipStatus.Marriage;
                data.NextDB.DbRelationshipManager.SaveObject(couple);
                data.HomePerson = ann.ID;
                data.CurrentPerson = john.ID;
                // The backup time is kept as text in the current culture's general short date and
                // time format.
                data.Settings.FileBackupDate = backup.ToString("g");
            }
            finally
            {
                // finally closes the tree even when a step above throws.
                data.Close();
            }
        }

        private static string Text(Control view, string name) => view.Controls.Find(name, true)[0].Text;
    }
}
