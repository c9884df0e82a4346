/*
 * Tests the open tree's link with its online tree, using a tree whose one person has a portrait
 * file missing from disk. UploadAndLink passes a callback to the inherited Upload. That callback
 * asserts that the controller's upload succeeded, then hands the root, the tree and the sync
 * manager to the test. One test retries the failed media after creating the file; the other
 * unlinks the tree and checks the file, the sync projects and the online store.
 */
using System;
using System.IO;
using System.Data.SQLite;
using System.Linq;
using System.Threading;
using FTM.Data;
using FTM.Data.DB;
using FTM.Data.DF.Utils;
using FTM.Data.NextDB;
using FTM.Export;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.Sync.Data;
using FTM.Sync.Shared;
using FTM.Tests.Online;
using FTM.UI;
using FTM.UI.PlanModule.SpecificSyncEntities;
using FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.ProblematicMedia.Models;
using FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.ProblematicMedia.ViewModels;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;
using WebServiceProxies;
using Xunit;
using Sex = MyFamily.Shared.Interfaces.Sex;

namespace FTM.Tests.Current
{
    /// <summary>The open tree's link with its online tree: the media its upload missed, and unlinking it.</summary>
    public class SharingLinkTests : OnlineStoreFolder
    {
        [Fact]
        public void AMediaFileThatFailedToUploadIsListedAndARetryAfterItIsBackUploadsIt()
        {
            string file = JohnTree(out string photo);
            UploadAndLink(file, (root, data, sync) =>
            {
                // Built from the tree's media and the sync manager, the list must hold one row,
                // for the portrait the upload could not find.
                var list = new DialogViewModel(new DialogModel((MediaManager)data.Media, sync));
                var row = list.Items.Single();
                Assert.Equal(new[] { "John", "NotFound" }, new[] { row.Model.MediaName, row.Model.State });

                // Writing any bytes to the expected path lets the retry of the selected row find
                // the file.
                File.WriteAllBytes(photo, new byte[] { 1, 2, 3 });
                row.IsSelected = true;
                list.OkCommand.Execute(null);

                // After OK, nothing is listed as failed, and the online store's media folder holds
                // the file under the name the store recorded.
                Assert.Empty(sync.GetFailedMedia());
                var tree = OnlineTreeStore.ListTrees("tester").Single();
                Assert.True(File.Exists(Path.Combine(OnlineTreeStore.MediaFolder(tree.TreeId), tree.Media.Single().FileName)));
            });
        }

        [Fact]
        public void UnlinkingALinkedTreeLeavesAFileWithNoLinkAndNoSyncProjectsEntry()
        {
            string file = JohnTree(out _);
            // treeId is captured by the lambda so it can be checked after UploadAndLink returns.
            long treeId = 0;
            UploadAndLink(file, (root, data, sync) =>
            {
                treeId = sync.GetCurrentState().TreeId;
                // The single SyncLinkController among the root's items does the unlinking, after
                // which the manager reports no current state.
                root.Items.FindByType<SyncLinkController>().Single().Unlink();
                Assert.Null(sync.GetCurrentState());
            });

            Assert.Null(new SyncProjects(true).FindProject(treeId));
            // ProviderDB's test of a linked tree file (any Sync_ table) finds none.
            using (var connection = new SQLiteConnection("Data Source=" + file))
            {
                connection.Open();
                // The $ escape makes the underscore literal. Sync_Person matches, but SyncXPerson,
                // which an unescaped _ wildcard would also match, does not; count(*) comes back as
                // a long, hence 0L.
                using (var command = new SQLiteCommand("SELECT count(*) FROM sqlite_master WHERE type = 'table' and name LIKE 'Sync$_%' ESCAPE '$'", connection))
                    Assert.Equal(0L, command.ExecuteScalar());
            }
            // Unlinking leaves the online tree itself in the store.
            Assert.Single(OnlineTreeStore.ListTrees("tester"));
        }

        /// <summary>Opens the tree as the program does and uploads it as the InitialSyncToAncestry handler does (exported by the upload dialog's export), then runs test on the linked tree.</summary>
        private void UploadAndLink(string file, Action<WorkItem, DataManager, FTM.Sync.Composite.SyncManager> test)
        {
            Upload(file, (root, controller, data, entity) =>
            {
                Assert.True(controller.Upload(entity, CancellationToken.None));
                test(root, data, (FTM.Sync.Composite.SyncManager)root.Services.Get<ISyncService>());
            });
        }

        /// <summary>John Smith with a portrait whose file is not there (photo: where it belongs).</summary>
        private string JohnTree(out string photo)
        {
            string file = Path.Combine(_folder, "John.ftm");
            IFtmFileDatabase storage = DbProviderFactory.Default.CreateStorageProvider(file);
            Assert.True(storage.Create());
            IFtmDatabaseNext db = DbProviderFactory.Default.CreateDataProvider(storage, true);
            // The person, the name and the media link are committed together in one transaction.
            using (IDQTransaction transaction = db.BeginTransaction())
            {
                IDbPerson john = db.DbPersonManager.CreatePerson(0, Guid.Empty);
                IDbFact name = db.DbFactManager.CreateFact(john, FactTypeID.Name);
                name.Text = "John /Smith/";
                db.DbFactManager.SaveObject(name);
                john.SetFactPreferred(name);
                // The media record names john.jpg and is linked to the person's row, but no such
                // file is written.
                db.DbMediaFileManager.LinkMediaFile(db.DbMediaFileManager.CreateMediaFile("john.jpg", "John"), NextDbUtil.TableID.PERSON, john.ID);
                transaction.Commit();
                new DataManager(db).HomePerson = john.ID;
            }

            photo = Path.Combine(db.MediaDirectory, "john.jpg");
            // Only the media directory is created, so the portrait file is absent when the tree is
            // uploaded.
            Directory.CreateDirectory(db.MediaDirectory);
            db.Close();
            return file;
        }
    }
}
