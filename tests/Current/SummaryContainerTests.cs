/*
 * Builds a two-person tree and hosts the project summary container in a child work item of the
 * root. It then opens the tree and waits for the summary to show its figures. The container must
 * hold exactly one summary panel, with the people count and home person filled in.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.DB;
using FTM.Data.NextDB;
using FTM.Shared;
using FTM.UI.PlanModule;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.Tests.Current
{
    public class SummaryContainerTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ftm-tests-" + Guid.NewGuid().ToString("N"));

        public SummaryContainerTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        // The sharing panels and the cloud widget host WPF (ElementHost), which Mono lacks: the work item stays
        // inactive, so the presenter does not pick a sharing panel, and only the summary part runs here.
        [Fact]
        public void TheContainerHostsTheSummaryOfTheOpenTree()
        {
            string file = Path.Combine(_folder, "Smith.ftm");
            IFtmFileDatabase storage = DbProviderFactory.Default.CreateStorageProvider(file);
            Assert.True(storage.Create());
            DataManager data = new DataManager(DbProviderFactory.Default.CreateDataProvider(storage, true));
            IPerson ann = data.People.Create(new PersonData { Name = "Ann /Smith/", Sex = Sex.Female });
            data.People.Create(new PersonData { Name = "John /Smith/", Sex = Sex.Male });
            // The first person becomes the home person, and the tree is closed before the program
            // opens the file.
            data.HomePerson = ann.ID;
            data.Close();

            using (MainForm form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                // The container lives in a child work item, which is terminated on its own before
                // the tree is closed.
                WorkItem plan = root.WorkItems.AddNew<WorkItem>();
                PlanProjectSummaryContainerControl container = plan.SmartParts.AddNew<PlanProjectSummaryContainerControl>();
                root.Workspaces[Program.MainWorkspace].Show(container);
                form.Show();

                root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(file, false)), root);
                // Activating is called by hand after the open. The figures then arrive through
                // later UI messages, so DoEvents runs until the count reads 2 or ten seconds pass.
                container.Activating();
                DateTime deadline = DateTime.Now.AddSeconds(10);
                while (Text(container, "valuePeopleCount") != "2" && DateTime.Now < deadline)
                {
                    Application.DoEvents();
                }

                Assert.Single(container.Controls.OfType<PlanProjectSummaryPanel>());
                // The home person's name is shown without the slashes around the surname.
                Assert.Equal(new[] { "2", "Ann Smith" }, new[] { Text(container, "valuePeopleCount"), Text(container, "valueRootPerson") });
                plan.Terminate();
                root.Commands["CloseFtmDatabase"].Execute();
                root.Terminate();
            }
        }

        /// <summary>
        /// Find searches nested controls too; [0] throws if no control has that name.
        /// </summary>
        private static string Text(Control view, string name) => view.Controls.Find(name, true)[0].Text;
    }
}
