/*
 * Checks two exports of a tree opened the way the program opens one. The first is a GEDCOM file
 * that, imported into a new tree, gives back the same content. The second is a tree package with
 * living people privatized. MakeTree writes a small family with the low-level managers and closes
 * it. Each test opens that tree through a root work item over a main form and runs the exporter
 * with the options the export dialog sets. It then closes the tree and terminates the root before
 * reading the results. Describe turns a tree file into sorted text lines so two trees compare
 * without relying on row ids.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using FTM.Data;
using FTM.Data.DB;
using FTM.Data.DF.Utils;
using FTM.Data.NextDB;
using FTM.Export;
using FTM.Import;
using FTM.Shared;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;
using Xunit;
using TableID = FTM.Data.NextDB.NextDbUtil.TableID;

namespace FTM.Tests.Export
{
    public class ExportTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ftm-tests-" + Guid.NewGuid().ToString("N"));

        public ExportTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void TheGedcomExportImportedAgainGivesTheSamePeopleFamiliesAndEvents()
        {
            string tree = MakeTree();
            string gedcom = Path.Combine(_folder, "Smith_export.ged");
            using (var form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                // Opened through the program's open event, so the data service read below holds
                // this tree.
                root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(tree, false)), root);
                var data = (DataManager)root.Services.Get<IDataService>();

                // As ExportDialog.RunExport drives it for GEDCOM 5.5.1, the whole file, with the dialog's default options.
                var exporter = new GedcomExportProvider
                {
                    GedcomCharSet = GedcomCharSet.Unicode, SubmitterInfo = data.Settings.SubmitterInfo, GedcomDest = GedcomDest.File,
                    GedcomVersion = GedcomVer.VER551, FileExt = "ged", ZipPassword = string.Empty
                };
                var individuals = 0;
                // Keeps the last count the exporter reports.
                exporter.IncrementedIndividuals += (sender, e) => individuals = e.Data;
                Assert.True(exporter.InitExport(data, gedcom, false));
                // Null leaves no selection, so every person is exported.
                exporter.SelectedPeople = null;
                Assert.True(exporter.RunExport());
                // The last count reached equals the four people MakeTree wrote.
                Assert.Equal(4, individuals);
                // The tree is closed and the root terminated before the form is disposed and the
                // output files are read.
                root.Commands["CloseFtmDatabase"].Execute();
                root.Terminate();
            }

            // As ImportDialog imports a file into a new tree.
            string imported = Path.Combine(_folder, "Imported.ftm");
            IFtmFileDatabase storage = DbProviderFactory.Default.CreateStorageProvider(imported);
            // Created with the five-argument form, then opened as a data provider and filled by
            // the importer.
            storage.Create(false, true, true, true, false);
            IFtmDatabaseNext db = DbProviderFactory.Default.CreateDataProvider(storage, true);
            var importer = new GedcomImportProvider(gedcom) { DatabaseFilename = imported };
            Assert.True(importer.InitImport(ImportMode.FileImport, db, null));
            Assert.True(importer.DoImport(CancellationToken.None));
            // No errors are reported, and the database is closed before Describe opens the file
            // itself.
            Assert.Equal(0, importer.GetImportSummaryInfo().NumErrors);
            db.Close();

            // Equal sorted lines mean the same people, facts, couples, children, citations and
            // notes came back, the accented name included, through the Unicode character set.
            Assert.Equal(Describe(tree), Describe(imported));
        }

        [Fact]
        public void APrivatizedPackageHoldsNoFactOrNoteOfALivingCouple()
        {
            string tree = MakeTree();
            string package = Path.Combine(_folder, "Smith_private.ftmb");
            using (var form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(tree, false)), root);
                var data = (DataManager)root.Services.Get<IDataService>();
                IFtmDatabaseNext db = data.NextDB;
                // The man has a recent birth fact and the woman none; the test treats both as
                // living.
                IDbRelationship couple = db.DbRelationshipManager.CreateRelationship(Person(db, "Bob /Brown/", Sex.Male, (FactTypeID.Birth, "1960", null, null)), Person(db, "Eve /Green/", Sex.Female));
                IDbFact marriage = db.DbFactManager.CreateFact(couple, FactTypeID.Marriage);
                marriage.Date = "1985";
                db.DbFactManager.SaveObject(marriage);
                // Notes are attached both to the marriage fact and to the couple, so both kinds
                // have to be left out of the package.
                db.DbNoteManager.CreateNote(TableID.FACT, marriage.ID, "Married at the town hall.");
                db.DbNoteManager.CreateNote(TableID.RELATIONSHIP, couple.ID, "Met at school.");

                // As ExportDialog.RunExport drives it for a tree package with "Privatize living people" checked.
                var exporter = new FTMExportProvider { FileExt = "ftmb", ZipPassword = string.Empty, IncludeLivingPeople = false };
                Assert.True(exporter.InitExport(data, package, true));
                Assert.True(exporter.RunExport());
                root.Commands["CloseFtmDatabase"].Execute();
                root.Terminate();
            }

            // The package is a zip; the tree file inside is named after the package.
            new FastZip().ExtractZip(package, Path.Combine(_folder, "package"), null);
            using (SQLiteConnection connection = ConnectionGenerator.Generate(Path.Combine(_folder, "package", "Smith_private.ftm")))
            using (var command = new SQLiteCommand("SELECT (SELECT group_concat(Date) FROM Fact WHERE LinkTableID = 3), (SELECT count(*) FROM Note WHERE LinkTableID <> 1)", connection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                Assert.True(reader.Read());
                // Only the MakeTree marriage date is left among the facts the first subquery
                // reads, so the added couple's dated marriage is gone. The second subquery counts
                // no notes, and SQLite returns that count as a long, hence 0L.
                Assert.Equal(new object[] { "6 JUN 1929", 0L }, new[] { reader.GetValue(0), reader.GetValue(1) });
            }
        }

        /// <summary>John and José Smith, with a son and a daughter: events with dates, places and texts, a citation and a note.</summary>
        private string MakeTree()
        {
            string file = Path.Combine(_folder, "Smith.ftm");
            IFtmFileDatabase storage = DbProviderFactory.Default.CreateStorageProvider(file);
            // Create must succeed on the new path; the tree is filled in one transaction and then
            // closed so each test can reopen it.
            Assert.True(storage.Create());
            IFtmDatabaseNext db = DbProviderFactory.Default.CreateDataProvider(storage, true);
            using (IDQTransaction transaction = db.BeginTransaction())
            {
                IDbPerson john = Person(db, "John /Smith/", Sex.Male, (FactTypeID.Birth, "12 MAR 1901", "Boston, Massachusetts", null),
                    (FactTypeID.Death, "ABT 1970", null, null), (FactTypeID.Occupation, null, null, "Carpenter"));
                IDbPerson mary = Person(db, "José María /Núñez/", Sex.Female, (FactTypeID.Birth, "1905", "Sevilla, España", null),
                    (FactTypeID.Event, "1930", null, "Military: Nurse in the reserve"));
                IDbRelationship couple = db.DbRelationshipManager.CreateRelationship(john, mary);
                couple.Status = (int)RelationshipStatus.Marriage;
                db.DbRelationshipManager.SaveObject(couple);
                IDbFact marriage = db.DbFactManager.CreateFact(couple, FactTypeID.Marriage);
                marriage.Date = "6 JUN 1929";
                // The marriage place has the same name as the husband's birthplace.
                marriage.PlaceId = db.DbPlaceManager.GetOrCreate("Boston, Massachusetts").ID;
                db.DbFactManager.SaveObject(marriage);
                foreach (IDbPerson child in new[] { Person(db, "Ann /Smith/", Sex.Female), Person(db, "Tom /Smith/", Sex.Male, (FactTypeID.Birth, "BEF 1935", null, null)) })
                {
                    // The children are linked in the listed order, which Describe's child list
                    // follows by child-link id.
                    couple.CreateChildRelationship(child);
                }

                // The master source is created with a new repository, and the citation is linked
                // to the husband's person row.
                int source = db.DbSourceManager.CreateMasterSource("Boston births", db.DbSourceManager.CreateRepository("City archive"));
                db.DbSourceManager.CreateCitation(source, "Page 12", TableID.PERSON, john.ID);
                // The note text holds a line break, which the round trip has to keep for Describe
                // to match.
                db.DbNoteManager.CreateNote(TableID.PERSON, mary.ID, "Came to Boston in 1925.\nWorked at the city hospital.");
                transaction.Commit();
            }

            db.Close();
            return file;
        }

        private static IDbPerson Person(IFtmDatabaseNext db, string name, Sex sex, params (FactTypeID Type, string Date, string Place, string Text)[] events)
        {
            IDbPerson person = db.DbPersonManager.CreatePerson(0, Guid.Empty);
            // The name and gender facts come before the given events, and the gender is written as
            // the enum's number.
            foreach (var (type, date, place, text) in new (FactTypeID, string, string, string)[] { (FactTypeID.Name, null, null, name), (FactTypeID.Gender, null, null, ((int)sex).ToString()) }.Concat(events))
            {
                IDbFact fact = db.DbFactManager.CreateFact(person, type);
                fact.Text = text;
                fact.Date = date;
                // With no place the id is 0; otherwise the place comes from GetOrCreate by its
                // name.
                fact.PlaceId = place == null ? 0 : db.DbPlaceManager.GetOrCreate(place).ID;
                db.DbFactManager.SaveObject(fact);
                // Each fact is saved before it is marked preferred on the person.
                person.SetFactPreferred(fact);
            }

            return person;
        }

        /// <summary>The people, their facts, the couples with their children and events, the citations and notes, by name (not by row number).</summary>
        private static List<string> Describe(string file)
        {
            // Opens the file directly over SQLite, apart from the program's own data layer.
            using (SQLiteConnection connection = ConnectionGenerator.Generate(file))
            {
                var lines = new List<string>();
                foreach (string sql in new[]
                {
                    "SELECT Name, Sex FROM Person",
                    "SELECT Person.Name, FactTypeID, Text, Date, Place.Name, Preferred FROM Fact JOIN Person ON Fact.LinkTableID = 1 AND Person.ID = Fact.LinkID LEFT JOIN Place ON Place.ID = Fact.PlaceID",
                    "SELECT p1.Name, p2.Name, Status, (SELECT group_concat(Name) FROM (SELECT Person.Name FROM ChildRelationship JOIN Person ON Person.ID = ChildRelationship.PersonID "
                        + "WHERE RelationshipID = Relationship.ID ORDER BY ChildRelationship.ID)) FROM Relationship LEFT JOIN Person p1 ON p1.ID = Person1ID LEFT JOIN Person p2 ON p2.ID = Person2ID",
                    "SELECT FactTypeID, Date, Place.Name FROM Fact LEFT JOIN Place ON Place.ID = Fact.PlaceID WHERE LinkTableID = 3",
                    "SELECT Person.Name, MasterSource.Title, Repository.Name, Page FROM CitationLink JOIN Citation ON Citation.ID = CitationID JOIN MasterSource ON MasterSource.ID = MasterSourceID "
                        + "LEFT JOIN Repository ON Repository.ID = RepositoryID JOIN Person ON CitationLink.LinkTableID = 1 AND Person.ID = CitationLink.LinkID",
                    "SELECT Person.Name, Note.Text FROM Note JOIN Person ON Note.LinkTableID = 1 AND Person.ID = Note.LinkID"
                })
                {
                    using (var command = new SQLiteCommand(sql, connection))
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Each row becomes its values joined with a bar; a null column gives
                            // empty text, since DBNull converts to an empty string.
                            lines.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetValue(i))));
                        }
                    }
                }

                // Ordinal sorting makes the list independent of the order in which the queries
                // returned rows.
                lines.Sort(StringComparer.Ordinal);
                return lines;
            }
        }
    }
}
