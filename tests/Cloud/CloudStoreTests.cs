/*
 * Drives the cloud store through the program's real root work item. Trees are built on disk, then
 * uploaded, listed, downloaded and deleted through the cloud sync service, and the storage
 * indicator and tree-opening events are checked against them. Each test creates the main form and
 * root work item, works through services fetched from the root, and closes any opened tree before
 * terminating the root. Restore repeats the steps of a backup restore. Pump lets UI-thread work
 * run while a condition is awaited, and CreateTree writes the tree files the tests start from.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.DB;
using FTM.Data.NextDB;
using FTM.Shared;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault.ViewModels;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;
using Sync.SMK;
using Sync.SMK.FTMCloud;
using Sync.SMK.FTMCloud.Model;
using Sync.SMK.Services;
using Xunit;

namespace FTM.Tests.Cloud
{
    public class CloudStoreTests : CloudStoreFolder
    {
        [Fact]
        public void AnUploadedTreeIsListedWithItsCountsCountsAgainstTheUnpaidCapacityAndIsGoneOnceDeleted()
        {
            string file = Path.Combine(_folder, "Smith.ftm");
            CreateTree(file, "Ann /Smith/", "John /Smith/");
            // The file's own counts and home person feed the upload model, so the listing can be
            // compared with what the file holds.
            TreeFileInfo info = DbProviderFactory.Default.GetFileInfo(file);

            using (MainForm form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                ICloudSyncService cloud = root.Services.Get<ICloudSyncService>();
                var model = new DocumentGetResponse { DocName = "Smith", PersonsCount = info.PeopleCount, HomePerson = info.HomePersonName, LastFileLocationURI = file };
                // No callback is passed, and Result blocks until the upload finishes; the returned
                // SyncId is kept for the delete further down.
                DocumentGetResponse uploaded = cloud.Documents.UploadDocument(model, file, null, CancellationToken.None).Result;

                DocumentGetResponse listed = cloud.Documents.GetListOfDocuments(TimeSpan.Zero, CancellationToken.None).Result.Single();
                // Comparing one array keeps the four fields in a single assertion, including the
                // flag that the upload already holds its database.
                Assert.Equal(new object[] { "Smith", 2, "Ann /Smith/", true }, new object[] { listed.DocName, listed.PersonsCount, listed.HomePerson, listed.DatabaseAlreadyUploaded });
                // The listed size is in kilobytes rounded up: a 2049-byte file gives (2049 + 1023)
                // / 1024 = 3072 / 1024 = 3.
                Assert.Equal((new FileInfo(file).Length + 1023) / 1024, listed.DBSize);

                // Online (the online service answers), the indicator asks for the sizes as it is made.
                var indicator = new TreeVaultStorageIndicatorViewModel(root);
                Assert.True(indicator.IsVisible);
                // The indicator fills its figures later on the UI thread, so messages are pumped
                // until the percentage shows up. Pump stops quietly after its tries, and the
                // asserts that follow then report the timeout.
                Pump(() => indicator.PercentageUsage > 0);
                Assert.Equal(0.01, indicator.Usage);
                // The percentage is the listed size over the unpaid capacity, both in kilobytes,
                // matched to nine decimal places.
                Assert.Equal((double)listed.DBSize / UserProfileService.FreeCapacityKb, indicator.PercentageUsage, 9);
                Assert.StartsWith("0.01 GB of 2 GB used", indicator.UsageText);
                Assert.False(indicator.IsStorageAboutToFullAndCanBeUpgrade);

                cloud.Documents.DeleteDocument(uploaded.SyncId).Wait();
                Assert.Empty(cloud.Documents.GetListOfDocuments(TimeSpan.Zero, CancellationToken.None).Result);
                // The listing is empty at once after the delete, but the indicator drops to zero
                // only after its UI-thread refresh has run.
                Pump(() => indicator.Usage == 0);
                Assert.Equal(0, indicator.Usage);
                // The indicator is disposed and the root terminated before the form's using block
                // ends.
                indicator.Dispose();
                root.Terminate();
            }
        }

        /// <summary>
        /// The restore of NewBackupVM, step by step: its view model needs WPF as it is made (its sort view), so the
        /// steps it takes are run here: the download through the program's aggregator into temporary files, the copy
        /// to the chosen place, and the open through OpenFtmFile with the link path.
        /// </summary>
        [Fact]
        public void ARestoredBackupIsATreeFileWithTheSamePeople()
        {
            string file = Path.Combine(_folder, "Smith.ftm");
            CreateTree(file, "Ann /Smith/", "John /Smith/");
            string target = Path.Combine(_folder, "Restored", "Smith.ftm");
            Directory.CreateDirectory(Path.GetDirectoryName(target));

            using (MainForm form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                ICloudSyncService cloud = root.Services.Get<ICloudSyncService>();
                // Only a name is given in the model, so the restore has just the uploaded file's
                // content to work from.
                string id = cloud.Documents.UploadDocument(new DocumentGetResponse { DocName = "Smith" }, file, null, CancellationToken.None).Result.SyncId;
                var aggregator = root.Services.Get<ITreeDownloadAggregatorService>();
                var events = new List<string>();
                // Handlers are attached before the restore so that both events, each carrying the
                // document id, are recorded in order.
                aggregator.DownloadStarted += (sender, e) => events.Add("started " + e.Data);
                aggregator.DownloadFinished += (sender, e) => events.Add("finished " + e.Data);

                Restore(root, id, target);

                Assert.Equal(new[] { "started " + id, "finished " + id }, events);
                // Restore has waited for the download, so the aggregator must hold no download in
                // progress.
                Assert.False(aggregator.HasAnyDownloads);
                IDataService data = root.Services.Get<IDataService>();
                // The open tree is the copy at target, not the uploaded original.
                Assert.Equal(target, data.FileName);
                // Names are sorted so the check does not depend on the order in which people come
                // back from the tree.
                Assert.Equal(new[] { "Ann /Smith/", "John /Smith/" }, ((DataManager)data).People.GetAll().Select(p => p.Name.Text).OrderBy(n => n));
                // Closing the tree first leaves no tree open when the root is terminated and
                // Dispose deletes the folder.
                root.Commands["CloseFtmDatabase"].Execute();
                root.Terminate();
            }
        }

        [Fact]
        public void ARestoredFirstBackupIsLinkedToItsBackup()
        {
            string file = Path.Combine(_folder, "Jones.ftm");
            CreateTree(file, "Ann /Jones/");
            string target = Path.Combine(_folder, "Jones-1.ftm");

            using (MainForm form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(file, false)), root);
                // A blocking collection queues every UploadFinished result. The first upload and
                // the later one that follows the restore can then each be taken in turn, with a
                // 30-second limit.
                var uploads = new BlockingCollection<bool>();
                root.Services.Get<ISmkCloudTreeUploadService>().UploadFinished += uploads.Add;
                root.Commands["REUploadToTreeVault"].Execute();
                // TryTake returns false after 30000 ms with nothing queued, and the && also
                // requires the upload's result to be true.
                Assert.True(uploads.TryTake(out bool uploaded, 30000) && uploaded);
                // The uploaded document's id is read from the open tree's journal provider.
                string id = ((DataManager)root.Services.Get<IDataService>()).NextDB.TreeVaultJournalJournalProvider.SyncId.ToString();

                Restore(root, id, target);

                // Opening the restored copy with its link path must bring a second, successful
                // upload.
                Assert.True(uploads.TryTake(out bool relinked, 30000) && relinked);
                DocumentGetResponse listed = root.Services.Get<ICloudSyncService>().Documents.GetListOfDocuments(TimeSpan.Zero, CancellationToken.None).Result.Single();
                // The restored file keeps the document's id, and the listing now points at the
                // copy; new Uri on a local path gives a file: URI string through AbsoluteUri.
                Assert.Equal(new[] { id, new Uri(target).AbsoluteUri }, new[] { ((DataManager)root.Services.Get<IDataService>()).NextDB.TreeVaultJournalJournalProvider.SyncId.ToString(), listed.LastFileLocationURI });
                root.Commands["CloseFtmDatabase"].Execute();
                root.Terminate();
            }
        }

        /// <summary>Downloads the document through the program's aggregator into temporary files, copies the tree to target and opens it to be linked.</summary>
        private void Restore(WorkItem root, string id, string target)
        {
            // The temporary tree file takes target's base name with the .ftm extension, and a new
            // temporary directory receives the media.
            string tempFile = FileUtils.CreateTempFile(Path.GetFileNameWithoutExtension(target), ".ftm"), tempMedia = FileUtils.GetNextTempDir(true);
            // Wait blocks until the download service has written the tree and its media to the
            // temporary places.
            root.Services.Get<ITreeDownloadAggregatorService>().CreateDownloadService(root.Services.Get<ICloudSyncService>().Documents.GetDocument(id), tempFile, tempMedia, null, false).DownloadAsync(true).Wait();
            // Copy overwrites any file already at target; the temporary file and media directory
            // are removed afterwards.
            File.Copy(tempFile, target, true);
            File.Delete(tempFile);
            Directory.Delete(tempMedia, true);
            root.EventTopics["OpenFtmFile"].Fire(this, new OpenFtmFileEventArgs(target, false, target), root);
        }

        /// <summary>Runs the UI thread's messages (the indicator's refresh goes on there) until done holds.</summary>
        private static void Pump(Func<bool> done)
        {
            // At most 500 rounds of about 10 ms each, so roughly five seconds plus message
            // handling. done is checked before each round, so nothing is pumped when it already
            // holds.
            for (int i = 0; i < 500 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        private static void CreateTree(string file, params string[] names)
        {
            IFtmFileDatabase storage = DbProviderFactory.Default.CreateStorageProvider(file);
            Assert.True(storage.Create());
            IFtmDatabaseNext db = DbProviderFactory.Default.CreateDataProvider(storage, true);
            // ToList runs the lazy Select exactly once, so each person is created a single time
            // and people[0] can be indexed.
            var people = names.Select(name =>
            {
                // Each person gets a name fact that is saved and then made that person's preferred
                // fact.
                IDbPerson person = db.DbPersonManager.CreatePerson(0, Guid.Empty);
                IDbFact fact = db.DbFactManager.CreateFact(person, FactTypeID.Name);
                fact.Text = name;
                db.DbFactManager.SaveObject(fact);
                person.SetFactPreferred(fact);
                return person;
            }).ToList();
            var data = new DataManager(db);
            // The first name becomes the home person, so at least one name is required; people[0]
            // on an empty list throws.
            data.HomePerson = people[0].ID;
            // The tree is closed before the test opens the file through the program.
            data.Close();
        }
    }
}
