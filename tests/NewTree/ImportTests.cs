/*
 * Imports GEDCOM and other files through the ImportDialog and presenter paths the New Tree panel
 * uses. It checks the summary counts, the error log, the refusal messages, and the tree's contents
 * once it is opened in the root work item. The Import helper writes the GEDCOM text to disk, runs
 * the dialog, and reads the summary window it pops up through a timer. Each test instance gets its
 * own temporary folder, created in the constructor and deleted with its contents in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Import;
using FTM.Shared;
using FTM.Tests.Backup;
using FTM.UI.PlanModule;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.Tests.NewTree
{
    public class ImportTests : IDisposable
    {
        /// <summary>
        /// Three people, one family with a child, a cited birth with a page, a note, a media link
        /// relative to the file, and a source held in a repository; the tests below count or read
        /// each of these back.
        /// </summary>
        private const string Gedcom = @"0 HEAD
1 GEDC
2 VERS 5.5.1
1 CHAR UTF-8
0 @I1@ INDI
1 NAME John /Smith/
1 SEX M
1 BIRT
2 DATE 12 MAR 1900
2 PLAC Boston, Massachusetts
2 SOUR @S1@
3 PAGE p. 12
1 DEAT
2 DATE 1970
1 NOTE Served in the navy.
0 @I2@ INDI
1 NAME Mary /Jones/
1 SEX F
0 @I3@ INDI
1 NAME Ann /Smith/
1 SEX F
1 BIRT
2 DATE 1925
1 OBJE
2 FILE ann.jpg
2 TITL Ann in 1930
0 @F1@ FAM
1 HUSB @I1@
1 WIFE @I2@
1 CHIL @I3@
1 MARR
2 DATE 1 JUN 1922
2 PLAC Boston
0 @S1@ SOUR
1 TITL Boston birth register
1 REPO @R1@
0 @R1@ REPO
1 NAME City archive
0 TRLR
";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ftm-tests-" + Guid.NewGuid().ToString("N"));

        public ImportTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ASmallGedcomFileBecomesATreeWithItsPeopleFamiliesEventsAndSources()
        {
            string tree = Path.Combine(_folder, "Smith.ftm");
            Dictionary<string, string> summary = Import(Path.Combine(_folder, "smith.ged"), Gedcom, tree);

            // The summary's captions end in a colon, so the dictionary keys must too.
            Assert.Equal(new[] { "3", "1", "1", "1", "8", "0" }, new[] { "Individuals:", "Families:", "Sources:", "Media:", "Records:", "Errors:" }.Select(k => summary[k]));
            using (MainForm form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(tree, false)), root);
                IDataService data = root.Services.Get<IDataService>();

                Assert.Equal(new[] { "Ann Smith", "John Smith", "Mary Jones" }, data.People.GetAll().Select(p => p.ToString()).OrderBy(n => n));
                IPerson john = data.People.Get(data.HomePerson);
                // The ls format renders the lifespan from the birth and death years, 1900 and
                // 1970.
                Assert.Equal(new object[] { "John Smith", Sex.Male, "1900-1970" }, new object[] { john.ToString(), john.Sex, john.ToString("ls") });
                IRelationship couple = data.Relationships.GetAll().Single();
                Assert.Equal(new[] { "John Smith", "Mary Jones" }, new[] { couple.Primary.ToString(), couple.Secondary.ToString() });
                Assert.Equal(1, data.MarriageCount);
                // Places are kept as written, so the marriage's Boston and the birth's Boston,
                // Massachusetts are two separate places.
                Assert.Equal(new[] { "Boston", "Boston, Massachusetts" }, data.Places.GetAll().Select(p => p.Name).OrderBy(n => n));
                Assert.Equal("1 JUN 1922", data.Facts.GetAll().Single(f => f.FactType == FactTypeID.Marriage).Date);
                // The citation's text joins the source title and the PAGE value.
                Assert.Equal("Boston birth register, p. 12", data.Citations.GetAll().Single().ToString());
                Assert.Equal("City archive", data.Repositories.GetAll().Single().Name);
                Assert.Equal("Served in the navy.", data.Notes.GetAll().Single().Text);
                // The relative FILE value is resolved against the GEDCOM file's folder.
                Assert.Equal(Path.Combine(_folder, "ann.jpg"), data.Media.GetAll().Single().Filename);
                root.Commands["CloseFtmDatabase"].Execute();
                root.Terminate();
            }
        }

        [Fact]
        public void AGedcomFileWithABadLineStillImportsAndCountsOneError()
        {
            string tree = Path.Combine(_folder, "Smith.ftm");
            // The inserted text becomes the 16th line of the file, just before the second person,
            // who still imports.
            Dictionary<string, string> summary = Import(Path.Combine(_folder, "bad.ged"), Gedcom.Replace("0 @I2@ INDI", "this is not GEDCOM\n0 @I2@ INDI"), tree);

            Assert.Equal(new[] { "3", "1" }, new[] { "Individuals:", "Errors:" }.Select(k => summary[k]));
            // The log sits beside the tree with a .log extension and numbers the bad line from the
            // start of the GEDCOM file.
            Assert.Contains("Line 16: not a GEDCOM line", File.ReadAllText(Path.ChangeExtension(tree, ".log")));
        }

        [Fact]
        public void AFileOfAnUnknownTypeIsRefusedWithTheDialogsMessage()
        {
            string file = Path.Combine(_folder, "notes.txt");
            File.WriteAllText(file, "0 HEAD\n");
            string tree = Path.Combine(_folder, "Notes.ftm");

            // The extension alone decides: the file starts with a GEDCOM header yet the
            // constructor refuses it, reporting the extension in upper case as .TXT.
            var refused = Assert.Throws<ArgumentException>(() => new ImportDialog(file, tree, true));
            Assert.Equal(string.Format(GlobalStrings.FileExtensionNotSupportedForImportFormat, ".TXT"), refused.Message);
            Assert.False(File.Exists(tree));
        }

        [Fact]
        public void AFileOfARefusedFormatImportedNotInMemoryLeavesNoTreeFile()
        {
            string file = Path.Combine(_folder, "family.paf");
            File.WriteAllText(file, "PAF");
            using (MainForm form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                PlanNewProjectPanelPresenter presenter = root.Items.AddNew<PlanNewProjectPanelPresenter>();
                presenter.View = new CreateTreeTests.NewTreeView();

                // As the import panel runs it after Ctrl+Shift+I (the tree built in its file, not in memory); the panel shows the message.
                Assert.Empty(BackupTests.Answering(() => Assert.Equal(string.Format(ImportStrings.UnsupportedFileFormat, "family.paf"),
                    Assert.Throws<Exception>(() => presenter.ImportFile(file, Path.Combine(_folder, "Family.ftm"), false)).Message), null));
                // Only the source file remains, so the refused import wrote no tree file.
                Assert.Equal(new[] { file }, Directory.GetFileSystemEntries(_folder));
                root.Terminate();
            }
        }

        // Runs the import as the New Tree panel does; a timer reads the summary dialog that it shows
        // at the end (caption -> value) and closes it.
        private static Dictionary<string, string> Import(string file, string gedcom, string tree)
        {
            File.WriteAllText(file, gedcom);
            // Stays null if the summary never appears; the callers' lookups then fail with a
            // NullReferenceException.
            Dictionary<string, string> shown = null;
            using (var dlg = new ImportDialog(file, tree, true))
            using (var timer = new Timer { Interval = 50 })
            {
                // A Windows Forms timer ticks through this thread's message loop, so it fires
                // while RunImport keeps messages flowing with the summary window up, and closing
                // that window lets RunImport return.
                timer.Tick += (sender, e) =>
                {
                    ImportSummary summary = Application.OpenForms.OfType<ImportSummary>().FirstOrDefault(f => f.Visible);
                    if (summary != null)
                    {
                        // LinkLabels are skipped, and the rest are paired in control order as
                        // caption and value, so [Individuals:, 3, Families:, 1] maps Individuals:
                        // to 3 and Families: to 1; an odd last label is dropped by the integer
                        // halving.
                        Label[] labels = summary.Controls.OfType<Label>().Where(l => !(l is LinkLabel)).ToArray();
                        shown = Enumerable.Range(0, labels.Length / 2).ToDictionary(i => labels[2 * i].Text, i => labels[2 * i + 1].Text);
                        summary.Close();
                    }
                };
                timer.Start();
                // RunImport returns true for a completed import, including the one with a bad
                // line.
                Assert.True(dlg.RunImport());
            }

            return shown;
        }
    }
}
