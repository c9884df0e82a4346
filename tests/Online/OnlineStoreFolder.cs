/*
 * Base class for online tests. Its constructor points the online store at a fresh temporary folder
 * and signs in "tester". Dispose drops every sync project whose tree file lies in that folder,
 * signs out and deletes the folder. Upload opens a tree file through the program's root work item,
 * exports it into a sync project and builds the upload entity for a test callback, closing the
 * database afterwards. Person and Fact write records straight into an open tree database, for
 * tests to build their files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FTM.Data;
using FTM.Data.DB;
using FTM.Data.NextDB;
using FTM.Export;
using FTM.Shared;
using FTM.Sync.Data;
using FTM.Sync.Shared;
using FTM.UI;
using FTM.UI.PlanModule.SpecificSyncEntities;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;
using WebServiceProxies;
using Xunit;
using Sex = MyFamily.Shared.Interfaces.Sex;

namespace FTM.Tests.Online
{
    /// <summary>A temporary folder that holds the online store, with the tester signed in; afterwards the trees of the folder leave SyncProjects. Also the tree and upload steps its tests share.</summary>
    public abstract class OnlineStoreFolder : IDisposable
    {
        /// <summary>
        /// Each instance gets a unique folder, so each test has its own store and files.
        /// </summary>
        protected readonly string _folder = Path.Combine(Path.GetTempPath(), "ftm-tests-" + Guid.NewGuid().ToString("N"));
        protected readonly string _store;

        protected OnlineStoreFolder()
        {
            Directory.CreateDirectory(_folder);
            _store = Path.Combine(_folder, "store");
            Environment.SetEnvironmentVariable("FTM_ONLINE_STORE", _store);
            Environment.SetEnvironmentVariable("FTM_ONLINE_USER", "tester");
            FTMSecurity.Login(true);
        }

        public void Dispose()
        {
            var projects = new SyncProjects();
            // Matching by path prefix removes every project whose tree file a test created under
            // this folder, whatever its tree id.
            foreach (var tree in projects.GetAllProjects().Select(p => p.Value).Where(p => p.FtmFilePath != null && p.FtmFilePath.StartsWith(_folder)))
                projects.RemoveProject(tree);
            projects.SaveChanges();
            FTMSecurity.Logout();
            Environment.SetEnvironmentVariable("FTM_ONLINE_STORE", null);
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Opens the tree as the program does and prepares its upload as BulkUploadProgressDialog's workers do
        /// (the export to the sync model, then the upload entity), then lets test run it through the program's
        /// InitialSyncToAncestry handler.
        /// </summary>
        protected void Upload(string file, Action<WorkItem, InitialSyncController, DataManager, BulkUploadEntity> test)
        {
            using (MainForm form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                // The file is opened the way the program opens it, through the OpenFtmFile event
                // topic.
                root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(file, false)), root);
                var data = (DataManager)root.Services.Get<IDataService>();
                // The root work item must hold exactly one InitialSyncController, or Single
                // throws.
                var controller = root.Items.FindByType<InitialSyncController>().Single();
                var sync = controller.OpenSync(data);
                var options = new SyncImportOptions { TreeName = "Smith", FtmFullFilename = file };

                // Exports only the project, with GUIDs included, through the sync manager just
                // opened on the file.
                var exporter = new VeldaniaSyncExportGenerator { GenerateProjectOnly = true, IncludeGUID = true, SyncManager = sync };
                string temp = Path.Combine(_folder, "export.tmp");
                Assert.True(exporter.InitExport(data, temp, false));
                // Living people and media are switched on between InitExport and RunExport.
                exporter.IncludeLivingPeople = true;
                exporter.IncludeMedia = true;
                Assert.True(exporter.RunExport());
                var project = exporter.Project;
                // Each media entry becomes a MediaUploaded built from its key, local file path and
                // watermark options.
                var media = exporter.MediaToUpload.Select(m => new MediaUploaded(m.Key, m.Value.LocalFilePath, m.Value.WatermarkOptions)).ToList();
                project.Name = options.TreeName;
                // The test receives the entity without it having been uploaded, and decides how to
                // run the upload.
                test(root, controller, data, new BulkUploadEntity(sync, data.Settings.ProjectID, project, media, options, data));

                root.Commands["CloseFtmDatabase"].Execute();
                root.Terminate();
            }
        }

        /// <summary>A person of the tree file with a preferred name and sex.</summary>
        protected static IDbPerson Person(IFtmDatabaseNext db, string name, Sex sex)
        {
            IDbPerson person = db.DbPersonManager.CreatePerson(0, Guid.Empty);
            person.SetFactPreferred(Fact(db, person, FactTypeID.Name, name, null));
            // The "D" format writes the Sex enum's numeric value as a decimal string, and that
            // string becomes the gender fact's text.
            person.SetFactPreferred(Fact(db, person, FactTypeID.Gender, sex.ToString("D"), null));
            return person;
        }

        protected static IDbFact Fact(IFtmDatabaseNext db, object owner, FactTypeID type, string text, string date)
        {
            // Owner must be an IDbPerson or an IDbRelationship. Any other non-null object fails
            // the cast.
            IDbFact fact = owner is IDbPerson person ? db.DbFactManager.CreateFact(person, type) : db.DbFactManager.CreateFact((IDbRelationship)owner, type);
            fact.Text = text;
            fact.Date = date;
            // Text and date are both set before the single save.
            db.DbFactManager.SaveObject(fact);
            return fact;
        }
    }
}
