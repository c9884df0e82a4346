/*
 * Runs the program's sync-now command on a tree file that has just been uploaded to a store in a
 * temporary folder, and checks what reaches each side. Linked builds the file, opens it through
 * the root work item, exports and uploads it, then hands the test the work item, the data manager
 * and the online tree id. Most tests edit the file, the online tree or both. They swap the
 * controller's dialog factories for wrappers that show the program's own dialogs without blocking,
 * copy their rows and close them. Then they execute IncrementalSyncDown and compare both sides.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.DB;
using FTM.Data.DF.Utils;
using FTM.Data.NextDB;
using FTM.Export;
using FTM.Shared;
using FTM.Sync.Data;
using FTM.Sync.Shared;
using FTM.UI;
using FTM.UI.PlanModule.SpecificSyncEntities;
using FTM.UI.PlanModule.Views.SyncUI;
using Microsoft.Practices.CompositeUI;
using Sync.ATM3.JSON;
using MyFamily.Shared.Interfaces;
using WebServiceProxies;
using Xunit;
using Sex = MyFamily.Shared.Interfaces.Sex;
using TableID = FTM.Data.NextDB.NextDbUtil.TableID;

namespace FTM.Tests.Online
{
    /// <summary>
    /// Inherits the store folder, the sign-in and cleanup, and the Person and Fact helpers from
    /// OnlineStoreFolder.
    /// </summary>
    public class SyncNowTests : OnlineStoreFolder
    {
        [Fact]
        public void SyncNowCarriesALocalEditAndAnOnlineEditOfOtherPeopleAcrossAndTheChangeLogCountsThem()
        {
            Linked((root, data, tree) =>
            {
                IFact birth = data.Facts.GetAll().Single(f => f.FactType == FactTypeID.Birth);
                IDbFact dbBirth = data.NextDB.DbFactManager.Get((int)birth.ID);
                // John's birth, the only birth fact, goes from 1900 to 1901, edited directly in
                // the database.
                dbBirth.Date = "1901";
                data.NextDB.DbFactManager.SaveObject(dbBirth);
                // A different person is edited online, so the two sides do not clash.
                OnlineTreeStore.ChangeTree(tree, t => t.Persons.Single(p => p.GivenName == "Mary").Surname = "Brown");
                var rows = new List<string>();
                var controller = root.Items.FindByType<IncrementalSyncController>().Single();
                // The program's factory is kept so that the wrapper still builds the real change
                // log form.
                var programDialog = controller.CreateChangeLogDialog;
                // Each row read becomes the group header, a colon, and the row's columns joined by
                // spaces.
                controller.CreateChangeLogDialog = (d, amtName, amt, ftmName, ftm, invitees, sync) => new Shown((Form)programDialog(d, amtName, amt, ftmName, ftm, invitees, sync), rows);

                root.Commands["IncrementalSyncDown"].Execute();

                var online = OnlineTreeStore.GetTree(tree);
                Assert.Equal("1901", online.Persons.Single(p => p.GivenName == "John").Facts.Single(f => f.Type == "BIRT").Date);
                Assert.Equal(new[] { "John Smith", "Mary Brown" }, data.People.GetAll().Select(p => p.ToString()).OrderBy(n => n));
                // Expects one row for each side with a changed person: the online edit of Mary and
                // the local edit of John.
                Assert.Equal(new[] { "Changes from the online tree \"Smith\": People 0 1 0", "Changes from the tree file \"Smith\": People 0 1 0" }, rows);
            });
        }

        [Fact]
        public void ANameChangedOnBothSidesIsAConflictAndKeepDesktopLeavesTheDesktopNameOnBothSides()
        {
            Linked((root, data, tree) =>
            {
                // Picks John's name fact by its text, so Mary's name fact is left alone.
                IDbFact name = data.NextDB.DbFactManager.Get((int)data.Facts.GetAll().Single(f => f.FactType == FactTypeID.Name && f.Text.StartsWith("John")).ID);
                // Slashes mark the surname, as in the names Person writes, so the person then
                // reads "Johnny Smith".
                name.Text = "Johnny /Smith/";
                data.NextDB.DbFactManager.SaveObject(name);
                // Both sides change John's given name since the upload.
                OnlineTreeStore.ChangeTree(tree, t => t.Persons.Single(p => p.GivenName == "John").GivenName = "Jon");
                var rows = new List<string>();
                var controller = root.Items.FindByType<IncrementalSyncController>().Single();
                var programLog = controller.CreateChangeLogDialog;
                // The change log rows go into a list that is thrown away; only the conflict rows
                // are checked.
                controller.CreateChangeLogDialog = (d, amtName, amt, ftmName, ftm, invitees, sync) => new Shown((Form)programLog(d, amtName, amt, ftmName, ftm, invitees, sync), new List<string>());
                var programConflicts = controller.CreateConflictsDialog;
                // The program's conflicts dialog is wrapped so that it picks the tree file's side
                // and records its rows into rows.
                controller.CreateConflictsDialog = () => new KeepDesktop((AutoResolveConflictsDialog)programConflicts(), rows);

                root.Commands["IncrementalSyncDown"].Execute();

                // Keeps the text before the first " (" and from the last " |" on. For example,
                // "Person | Johnny Smith (…) | … | Name" becomes "Person | Johnny Smith | Name".
                Assert.Equal(new[] { "Person | Johnny Smith | Name" }, rows.Select(r => r.Substring(0, r.IndexOf(" (")) + r.Substring(r.LastIndexOf(" |"))));
                // Keeping the desktop side sends "Johnny" online.
                Assert.Equal("Johnny", OnlineTreeStore.GetTree(tree).Persons.Single(p => p.Surname == "Smith").GivenName);
                Assert.Equal("Johnny Smith", data.People.GetAll().Single(p => p.Name.FamilyName == "Smith").ToString());
            });
        }

        [Fact]
        public void ALocalEditOfASourceNoteAndAnOnlineEditOfACitationNoteAreCarriedAcrossAndCounted()
        {
            Linked((root, data, tree) =>
            {
                // Edits the source's note through the data service.
                data.Notes.GetAll().Single(n => n.Text == "Parish book").Text = "Parish book, volume 2";
                OnlineTreeStore.ChangeTree(tree, t => t.Citations.Single().Note = "Entry 12, checked");
                var rows = new List<string>();
                var controller = root.Items.FindByType<IncrementalSyncController>().Single();
                var programDialog = controller.CreateChangeLogDialog;
                controller.CreateChangeLogDialog = (d, amtName, amt, ftmName, ftm, invitees, sync) => new Shown((Form)programDialog(d, amtName, amt, ftmName, ftm, invitees, sync), rows);

                root.Commands["IncrementalSyncDown"].Execute();

                Assert.Equal("Parish book, volume 2", OnlineTreeStore.GetTree(tree).Sources.Single().Note);
                Assert.Contains(data.Notes.GetAll(), n => n.Text == "Entry 12, checked");
                // Expects a People row and a Citations row from the online side, and a Sources row
                // from the file.
                Assert.Equal(new[] { "Changes from the online tree \"Smith\": People 0 1 0", "Changes from the online tree \"Smith\": Citations 0 1 0",
                    "Changes from the tree file \"Smith\": Sources 0 1 0" }, rows);
            }, (db, john, mary, birth) =>
            {
                // The master source gets the note "Parish book". The citation, page "p. 12", cites
                // John's birth fact and carries the note "Entry 12".
                int source = db.DbSourceManager.CreateMasterSource("Parish register", 0);
                db.DbNoteManager.CreateNote(TableID.SOURCE, source, "Parish book");
                db.DbNoteManager.CreateNote(TableID.CITATION, db.DbSourceManager.CreateCitation(source, "p. 12", TableID.FACT, birth.ID), "Entry 12");
            });
        }

        [Fact]
        public void APersonsNoteEditedLocallyGoesOnlineAndAnotherPersonsNoteEditedOnlineComesIntoTheTreeFile()
        {
            Linked((root, data, tree) =>
            {
                // The upload already carried Mary's person note online before any edit.
                Assert.Equal("Born in Leeds", OnlineTreeStore.GetTree(tree).Persons.Single(p => p.GivenName == "Mary").Note);
                data.Notes.GetAll().Single(n => n.Text == "Farmer").Text = "Farmer and smith";
                OnlineTreeStore.ChangeTree(tree, t => t.Persons.Single(p => p.GivenName == "Mary").Note = "Born in York");
                var rows = new List<string>();
                var controller = root.Items.FindByType<IncrementalSyncController>().Single();
                var programDialog = controller.CreateChangeLogDialog;
                controller.CreateChangeLogDialog = (d, amtName, amt, ftmName, ftm, invitees, sync) => new Shown((Form)programDialog(d, amtName, amt, ftmName, ftm, invitees, sync), rows);

                root.Commands["IncrementalSyncDown"].Execute();

                Assert.Equal("Farmer and smith", OnlineTreeStore.GetTree(tree).Persons.Single(p => p.GivenName == "John").Note);
                // Both notes end up with their new texts: Mary's from online and John's from the
                // file, compared in sorted order.
                Assert.Equal(new[] { "Born in York", "Farmer and smith" }, data.Notes.GetAll().Select(n => n.Text).OrderBy(t => t));
                Assert.Equal(new[] { "Changes from the online tree \"Smith\": People 0 1 0", "Changes from the tree file \"Smith\": People 0 1 0" }, rows);
            }, (db, john, mary, birth) =>
            {
                db.DbNoteManager.CreateNote(TableID.PERSON, john.ID, "Farmer");
                db.DbNoteManager.CreateNote(TableID.PERSON, mary.ID, "Born in Leeds");
            });
        }

        [Fact]
        public void APersonAddedOnBothSidesIsPairedAndNotDoubledAndAnotherNameIsNotPaired()
        {
            Linked((root, data, tree) =>
            {
                // Peter is added locally with a 1930 birth, and the online tree gets a Peter Smith
                // with the same sex and birth year.
                IDbPerson local = Person(data.NextDB, "Peter /Smith/", Sex.Male);
                local.SetFactPreferred(Fact(data.NextDB, local, FactTypeID.Birth, null, "1930"));
                var peter = new OnlinePerson { Gid = "I99", GivenName = "Peter", Surname = "Smith", Sex = "M" };
                peter.Facts.Add(new OnlineFact { Gid = "F99", Type = "BIRT", Date = "1930" });
                // Born the same year, but another name: not the same man.
                var john = new OnlinePerson { Gid = "I98", GivenName = "John", Surname = "Brown", Sex = "M" };
                john.Facts.Add(new OnlineFact { Gid = "F98", Type = "BIRT", Date = "1930" });
                // Both online people are added in one change; the lambda returns the changed tree.
                OnlineTreeStore.ChangeTree(tree, t => { t.Persons.Add(john); t.Persons.Add(peter); return t; });
                var controller = root.Items.FindByType<IncrementalSyncController>().Single();
                var programDialog = controller.CreateChangeLogDialog;
                controller.CreateChangeLogDialog = (d, amtName, amt, ftmName, ftm, invitees, sync) => new Shown((Form)programDialog(d, amtName, amt, ftmName, ftm, invitees, sync), new List<string>());

                root.Commands["IncrementalSyncDown"].Execute();

                // The two Peters are paired, so the file holds one Peter Smith and the online tree
                // one Peter.
                Assert.Single(data.People.GetAll(), p => p.ToString() == "Peter Smith");
                // John Brown comes in as a separate person.
                Assert.Single(data.People.GetAll(), p => p.ToString() == "John Brown");
                Assert.Single(OnlineTreeStore.GetTree(tree).Persons, p => p.GivenName == "Peter");
            });
        }

        [Fact]
        public void AChildLinkRemovedOnlineIsRemovedFromTheTreeFile()
        {
            Linked((root, data, tree) =>
            {
                // Clears the child list of the only family online, while the couple stays.
                OnlineTreeStore.ChangeTree(tree, t => { t.Families.Single().ChildGids.Clear(); return t; });
                var controller = root.Items.FindByType<IncrementalSyncController>().Single();
                var programDialog = controller.CreateChangeLogDialog;
                controller.CreateChangeLogDialog = (d, amtName, amt, ftmName, ftm, invitees, sync) => new Shown((Form)programDialog(d, amtName, amt, ftmName, ftm, invitees, sync), new List<string>());

                root.Commands["IncrementalSyncDown"].Execute();

                // John has no children afterwards, but the couple relationship remains and Tom is
                // still one of three people.
                Assert.Empty(data.People.GetAll().Single(p => p.ToString() == "John Smith").GetChildren());
                Assert.Single(data.Relationships.GetAll());
                Assert.Equal(3, data.People.GetAll().Count);
            }, (db, john, mary, birth) =>
            {
                var couple = db.DbRelationshipManager.CreateRelationship(john, mary);
                // Tom is made inside the same transaction and saved as the couple's child.
                db.DbChildRelationshipManager.SaveObject(couple.CreateChildRelationship(Person(db, "Tom /Smith/", Sex.Male)));
            });
        }

        [Fact]
        public void AMediaFileAddedOnlineWithNoPersonStaysOnlineAfterTheNextSync()
        {
            Linked((root, data, tree) =>
            {
                // Adds a media item online that no person links to.
                OnlineTreeStore.ChangeTree(tree, t => { t.Media.Add(new OnlineMedia { Gid = "M99", Title = "Letter", FileName = "letter.jpg" }); return t; });
                var controller = root.Items.FindByType<IncrementalSyncController>().Single();
                var programDialog = controller.CreateChangeLogDialog;
                controller.CreateChangeLogDialog = (d, amtName, amt, ftmName, ftm, invitees, sync) => new Shown((Form)programDialog(d, amtName, amt, ftmName, ftm, invitees, sync), new List<string>());

                root.Commands["IncrementalSyncDown"].Execute();
                // A second sync must leave the item online rather than removing it.
                root.Commands["IncrementalSyncDown"].Execute();

                // The file holds one media item after the two syncs.
                Assert.Single(data.Media.GetAll());
                Assert.Single(OnlineTreeStore.GetTree(tree).Media, m => m.Title == "Letter");
            });
        }

        [Fact]
        public void TheSharingStateReadsInSyncAfterTheUploadAndAgainAfterASyncNowOfEditsOnBothSides()
        {
            // Collects the task type of each finished sync, in order, from both controllers.
            var tasks = new List<SyncType>();
            Linked((root, data, tree) =>
            {
                var sync = (FTM.Sync.Manager.SyncManager)root.Services.Get<FTM.Shared.Services.ISyncService>();
                // Straight after the upload, neither side has changed.
                Assert.True(InSync(data, sync));
                // The only note is John's "Farmer", added by the more callback.
                data.Notes.GetAll().Single().Text = "Farmer and smith";
                OnlineTreeStore.ChangeTree(tree, t => t.Persons.Single(p => p.GivenName == "Mary").Surname = "Brown");
                // A local edit and an online edit both show as out of sync.
                Assert.False(InSync(data, sync));
                root.Items.FindByType<IncrementalSyncController>().Single().CreateChangeLogDialog = null;

                // This is the second sync event recorded in tasks.
                root.Commands["IncrementalSyncDown"].Execute();

                Assert.True(InSync(data, sync));
                // Expects the upload first, then the sync-now run.
                Assert.Equal(new[] { SyncType.UploadTree, SyncType.ExplicitDownload }, tasks.ToArray());
            }, (db, john, mary, birth) => db.DbNoteManager.CreateNote(TableID.PERSON, john.ID, "Farmer"), root =>
            {
                // The handlers are attached in opening, before the file opens, so the upload
                // inside Linked is recorded too.
                root.Items.FindByType<InitialSyncController>().Single().SyncUIComplete += (sender, e) => tasks.Add(e.Data.TaskType);
                root.Items.FindByType<IncrementalSyncController>().Single().SyncUIComplete += (sender, e) => tasks.Add(e.Data.TaskType);
            });
        }

        /// <summary>
        /// Neither side changed since the last sync, as PlanProjectSharingPresenter works it out (its panels host WPF, which
        /// Mono lacks): the online tree is no newer than the state records, the tree file's latest version is below its sync version.
        /// </summary>
        private static bool InSync(DataManager data, FTM.Sync.Manager.SyncManager sync)
        {
            var state = sync.GetCurrentState();
            // Example: Linked sets Version to the project's sync version plus one. With sync
            // version 5, Version is 6, so the check passes only while the latest version is at
            // most 5.
            return sync.GetTreeAttributes(state.TreeId, true).DateModified <= state.TreeModified && data.NextDB.SyncVersionManager.Version - 1 >= data.NextDB.GetLatestVersion();
        }

        /// <summary>The program's conflicts dialog shown (not modally): its rows are read, then "keep desktop" is chosen and Continue clicked.</summary>
        private class KeepDesktop : IConflictsDialog
        {
            private readonly AutoResolveConflictsDialog _dialog;
            private readonly List<string> _rows;

            public KeepDesktop(AutoResolveConflictsDialog dialog, List<string> rows)
            {
                _dialog = dialog;
                _rows = rows;
            }

            public ConflictCollection Conflicts { get => _dialog.Conflicts; set => _dialog.Conflicts = value; }

            public Project OriginalAmtProject { get => _dialog.OriginalAmtProject; set => _dialog.OriginalAmtProject = value; }

            public bool IsSyncConflict { get => _dialog.IsSyncConflict; set => _dialog.IsSyncConflict = value; }

            /// <summary>
            /// Showing without a modal loop lets this thread read the list. Each row's columns are
            /// joined with " | ".
            /// </summary>
            public DialogResult ShowDialog()
            {
                _dialog.Show();
                // Controls.Find searches nested controls, and [0] throws if no control has that
                // name.
                var list = (ListView)_dialog.Controls.Find("listViewConflicts", true)[0];
                _rows.AddRange(list.Items.Cast<ListViewItem>().Select(i => string.Join(" | ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))));
                ((RadioButton)_dialog.Controls.Find("radioButtonFTM", true)[0]).Checked = true;
                ((Button)_dialog.Controls.Find("buttonContinue", true)[0]).PerformClick();
                // Clicking Continue sets the dialog's result, which is then returned.
                return _dialog.DialogResult;
            }

            /// <summary>
            /// The project methods pass straight through to the wrapped dialog.
            /// </summary>
            public Project AmtProject(Project amtChanges) => _dialog.AmtProject(amtChanges);

            public Project FtmProject(Project ftmChanges) => _dialog.FtmProject(ftmChanges);

            public void Dispose() => _dialog.Dispose();
        }

        /// <summary>The change log shown (not modally) by the program's factory: its rows are read, then it is closed as Continue closes it.</summary>
        private class Shown : IChangeLogDialog
        {
            private readonly Form _form;
            private readonly List<string> _rows;

            public Shown(Form form, List<string> rows)
            {
                _form = form;
                _rows = rows;
            }

            public DialogResult ShowDialog()
            {
                // Shown without a modal loop, so its rows can be read on this thread.
                _form.Show();
                var list = (ListView)_form.Controls.Find("lstSyncInfo", true)[0];
                _rows.AddRange(list.Items.Cast<ListViewItem>().Select(i => i.Group.Header + ": " + string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))));
                _form.Close();
                // Always reports OK after closing the form.
                return DialogResult.OK;
            }

            public void Dispose() => _form.Dispose();
        }

        /// <summary>Makes John Smith (born 1900) and Mary Jones (and what more adds to them), opens the tree as the program does, uploads it as UploadTests does and runs test on the linked tree.</summary>
        private void Linked(Action<WorkItem, DataManager, long> test, Action<IFtmDatabaseNext, IDbPerson, IDbPerson, IDbFact> more = null, Action<WorkItem> opening = null)
        {
            string file = Path.Combine(_folder, "Smith.ftm");
            // Creates an empty tree file, then writes John, his birth and Mary in one transaction.
            IFtmFileDatabase storage = DbProviderFactory.Default.CreateStorageProvider(file);
            Assert.True(storage.Create());
            IFtmDatabaseNext db = DbProviderFactory.Default.CreateDataProvider(storage, true);
            using (IDQTransaction transaction = db.BeginTransaction())
            {
                IDbPerson john = Person(db, "John /Smith/", Sex.Male);
                IDbFact birth = Fact(db, john, FactTypeID.Birth, null, "1900");
                IDbPerson mary = Person(db, "Mary /Jones/", Sex.Female);
                // more runs inside the transaction, so its records are committed with the rest.
                more?.Invoke(db, john, mary, birth);
                transaction.Commit();
            }
            // The database is closed before the program opens the same file.
            db.Close();

            using (MainForm form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                // opening runs before the file is opened, so the handlers it adds see the upload.
                opening?.Invoke(root);
                root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(file, false)), root);
                var data = (DataManager)root.Services.Get<IDataService>();
                var upload = root.Items.FindByType<InitialSyncController>().Single();
                var sync = upload.OpenSync(data);
                // The same export as Upload in OnlineStoreFolder, but without media.
                var exporter = new VeldaniaSyncExportGenerator { GenerateProjectOnly = true, IncludeGUID = true, SyncManager = sync };
                Assert.True(exporter.InitExport(data, Path.Combine(_folder, "export.tmp"), false));
                exporter.IncludeLivingPeople = true;
                Assert.True(exporter.RunExport());
                exporter.Project.Name = "Smith";
                // Version becomes the exported project's sync version plus one, and InSync
                // compares the file's latest version against Version minus one.
                data.NextDB.SyncVersionManager.Version = exporter.Project.ProjectSyncVersion + 1;
                var options = new SyncImportOptions { TreeName = "Smith", FtmFullFilename = file };
                // Uploads directly on this thread, with a token that never cancels.
                Assert.True(upload.Upload(new BulkUploadEntity(sync, data.Settings.ProjectID, exporter.Project, new List<MediaUploaded>(), options, data), CancellationToken.None));

                // The store lists exactly one tree for tester, the one just uploaded, and its id
                // is passed to the test.
                test(root, data, OnlineTreeStore.ListTrees("tester").Single().TreeId);

                root.Commands["CloseFtmDatabase"].Execute();
                root.Terminate();
            }
        }
    }
}
