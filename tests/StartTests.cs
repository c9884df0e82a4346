using System;
using System.Drawing;
using System.IO;
using FTM;
using FTM.Data.NextDB;
using FTM.Shared;
using FTM.UI.PlanModule.Views.PlanProjectSummaryPanel;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.SmartClient.Library;
using Xunit;

namespace FTM.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheStartOpensTheMainWindowAroundAnActiveRootWorkItem()
        {
            using (MainForm form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                form.Show();

                Assert.True(form.Visible);
                Assert.Same(form.Workspace, root.Workspaces[Program.MainWorkspace]);
                Assert.Same(root, ((WorkItemActivationService)root.Services.Get<IWorkItemActivationService>(true)).ActiveWorkItem);
                Assert.NotNull(root.Workspaces[Program.ModalWindows]);
                root.Terminate();
            }
        }

        // The summary's cloud widget panel reads the widget's instance from its WorkItem's parent, where the
        // start puts it (under Mono, without WPF, there is none to find).
        [Fact]
        public void TheModulesPanelsReachTheWidgetInstanceThroughTheModulesWorkItem()
        {
            using (MainForm form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                WorkItem module = Program.CreateModuleWorkItem(root);
                var presenter = module.Items.AddNew<PlanProjectTreeVaultPresenter>();

                Assert.Null(presenter.GetModel());
                Assert.Equal(WorkItemStatus.Active, module.Status);
                Program.Exit(root);
            }
        }

        // The exit path closes the open tree (the main panel then clears LastOpenedProject, so the next start
        // reopens CurrentProject) and saves the settings: a recent-list change not saved yet and the defaults
        // of settings never changed are read back.
        [Fact]
        public void TheExitPathClosesTheTreeAndSavesTheSettingsWithTheirDefaults()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ftm-tests-" + Guid.NewGuid().ToString("N"));
            string file = Path.Combine(folder, "Smith.ftm");
            Directory.CreateDirectory(folder);
            Assert.True(DbProviderFactory.Default.CreateStorageProvider(file).Create());
            try
            {
                using (MainForm form = new MainForm())
                {
                    WorkItem root = Program.CreateRootWorkItem(form);
                    var listener = root.Items.AddNew<TreeFileControllerTests.Listener>();
                    root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(file, false)), root);
                    Settings.Default.MRU.Add(new MRUItem(Path.Combine(folder, "Jones.ftm")));

                    Program.Exit(root);
                    Assert.True(listener.Closed);
                }

                Settings.Default.Reload();
                Assert.Equal(file, Settings.Default.CurrentProject);
                Assert.NotNull(Settings.Default.MRU.Find(Path.Combine(folder, "Jones.ftm")));
                Assert.Equal(SystemColors.Window, Settings.Default.WindowColor);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
