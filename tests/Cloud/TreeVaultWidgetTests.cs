/*
 * Checks the tree backup widget's flows against the cloud store. A newer stored version replaces a
 * local tree through a download entity, and the open tree is uploaded and linked when the widget's
 * sync event fires. A manual sync sends changes, and an edit under auto backup produces a new
 * stored version. OpenBackedUp opens a tree and uploads it with auto backup on, waiting for the
 * upload service's finish event. AddPerson writes a named person straight into the database, and
 * CreateTree builds tree files with it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FTM.Data;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Tasks;
using FTM.Data.DB;
using FTM.Data.NextDB;
using FTM.Shared;
using FTM.Shared.Commands;
using FTM.Shared.TreeVault;
using FTM.UI.PlanModule.SMKSyncEntities;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared.Interfaces;
using Sync.SMK;
using Sync.SMK.FTMCloud.Model;
using Sync.SMK.Merge;
using Xunit;

namespace FTM.Tests.Cloud
{
    public class TreeVaultWidgetTests : CloudStoreFolder
    {
        [Fact]
        public void ANewerVersionInTheStoreDownloadedThroughTheEntityReplacesTheTreesPeople()
        {
            string file = Path.Combine(_folder, "Smith.ftm");
            // The local file starts with one person and the file elsewhere has three, so the count
            // shows which content ended up in the local file.
            CreateTree(file, "Ann /Smith/");
            string newer = Path.Combine(_folder, "elsewhere", "Smith.ftm");
            CreateTree(newer, "Ann /Smith/", "John /Smith/", "Mary /Smith/");

            using (MainForm form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                IDocumentsCloudService documents = root.Services.Get<ICloudSyncService>().Documents;
                DocumentGetResponse first = documents.UploadDocument(new DocumentGetResponse { DocName = "Smith" }, file, null, CancellationToken.None).Result;
                // Uploading with the first document's SyncId stores the larger tree as a newer
                // version of the same document rather than as a second document.
                documents.UploadDocument(new DocumentGetResponse { DocName = "Smith", SyncId = first.SyncId }, newer, null, CancellationToken.None).Wait();

                // Off the UI thread, whose messages nobody pumps while the test waits.
                Task.Run(async () =>
                {
                    using (var entity = new SMKDownloadSyncEntity(documents, first.SyncId))
                    {
                        // Each step is awaited in turn: lock the document, download it over the
                        // local file, start the deferred media download, then send an empty change
                        // list.
                        await entity.LockDocument();
                        await entity.DownloadDocument(file);
                        entity.InitiateDefferedMediaDownloading();
                        await entity.SendChanges(new List<Change>());
                    }
                }).Wait();

                // The file is opened only after the entity is done, so the program reads what the
                // download wrote.
                root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(file, false)), root);
                IDataService tree = root.Services.Get<IDataService>();
                // All three names of the newer version must be present, sorted so storage order
                // does not matter.
                Assert.Equal(new[] { "Ann /Smith/", "John /Smith/", "Mary /Smith/" }, tree.People.GetAll().Select(p => p.Name.Text).OrderBy(n => n));
                root.Commands["CloseFtmDatabase"].Execute();
                root.Terminate();
            }
        }

        [Fact]
        public void TheOpenTreeBackedUpAsTheWidgetAsksIsInTheStoreAndLinked()
        {
            string file = Path.Combine(_folder, "Smith.ftm");
            CreateTree(file, "Ann /Smith/", "John /Smith/");

            using (MainForm form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(file, false)), root);
                // TrySetResult ignores any later UploadFinished, so a second event cannot throw.
                var finished = new TaskCompletionSource<bool>();
                root.Services.Get<ISmkCloudTreeUploadService>().UploadFinished += ok => finished.TrySetResult(ok);

                // What the widget's upload command (TreeVaultWidgetViewModel.UploadTree) does for a tree not yet linked.
                var tree = (DataManager)root.Services.Get<IDataService>();
                // Auto backup is reset first, so the later assertion shows that the upload turned
                // it back on.
                tree.Settings.ResetTreeVaultAutoBackup();
                // Global publication scope delivers the event to subscribers in every work item,
                // not only those under root.
                root.EventTopics["UpdateTreeVaultSync"].Fire(this, new TreeVaultEventArgs { HasToBeUploaded = true }, root, PublicationScope.Global);

                // Wait returns false after 30 seconds, and the upload's result must also be true.
                Assert.True(finished.Task.Wait(TimeSpan.FromSeconds(30)) && finished.Task.Result);
                DocumentGetResponse listed = root.Services.Get<ICloudSyncService>().Documents.GetListOfDocuments(TimeSpan.Zero, CancellationToken.None).Result.Single();
                // The expected name matches the file's base name, with two people counted and the
                // file's URI as the last location.
                Assert.Equal(new object[] { "Smith", 2, new Uri(file).AbsoluteUri }, new object[] { listed.DocName, listed.PersonsCount, listed.LastFileLocationURI });
                // The open tree's journal now holds the stored document's id, which ties the tree
                // to that document.
                Assert.Equal(listed.SyncId, tree.NextDB.TreeVaultJournalJournalProvider.SyncId.ToString());
                Assert.True(tree.Settings.TreeVaultAutoBackup);
                var watcher = root.Services.Get<IExistenceOriginalFileWatcher>();
                // The watcher's status is polled with plain sleeps and no message pumping, for up
                // to about five seconds.
                for (int i = 0; i < 500 && watcher.OriginalFileStatus != OriginalFileStatus.FileExist; i++)
                {
                    Thread.Sleep(10);
                }

                Assert.Equal(file, watcher.OriginalFilePath);
                root.Commands["CloseFtmDatabase"].Execute();
                root.Terminate();
            }
        }

        [Fact]
        public void BackUpNowSendsTheLinkedTreesChangesToTheStore()
        {
            string file = Path.Combine(_folder, "Smith.ftm");
            CreateTree(file, "Ann /Smith/");

            using (MainForm form = new MainForm())
            {
                WorkItem root = OpenBackedUp(form, file);
                var tree = (DataManager)root.Services.Get<IDataService>();
                IFileSyncSmkCloudService sync = root.Services.Get<IFileSyncSmkCloudService>();
                // Auto sync is on because OpenBackedUp turned auto backup on before uploading.
                Assert.True(sync.AutoSyncEnabled);
                // The person goes straight into the open database, and SyncNow(false) is waited on
                // so the store has the change before the listing.
                AddPerson(tree.NextDB, "John /Smith/");
                sync.SyncNow(false).Wait();

                DocumentGetResponse listed = root.Services.Get<ICloudSyncService>().Documents.GetListOfDocuments(TimeSpan.Zero, CancellationToken.None).Result.Single();
                // The count rises from one to two, and the tree stays linked to the same document.
                Assert.Equal(new object[] { 2, listed.SyncId }, new object[] { listed.PersonsCount, tree.NextDB.TreeVaultJournalJournalProvider.SyncId.ToString() });
                root.Commands["CloseFtmDatabase"].Execute();
                // Closing the tree must also remove the sync service from the root's services.
                Assert.Null(root.Services.Get<IFileSyncSmkCloudService>());
                root.Terminate();
            }
        }

        [Fact]
        public void AnEditOfALinkedTreeWithAutoBackupOnGivesTheStoreANewVersion()
        {
            string file = Path.Combine(_folder, "Smith.ftm");
            CreateTree(file, "Ann /Smith/");

            using (MainForm form = new MainForm())
            {
                WorkItem root = OpenBackedUp(form, file);
                var tree = (DataManager)root.Services.Get<IDataService>();
                var synced = new TaskCompletionSource<Guid>();
                // The handler is attached before the edit so the sync's finish, which carries the
                // document id, is not missed.
                root.Services.Get<IFileSyncSmkCloudService>().SyncFinished += id => synced.TrySetResult(id);

                // The task is created inside a command scope that the using block closes; this
                // edit must set off the automatic sync the test waits for.
                using (TaskCommandCreator.Create<CommandCreateTask>(CommandOwner.NoOwner))
                {
                    tree.Tasks.Create(new TaskData { Text = "Visit the archive" });
                }

                Assert.True(synced.Task.Wait(TimeSpan.FromSeconds(30)));
                // The id reported by SyncFinished looks up the document, whose version must be
                // "2", one past the version from the upload in OpenBackedUp.
                Assert.Equal("2", root.Services.Get<ICloudSyncService>().Documents.GetDocument(synced.Task.Result.ToString()).GetSyncStatus(TimeSpan.Zero).Result.Version);
                root.Commands["CloseFtmDatabase"].Execute();
                root.Terminate();
            }
        }

        // Opens the tree and backs it up to the store with auto backup on, as the widget's upload options do.
        private WorkItem OpenBackedUp(MainForm form, string file)
        {
            WorkItem root = Program.CreateRootWorkItem(form);
            root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(file, false)), root);
            var uploaded = new TaskCompletionSource<bool>();
            // The handler is attached before the command runs, so a quick finish is still caught.
            root.Services.Get<ISmkCloudTreeUploadService>().UploadFinished += ok => uploaded.TrySetResult(ok);
            ((DataManager)root.Services.Get<IDataService>()).Settings.TreeVaultAutoBackup = true;
            // Auto backup is set before REUploadToTreeVault, so the linked tree has auto sync on,
            // which the tests above rely on.
            root.Commands["REUploadToTreeVault"].Execute();
            // Fails the calling test when no successful finish arrives within 30 seconds.
            Assert.True(uploaded.Task.Wait(TimeSpan.FromSeconds(30)) && uploaded.Task.Result);
            return root;
        }

        private static void AddPerson(IFtmDatabaseNext db, string name)
        {
            // A name fact is saved and made the person's preferred fact, with no transaction
            // around these steps.
            IDbPerson person = db.DbPersonManager.CreatePerson(0, Guid.Empty);
            IDbFact fact = db.DbFactManager.CreateFact(person, FactTypeID.Name);
            fact.Text = name;
            db.DbFactManager.SaveObject(fact);
            person.SetFactPreferred(fact);
        }

        private static void CreateTree(string file, params string[] names)
        {
            // The folder is created first because the second tree lives in a subfolder that does
            // not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            IFtmFileDatabase storage = DbProviderFactory.Default.CreateStorageProvider(file);
            Assert.True(storage.Create());
            IFtmDatabaseNext db = DbProviderFactory.Default.CreateDataProvider(storage, true);
            foreach (string name in names)
            {
                AddPerson(db, name);
            }

            // No home person is set; the DataManager is made only to close the tree.
            new DataManager(db).Close();
        }
    }
}
