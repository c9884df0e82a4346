using System;
using System.IO;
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

                root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(file, false)), root);

                Assert.Equal(file, listener.Opened);
                Assert.Equal(file, root.Services.Get<IDataService>().FileName);
                Assert.Equal(file, Settings.Default.MRU[0].Filename);

                root.Commands["CloseFtmDatabase"].Execute();

                Assert.True(listener.Closed);
                Assert.Null(root.Services.Get<IDataService>());
                Assert.Equal(true, root.State["CommandExecutionResult"]);
                root.Terminate();
            }
        }
    }
}
