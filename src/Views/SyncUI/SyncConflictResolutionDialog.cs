/*
 * A modal dialog lists sync conflicts grouped by entity kind and lets the user review each one
 * before continuing. The injected presenter builds the list items for each entity type and the
 * detail controls for a selected entity, so Presenter and then Conflicts must be set before
 * InitDialog runs. Selecting an item swaps the detail panel and starts a three-second timer that
 * clears the item's bold font. Continue treats any remaining bold item as not yet reviewed and
 * asks for confirmation, then has the presenter prepare the results and closes with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FTM.Shared;
using FTM.Sync.Data;
using Microsoft.Practices.ObjectBuilder;
using Label = System.Windows.Forms.Label;
using Control = System.Windows.Forms.Control;

namespace FTM.UI.PlanModule.Views.SyncUI
{
    public class SyncConflictResolutionDialog : Form, ISyncConflictResolutionDialog
    {
        private SyncConflictResolutionPresenter _presenter;

        private IContainer components;
        private ListView listViewMergePeople;
        private ColumnHeader columnHeader1;
        private TableLayoutPanel tableLayoutPanel3;
        private Label label2;
        private Panel factPanel1;
        private Label label1;
        private Label label11;
        private Button buttonContinue;
        private Button buttonCancel;
        private Button buttonHelp;
        private HelpProvider helpProvider;

        /// <summary>
        /// One-shot timer that un-bolds the selected item once it has stayed selected long enough.
        /// </summary>
        private readonly System.Windows.Forms.Timer _conflictFontTimer = new System.Windows.Forms.Timer();

        public SyncConflictResolutionDialog()
        {
            InitializeComponent();

            // 3000 ms: an item must stay selected three seconds before it stops counting as
            // unreviewed.
            _conflictFontTimer.Interval = 3000;
            _conflictFontTimer.Tick += ConflictFontTimer_Tick;

            helpProvider.HelpNamespace = Utils.GetHelpFilePath();
        }

        /// <summary>
        /// Conflicts data.
        /// </summary>
        public ConflictCollection Conflicts
        {
            // Forwards to the presenter, so this throws a NullReferenceException if Presenter has
            // not been assigned yet.
            set => Presenter.Conflicts = value;
        }

        /// <summary>
        /// ObjectBuilder creates a fresh presenter for each dialog and injects it through this
        /// setter.
        /// </summary>
        [CreateNew]
        public SyncConflictResolutionPresenter Presenter
        {
            private get => _presenter;
            set
            {
                // The presenter gets a back-reference to this dialog as its view.
                _presenter = value;
                _presenter.View = this;
            }
        }

        public void InitDialog()
        {
            listViewMergePeople.Groups.Add("people", "For Review (People)");
            listViewMergePeople.Groups.Add("relationship", "For Review (Relationships)");
            listViewMergePeople.Groups.Add("repositories", "For Review (Repositories)");
            listViewMergePeople.Groups.Add("sources", "For Review (Sources)");
            listViewMergePeople.Groups.Add("citations", "For Review (Citations)");
            listViewMergePeople.Groups.Add("media", "For Review (Media)");
            listViewMergePeople.Groups.Add("weblinks", "For Review (Weblinks)");

            // Items are added in a different order than the groups were created, but each lands in
            // the group passed in, so on screen they follow the group order.
            listViewMergePeople.Items.AddRange(Presenter.GetListViewItems(typeof(Person), listViewMergePeople.Groups["people"]));
            listViewMergePeople.Items.AddRange(Presenter.GetListViewItems(typeof(Artifact), listViewMergePeople.Groups["media"]));
            listViewMergePeople.Items.AddRange(Presenter.GetListViewItems(typeof(Relationship), listViewMergePeople.Groups["relationship"]));
            listViewMergePeople.Items.AddRange(Presenter.GetListViewItems(typeof(Repository), listViewMergePeople.Groups["repositories"]));
            listViewMergePeople.Items.AddRange(Presenter.GetListViewItems(typeof(Source), listViewMergePeople.Groups["sources"]));
            listViewMergePeople.Items.AddRange(Presenter.GetListViewItems(typeof(Citation), listViewMergePeople.Groups["citations"]));
            listViewMergePeople.Items.AddRange(Presenter.GetListViewItems(typeof(Weblink), listViewMergePeople.Groups["weblinks"]));

            if (listViewMergePeople.Items.Count > 0)
            {
                // Selecting the first item raises SelectedIndexChanged, which fills the detail
                // panel and starts the review timer.
                listViewMergePeople.Items[0].Selected = true;
            }
        }
        
        private void ConflictFontTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each Start fire only once.
            _conflictFontTimer.Stop();

            if (listViewMergePeople.SelectedItems.Count == 0)
            {
                return;
            }

            var item = listViewMergePeople.SelectedItems[0];

            if (item.Font.Bold)
            {
                item.Font = new Font(item.Font, FontStyle.Regular);
                // Changing the font alone does not repaint the row, so only that one row is
                // redrawn.
                listViewMergePeople.RedrawItems(listViewMergePeople.SelectedIndices[0], listViewMergePeople.SelectedIndices[0], false);
            }
        }

        private void listViewMergePeople_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Items with no Tag are ignored and the panel keeps whatever it showed before.
            if (listViewMergePeople.SelectedItems.Count > 0 && listViewMergePeople.SelectedItems[0].Tag != null)
            {
                // Restarting resets the countdown, so an item left within three seconds stays bold
                // and the newly selected one starts from zero.
                _conflictFontTimer.Stop();
                _conflictFontTimer.Start();

                var entity = listViewMergePeople.SelectedItems[0].Tag;

                factPanel1.Controls.Clear();
                factPanel1.Controls.AddRange(Presenter.GetConflicts(entity));
            }
        }

        private void buttonContinue_Click(object sender, EventArgs e)
        {
            if (_conflictFontTimer != null && _conflictFontTimer.Enabled)
            {
                // Runs the tick at once so the item currently being viewed counts as reviewed and
                // does not trigger the warning.
                ConflictFontTimer_Tick(_conflictFontTimer, null);
            }

            // Check to see if not all actions have been taken
            if (listViewMergePeople.Items.Cast<ListViewItem>().Any(listViewItem => listViewItem.Font.Bold) && MessageBox.Show(GlobalStrings.AreYouSureYouWantToContinueBeforeReviewingAllOfTheRecordsMarkedForReview, GlobalStrings.ResolveConflicts, MessageBoxButtons.YesNo) == DialogResult.No)
            {
                return;
            }

            // Results are prepared only on Continue; Cancel closes the dialog without calling the
            // presenter.
            Presenter.PrepareResultConflicts();

            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));
        }

        public Project AmtProject { get; set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and loads their text, layout and help settings from the form's
        /// resource file; buttonCancel is also the CancelButton, so Esc closes the dialog with
        /// DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(SyncConflictResolutionDialog));
            listViewMergePeople = new ListView();
            columnHeader1 = new ColumnHeader();
            tableLayoutPanel3 = new TableLayoutPanel();
            label2 = new Label();
            factPanel1 = new Panel();
            label1 = new Label();
            label11 = new Label();
            buttonContinue = new Button();
            buttonCancel = new Button();
            buttonHelp = new Button();
            helpProvider = new HelpProvider();
            tableLayoutPanel3.SuspendLayout();
            SuspendLayout();

            // listViewMergePeople
            resources.ApplyResources(listViewMergePeople, "listViewMergePeople");
            listViewMergePeople.Columns.AddRange(new[] { columnHeader1 });
            listViewMergePeople.FullRowSelect = true;
            listViewMergePeople.HeaderStyle = ColumnHeaderStyle.None;
            helpProvider.SetHelpKeyword(listViewMergePeople, resources.GetString("listViewMergePeople.HelpKeyword"));
            helpProvider.SetHelpNavigator(listViewMergePeople, (HelpNavigator)resources.GetObject("listViewMergePeople.HelpNavigator"));
            helpProvider.SetHelpString(listViewMergePeople, resources.GetString("listViewMergePeople.HelpString"));
            listViewMergePeople.HideSelection = false;
            listViewMergePeople.MultiSelect = false;
            listViewMergePeople.Name = "listViewMergePeople";
            helpProvider.SetShowHelp(listViewMergePeople, (bool)resources.GetObject("listViewMergePeople.ShowHelp"));
            listViewMergePeople.ShowItemToolTips = true;
            listViewMergePeople.UseCompatibleStateImageBehavior = false;
            listViewMergePeople.View = View.Details;
            listViewMergePeople.SelectedIndexChanged += listViewMergePeople_SelectedIndexChanged;

            // columnHeader1
            resources.ApplyResources(columnHeader1, "columnHeader1");

            // tableLayoutPanel3
            resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel3.Controls.Add(label2, 1, 1);
            tableLayoutPanel3.Controls.Add(factPanel1, 0, 2);
            tableLayoutPanel3.Controls.Add(label1, 0, 1);
            tableLayoutPanel3.Controls.Add(label11, 0, 3);
            tableLayoutPanel3.GrowStyle = TableLayoutPanelGrowStyle.AddColumns;
            helpProvider.SetHelpKeyword(tableLayoutPanel3, resources.GetString("tableLayoutPanel3.HelpKeyword"));
            helpProvider.SetHelpNavigator(tableLayoutPanel3, (HelpNavigator)resources.GetObject("tableLayoutPanel3.HelpNavigator"));
            helpProvider.SetHelpString(tableLayoutPanel3, resources.GetString("tableLayoutPanel3.HelpString"));
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            helpProvider.SetShowHelp(tableLayoutPanel3, (bool)resources.GetObject("tableLayoutPanel3.ShowHelp"));

            // label2
            resources.ApplyResources(label2, "label2");
            label2.BackColor = Color.Black;
            label2.ForeColor = Color.White;
            helpProvider.SetHelpKeyword(label2, resources.GetString("label2.HelpKeyword"));
            helpProvider.SetHelpNavigator(label2, (HelpNavigator)resources.GetObject("label2.HelpNavigator"));
            helpProvider.SetHelpString(label2, resources.GetString("label2.HelpString"));
            label2.Name = "label2";
            helpProvider.SetShowHelp(label2, (bool)resources.GetObject("label2.ShowHelp"));

            // factPanel1
            resources.ApplyResources(factPanel1, "factPanel1");
            factPanel1.BackColor = SystemColors.Control;
            tableLayoutPanel3.SetColumnSpan(factPanel1, 2);
            helpProvider.SetHelpKeyword(factPanel1, resources.GetString("factPanel1.HelpKeyword"));
            helpProvider.SetHelpNavigator(factPanel1, (HelpNavigator)resources.GetObject("factPanel1.HelpNavigator"));
            helpProvider.SetHelpString(factPanel1, resources.GetString("factPanel1.HelpString"));
            factPanel1.Name = "factPanel1";
            helpProvider.SetShowHelp(factPanel1, (bool)resources.GetObject("factPanel1.ShowHelp"));

            // label1
            resources.ApplyResources(label1, "label1");
            label1.BackColor = Color.Black;
            label1.ForeColor = Color.White;
            helpProvider.SetHelpKeyword(label1, resources.GetString("label1.HelpKeyword"));
            helpProvider.SetHelpNavigator(label1, (HelpNavigator)resources.GetObject("label1.HelpNavigator"));
            helpProvider.SetHelpString(label1, resources.GetString("label1.HelpString"));
            label1.Name = "label1";
            helpProvider.SetShowHelp(label1, (bool)resources.GetObject("label1.ShowHelp"));

            // label11
            resources.ApplyResources(label11, "label11");
            label11.BorderStyle = BorderStyle.Fixed3D;
            tableLayoutPanel3.SetColumnSpan(label11, 2);
            helpProvider.SetHelpKeyword(label11, resources.GetString("label11.HelpKeyword"));
            helpProvider.SetHelpNavigator(label11, (HelpNavigator)resources.GetObject("label11.HelpNavigator"));
            helpProvider.SetHelpString(label11, resources.GetString("label11.HelpString"));
            label11.Name = "label11";
            helpProvider.SetShowHelp(label11, (bool)resources.GetObject("label11.ShowHelp"));

            // buttonContinue
            resources.ApplyResources(buttonContinue, "buttonContinue");
            helpProvider.SetHelpKeyword(buttonContinue, resources.GetString("buttonContinue.HelpKeyword"));
            helpProvider.SetHelpNavigator(buttonContinue, (HelpNavigator)resources.GetObject("buttonContinue.HelpNavigator"));
            helpProvider.SetHelpString(buttonContinue, resources.GetString("buttonContinue.HelpString"));
            buttonContinue.Name = "buttonContinue";
            helpProvider.SetShowHelp(buttonContinue, (bool)resources.GetObject("buttonContinue.ShowHelp"));
            buttonContinue.UseVisualStyleBackColor = true;
            buttonContinue.Click += buttonContinue_Click;

            // buttonCancel
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.DialogResult = DialogResult.Cancel;
            helpProvider.SetHelpKeyword(buttonCancel, resources.GetString("buttonCancel.HelpKeyword"));
            helpProvider.SetHelpNavigator(buttonCancel, (HelpNavigator)resources.GetObject("buttonCancel.HelpNavigator"));
            helpProvider.SetHelpString(buttonCancel, resources.GetString("buttonCancel.HelpString"));
            buttonCancel.Name = "buttonCancel";
            helpProvider.SetShowHelp(buttonCancel, (bool)resources.GetObject("buttonCancel.ShowHelp"));
            buttonCancel.UseVisualStyleBackColor = true;

            // buttonHelp
            resources.ApplyResources(buttonHelp, "buttonHelp");
            helpProvider.SetHelpKeyword(buttonHelp, resources.GetString("buttonHelp.HelpKeyword"));
            helpProvider.SetHelpNavigator(buttonHelp, (HelpNavigator)resources.GetObject("buttonHelp.HelpNavigator"));
            helpProvider.SetHelpString(buttonHelp, resources.GetString("buttonHelp.HelpString"));
            buttonHelp.Name = "buttonHelp";
            helpProvider.SetShowHelp(buttonHelp, (bool)resources.GetObject("buttonHelp.ShowHelp"));
            buttonHelp.UseVisualStyleBackColor = true;
            buttonHelp.Click += buttonHelp_Click;

            // helpProvider
            resources.ApplyResources(helpProvider, "helpProvider");

            // SyncConflictResolutionDialog
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            Controls.Add(buttonHelp);
            Controls.Add(buttonCancel);
            Controls.Add(buttonContinue);
            Controls.Add(tableLayoutPanel3);
            Controls.Add(listViewMergePeople);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            helpProvider.SetHelpNavigator(this, (HelpNavigator)resources.GetObject("$this.HelpNavigator"));
            helpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
            Name = "SyncConflictResolutionDialog";
            helpProvider.SetShowHelp(this, (bool)resources.GetObject("$this.ShowHelp"));
            ShowIcon = false;
            ShowInTaskbar = false;
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            ResumeLayout(false);
        }
    }
}
