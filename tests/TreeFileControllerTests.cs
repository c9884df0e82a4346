/*
 * Drives the tree file commands through the root WorkItem and watches their events. Each test
 * creates a root WorkItem around a MainForm and opens a file by firing the OpenFtmFile topic.
 * Listener records the opened and closed events. The tests then check the data service, the
 * recent-file list and what happens when the file is not a tree.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Data.NextDB;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.Tests
{
    public class TreeFileControllerTests : IDisposable
    {
        /// <summary>
        /// A unique temporary folder per test class instance keeps the tests' files apart; it is
        /// deleted with its contents in Dispose.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ftm-tests-" + Guid.NewGuid().ToString("N"));

        public TreeFileControllerTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        public class Listener
        {
            public string Opened;
            public bool Closed;

            /// <summary>
            /// ThreadOption.Publisher runs the handler on the firing thread during Fire, so the
            /// tests can assert on the fields right after firing.
            /// </summary>
            [EventSubscription("FtmDatabaseOpened", ThreadOption.Publisher)]
            public void OnOpened(object sender, EventArgs<string> e) => Opened = e.Data;

            [EventSubscription("FtmDatabaseClosed", ThreadOption.Publisher)]
            public void OnClosed(object sender, EventArgs e) => Closed = true;
        }

        [Fact]
        public void OpenFtmFileOpensTheTreeAsTheDataServiceAndCloseFtmDatabaseClosesIt()
        {
            string file = Path.Combine(_folder, "Smith.ftm");
            Assert.True(DbProviderFactory.Default.CreateStorageProvider(file).Create());

            using (MainForm form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                Listener listener = root.Items.AddNew<Listener>();

                // The tuple holds the path and a flag, false here.
                root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(file, false)), root);

                Assert.Equal(file, listener.Opened);
                Assert.Equal(file, root.Services.Get<IDataService>().FileName);
                // Opening a file puts it at the head of the recent-file list.
                Assert.Equal(file, Settings.Default.MRU[0].Filename);

                root.Commands["CloseFtmDatabase"].Execute();

                Assert.True(listener.Closed);
                Assert.Null(root.Services.Get<IDataService>());
                // The command leaves its success in the root WorkItem's state.
                Assert.Equal(true, root.State["CommandExecutionResult"]);
                root.Terminate();
            }
        }

        [Fact]
        public void AFileThatIsNotATreeIsRefusedAndTheOpenTreeStaysOpen()
        {
            string file = Path.Combine(_folder, "Smith.ftm");
            string notes = Path.Combine(_folder, "Notes.ftm");
            Assert.True(DbProviderFactory.Default.CreateStorageProvider(file).Create());
            File.WriteAllText(notes, "Notes, not a tree");

            using (MainForm form = new MainForm())
            using (var timer = new Timer { Interval = 50 })
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(file, false)), root);
                // A modal message box keeps pumping messages, so this WinForms timer still ticks
                // and closes it, which lets the second Fire return.
                timer.Tick += (sender, e) => Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList().ForEach(f => f.Close());
                timer.Start();

                root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(notes, false)), root);

                // After refusing the notes file, the data service still holds the tree opened
                // first.
                Assert.Equal(file, root.Services.Get<IDataService>().FileName);
                Program.Exit(root);
            }
        }
    }
}
