using System;
using System.IO;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.DB;
using FTM.Data.NextDB;
using FTM.Shared;
using FTM.Shared.Controls.WPFConverters;
using FTM.UI.PlanModule;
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
            DateTime backup = new DateTime(2024, 3, 12, 15, 45, 0);
            MakeTree(file, backup);

            using (MainForm form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                PlanProjectSummaryPanel view = root.SmartParts.AddNew<PlanProjectSummaryPanel>();
                root.Workspaces[Program.MainWorkspace].Show(view);
                form.Show();

                root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(file, false)), root);

                DateTime deadline = DateTime.Now.AddSeconds(10);
                while ((Text(view, "valuePeopleCount") != "3" || Text(view, "valueMarriageCount") != "1") && DateTime.Now < deadline)
                {
                    Application.DoEvents();
                }

                Assert.Equal(new[] { "3", "1" }, new[] { Text(view, "valuePeopleCount"), Text(view, "valueMarriageCount") });
                Assert.Equal(new[] { "Ann Smith", "1950-", "John Smith" },
                    new[] { Text(view, "valueRootPerson"), Text(view, "valueRootPersonLifespan"), Text(view, "valueCurrentPerson") });
                Assert.Same(GlobalResources.female_pink, ((PictureBox)view.Controls.Find("pictRootPerson", true)[0]).Image);
                Assert.Same(GlobalResources.male_blue, ((PictureBox)view.Controls.Find("pictCurrentPerson", true)[0]).Image);
                Assert.Equal($"{new FileInfo(file).Length / 1024:N0} KB", Text(view, "valueFileSize"));
                Assert.Equal(GlobalDateTimeFormatConverter.ConvertToString(backup, null), Text(view, "valueLastBackup"));

                root.Commands["CloseFtmDatabase"].Execute();
                Assert.Equal("", Text(view, "valueRootPerson"));
                root.Terminate();
            }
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
                data.Settings.FileBackupDate = backup.ToString("g");
            }
            finally
            {
                data.Close();
            }
        }

        private static string Text(Control view, string name) => view.Controls.Find(name, true)[0].Text;
    }
}
