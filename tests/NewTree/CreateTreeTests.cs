/*
 * Drives the New Tree panel end to end: it fills in the user's name, sex, birth and parents,
 * presses save, and checks both the OpenFtmFile event and the contents of the tree the application
 * then holds open. A Listener added to the root work item records the path published on
 * OpenFtmFile, and NewTreeView gives the presenter a view whose methods do nothing. The project
 * folder setting is pointed at the test's temporary folder and restored in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Connectivity;
using FTM.Data;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.UI.Common;
using FTM.UI.Common.ProgramSettingsInfoChanged;
using FTM.UI.PlanModule;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.Tests.NewTree
{
    public class CreateTreeTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ftm-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read when the instance is built, before the test changes the setting, so Dispose can put
        /// the earlier value back.
        /// </summary>
        private readonly string _projectFolder = (string)Settings.Default["ProjectFolder"];

        public void Dispose()
        {
            Settings.Default.ProjectFolder = _projectFolder;
            Settings.Default.TrySave();
            Directory.Delete(_folder, true);
        }

        public class Listener
        {
            public string Opened;

            /// <summary>
            /// ThreadOption.Publisher delivers the event on the thread that fires it; the assertion
            /// right after the click relies on Opened already being set.
            /// </summary>
            [EventSubscription("OpenFtmFile", ThreadOption.Publisher)]
            public void OnOpenFtmFile(object sender, EventArgs<Tuple<string, bool>> e) => Opened = e.Data.Item1;
        }

        [Fact]
        public void CreatingATreeWritesTheUserBothParentsOneCoupleAndOneChildLinkAndOpensIt()
        {
            Settings.Default.ProjectFolder = _folder;
            using (MainForm form = new MainForm())
            {
                WorkItem root = Program.CreateRootWorkItem(form);
                // AddNew builds the listener through the work item, which wires up its
                // EventSubscription attribute.
                Listener listener = root.Items.AddNew<Listener>();
                PlanNewProjectPanelPresenter presenter = root.Items.AddNew<PlanNewProjectPanelPresenter>();
                presenter.View = new NewTreeView();
                CreateProjectPanel panel = new CreateProjectPanel { Presenter = presenter, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                form.Show();

                panel.txtYouName.PersonNameString = "Dr. John Smith";
                // Index 0 of the sex list gives a male, as the person list below expects.
                Find<ComboBox>(panel, "comboYouSex").SelectedIndex = 0;
                Find<DateWithIconControl>(panel, "txtYouBirthDate").DateString = "1 Mar 1980";
                // The stray spaces around the comma are normalised; the single stored place reads
                // Springfield, Illinois.
                Find<PlaceAuthorityTextBox>(panel, "txtYouBirthPlace").PlaceNameString = "Springfield ,  Illinois";
                Find<PersonNameWithIconControl>(panel, "txtFatherName").PersonNameString = "Robert Smith";
                Find<PersonNameWithIconControl>(panel, "txtMotherName").PersonNameString = "Mary Jones";
                Find<Button>(panel, "btnSaveProject").PerformClick();

                // The file is named after the surname and written into the project folder set
                // above.
                string file = Path.Combine(_folder, "Smith.ftm");
                Assert.Equal(file, listener.Opened);
                DataManager data = (DataManager)root.Services.Get<IDataService>();
                Assert.Equal(file, data.FileName);
                // Names are stored with the surname between slashes, and the Dr. prefix stays out
                // of the name; it becomes a Title fact instead.
                IPerson you = data.People.GetAll().Single(p => p.Name.Text == "John /Smith/");
                Assert.Equal(new[] { "John /Smith/ Male", "Mary /Jones/ Female", "Robert /Smith/ Male" },
                    data.People.GetAll().Select(p => p.Name.Text + " " + p.Sex).OrderBy(s => s));
                IRelationship couple = data.Relationships.GetAll().Single();
                Assert.Equal(new[] { "Robert /Smith/", "Mary /Jones/", "Marriage" },
                    new[] { couple.Primary.Name.Text, couple.Secondary.Name.Text, couple.Status.ToString() });
                // The new person's preferred parent relationship is the one couple, tying the
                // child to both parents.
                Assert.Equal((int)couple.ID, data.NextDB.DbPersonManager.Get((int)you.ID).PreferredChildRelationship.RelationshipId);
                // Title facts carry no date, so their text is used; the birth date is stored with
                // an upper-case month.
                Assert.Equal(new[] { "Birth 1 MAR 1980", "Title Dr." },
                    data.Facts.GetAll().Where(f => f.FactType == FactTypeID.Birth || f.FactType == FactTypeID.Title).Select(f => f.FactType + " " + (f.Date ?? f.Text)).OrderBy(s => s));
                Assert.Equal("Springfield, Illinois", data.Places.GetAll().Single().Name);
                // Saving clears the name field, ready for another tree.
                Assert.Equal(string.Empty, panel.txtYouName.PersonNameString);

                root.Commands["CloseFtmDatabase"].Execute();
                root.Terminate();
            }
        }

        private static T Find<T>(Control panel, string name) where T : Control => (T)panel.Controls.Find(name, true)[0];

        /// <summary>The new tree view the presenter is given: a control, which the import's dialog takes its owner from.</summary>
        internal sealed class NewTreeView : UserControl, IPlanNewProjectPanel
        {
            public void ClearForms() { }
            public void OpenNewTreeView() { }
            public void OpenImportView(bool launchBrowse) { }
            public void OpenImportView(string filename) { }
            public void OpenDownloadView() { }
            public void OpenFamilySearchView() { }
            public void OpenCloudSyncView() { }
            public void OpenGedzView() { }
            public void ConnectionStateChanged(ConnectionState cs) { }
            public void PreferencesChanged(SettingsChanged info) { }
            public void DownloadFromAncestry() { }
            public void FtmDatabaseOpened() { }
            public void FtmDatabaseClosed() { }
            public void HandleSyncComplete(EventArgs<FtmSyncState> args) { }
            public void MRUChanged() { }
        }
    }
}
