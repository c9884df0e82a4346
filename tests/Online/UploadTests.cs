/*
 * Uploads a small family tree file to an online tree store and checks the outcome from both ends.
 * Each test builds the file with SmithTree, then runs its checks inside the callback that Upload
 * supplies with the root WorkItem, the controller, the open data and the upload entity. One test
 * checks that the online tree mirrors the file's people, family, facts, sources and media, and
 * that the file and the online tree end up linked. The other forces the service to refuse
 * mid-upload and checks that nothing online or in the file's sync state is left behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FTM.Data;
using FTM.Data.DB;
using FTM.Data.DF.Utils;
using FTM.Data.NextDB;
using FTM.Export;
using FTM.Shared;
using FTM.Sync.Data;
using Sex = MyFamily.Shared.Interfaces.Sex;
using FTM.Sync.Shared;
using FTM.UI;
using FTM.UI.PlanModule;
using FTM.UI.PlanModule.SpecificSyncEntities;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;
using WebServiceProxies;
using WebServiceProxies.API3.ServiceProvider;
using Xunit;

namespace FTM.Tests.Online
{
    public class UploadTests : OnlineStoreFolder
    {
        [Fact]
        public void AnUploadedTreeBecomesAnOnlineTreeWithTheSamePeopleAndFamiliesAndTheFileIsLinked()
        {
            string file = SmithTree();
            Upload(file, (root, controller, data, entity) =>
            {
                Assert.True(controller.Upload(entity, CancellationToken.None));

                // The online tree is found by listing the test user's trees, and Single also
                // proves the upload created exactly one.
                var tree = OnlineTreeStore.ListTrees("tester").Single();
                // Keying names by Gid lets the family, root person and sync mapping checks below
                // turn Gids back into readable names.
                var names = tree.Persons.ToDictionary(p => p.Gid, p => p.GivenName + " " + p.Surname);
                Assert.Equal(new[] { "Ann Smith", "John Smith", "Mary Jones" }, names.Values.OrderBy(n => n));
                var family = tree.Families.Single();
                Assert.Equal(new[] { "John Smith", "Mary Jones", "Ann Smith" }, new[] { names[family.FatherGid], names[family.MotherGid], names[family.ChildGids.Single()] });
                Assert.Equal("MARR", family.Facts.Single().Type);
                // The root person comes from the HomePerson that SmithTree sets after its commit.
                Assert.Equal("John Smith", names[tree.RootPersonGid]);
                var birth = tree.Persons.Single(p => p.GivenName == "John").Facts.Single(f => f.Type == "BIRT");
                // The citation is reached through the birth fact's citation Gid, so this proves
                // the citation stayed attached to the fact and was not only uploaded loose.
                var citation = tree.Citations.Single(c => c.Gid == birth.CitationGids.Single());
                Assert.Equal("p. 12", citation.Page);
                Assert.Equal("City archive", tree.Repositories.Single(r => r.Gid == tree.Sources.Single(s => s.Gid == citation.SourceGid).RepositoryGid).Name);
                Assert.True(File.Exists(Path.Combine(OnlineTreeStore.MediaFolder(tree.TreeId), tree.Media.Single().FileName)));
                // Downloading the whole tree again shows the three people can be read back through
                // the download request as well as through the store listing.
                Assert.Equal(3, new DownloadFullTreeServiceProvider(tree.TreeId).SendRequest().PersonsCollection.Count);

                // Linked: the file's sync state names the online tree, the record of the link names the file, the people are mapped.
                var sync = controller.OpenSync(data);
                Assert.Equal(tree.TreeId, sync.GetCurrentState().TreeId);
                Assert.Equal(file, new SyncProjects(true).FindProject(tree.TreeId).FtmFilePath);
                IPerson john = data.People.GetAll().Single(p => p.ToString() == "John Smith");
                // The sync mapping must give John's local ID the same Gid the online tree uses for
                // John Smith.
                Assert.Equal(names.Single(n => n.Value == "John Smith").Key, sync.GetAmtId("Person", (int)john.ID));
            });
        }

        [Fact]
        public void AnUploadThatFailsMidwayDeletesTheOnlineTree()
        {
            string file = SmithTree();
            Upload(file, (root, controller, data, entity) =>
            {
                // The service refuses to change the tree once the people are made (their data, citations and the tree itself).
                entity.ChangeStepText += (sender, e) =>
                {
                    // The refusal is written only once the people step begins, so the tree already
                    // exists online when later changes start to fail.
                    if (e.ProcessText.StartsWith("Creating people"))
                        File.WriteAllText(Path.Combine(_store, "refuse"), "UpdateContainer");
                };

                Assert.False(controller.Upload(entity, CancellationToken.None));

                // The marker file proves the step handler actually fired, so the failure below is
                // the forced one.
                Assert.True(File.Exists(Path.Combine(_store, "refuse")));
                Assert.Empty(OnlineTreeStore.ListTrees("tester"));
                Assert.Null(controller.OpenSync(data).GetCurrentState());
                // An empty AncestryTempTree shows the file keeps no record of the deleted tree.
                Assert.Equal("", data.NextDB.DbSettingsManager.AncestryTempTree);
            });
        }

        /// <summary>John Smith (born 1900, cited from a register kept by the city archive, with a portrait) married Mary Jones; their daughter Ann.</summary>
        private string SmithTree()
        {
            string file = Path.Combine(_folder, "Smith.ftm");
            IFtmFileDatabase storage = DbProviderFactory.Default.CreateStorageProvider(file);
            Assert.True(storage.Create());
            IFtmDatabaseNext db = DbProviderFactory.Default.CreateDataProvider(storage, true);
            using (IDQTransaction transaction = db.BeginTransaction())
            {
                // The names use the GEDCOM slash form for the surname, which the online tree
                // returns split into GivenName "John" and Surname "Smith".
                IDbPerson john = Person(db, "John /Smith/", Sex.Male);
                IDbFact birth = Fact(db, john, FactTypeID.Birth, null, "1900");
                int source = db.DbSourceManager.CreateMasterSource("Boston birth register", db.DbSourceManager.CreateRepository("City archive"));
                db.DbSourceManager.CreateCitation(source, "p. 12", NextDbUtil.TableID.FACT, birth.ID);
                // The image must exist on disk in the media directory, because the first test
                // looks for the same file name in the online tree's media folder.
                Directory.CreateDirectory(db.MediaDirectory);
                File.WriteAllBytes(Path.Combine(db.MediaDirectory, "john.jpg"), new byte[] { 1, 2, 3 });
                db.DbMediaFileManager.LinkMediaFile(db.DbMediaFileManager.CreateMediaFile("john.jpg", "John"), NextDbUtil.TableID.PERSON, john.ID);
                IDbRelationship couple = db.DbRelationshipManager.CreateRelationship(john, Person(db, "Mary /Jones/", Sex.Female));
                couple.Status = (int)RelationshipStatus.Marriage;
                db.DbRelationshipManager.SaveObject(couple);
                Fact(db, couple, FactTypeID.Marriage, null, "1925");
                IDbPerson ann = Person(db, "Ann /Smith/", Sex.Female);
                IDbChildRelationship child = couple.CreateChildRelationship(ann);
                // Ann is given this child relationship as her preferred one, then both she and the
                // relationship are saved.
                ann.PreferredChildRelationship = child;
                ann.Save();
                db.DbChildRelationshipManager.SaveObject(child);
                transaction.Commit();
                // HomePerson is set after the commit, and it becomes the online tree's root
                // person.
                new DataManager(db).HomePerson = john.ID;
            }

            // The database is closed before the path is returned, so the tests reach the tree only
            // through the file path.
            db.Close();
            return file;
        }
    }
}
