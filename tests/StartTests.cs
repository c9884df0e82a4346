using FTM;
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
    }
}
