/*
 * Shows a fixed-border modal dialog where the user picks a GEDCOM export destination from a
 * dropdown, and the caller reads Dest and CharSet after it closes. DialogResult starts as Cancel,
 * and only the accept button sets it to OK, so every other way of closing reports Cancel. The help
 * button opens the help file set in the constructor, using the keyword and navigator that the
 * designer loaded from resources.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using FTM.Export;
using FTM.Import;
using FTM.Shared;

namespace FTM.UI.PlanModule
{
    public class ExportGedcomOptionsDialog : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        private Label label1;
        private ComboBox cmbDest;
        private Button button1;
        private Button button2;
        private Button button3;
        private HelpProvider helpProvider;

        //use Unicode in output by default
        internal GedcomCharSet CharSet
        {
            // The value is the same on every call; no control in the dialog affects it.
            get { return GedcomCharSet.Unicode; }
        }

        internal GedcomDest Dest
        {
            // The selected index is cast straight to the enum, so the item order in the
            // constructor must match the enum's numeric order: the first item added, index 0,
            // becomes (GedcomDest)0.
            get { return (GedcomDest)cmbDest.SelectedIndex; }
        }

        public ExportGedcomOptionsDialog()
        {
            InitializeComponent();
            helpProvider.HelpNamespace = Utils.GetHelpFilePath();
            // Preset so that closing with the title bar or Escape reports Cancel unless button1
            // has set OK first.
            DialogResult = DialogResult.Cancel;
            // The designer's items are replaced here, and the order in which they are added
            // defines the Dest values.
            cmbDest.Items.Clear();
            cmbDest.Items.Add(GlobalStrings.GedcomOther);
            cmbDest.Items.Add(GlobalStrings.GedcomFTM16);
            cmbDest.Items.Add(GlobalStrings.GedcomFTM2008);
            cmbDest.Items.Add(GlobalStrings.GedcomFTM2009);
            cmbDest.Items.Add(GlobalStrings.GedcomFTM2010);
            cmbDest.Items.Add(GlobalStrings.GedcomFTM2011);
            cmbDest.Items.Add(GlobalStrings.GedcomFTM2012);
            // Selecting the first entry means Dest never reads a -1 index, even if the user
            // changes nothing.
            cmbDest.SelectedIndex = 0;
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
            // DialogResult is still Cancel here, as preset in the constructor and also on button2
            // itself.
            Close();
        }

        private void button3_Click(object sender, System.EventArgs e)
        {
            HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Child components are released only on explicit disposal, not on the finalizer path.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support &mdash; do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExportGedcomOptionsDialog));
            label1 = new Label();
            cmbDest = new ComboBox();
            button1 = new Button();
            button2 = new Button();
            button3 = new Button();
            helpProvider = new HelpProvider();
            this.SuspendLayout();
            // 
            // label1
            //
            resources.ApplyResources(label1, "label1");
            helpProvider.SetHelpKeyword(label1, resources.GetString("label1.HelpKeyword"));
            helpProvider.SetHelpNavigator(label1, ((HelpNavigator)(resources.GetObject("label1.HelpNavigator"))));
            helpProvider.SetHelpString(label1, resources.GetString("label1.HelpString"));
            label1.Name = "label1";
            helpProvider.SetShowHelp(label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
            // 
            // cmbDest
            // 
            resources.ApplyResources(cmbDest, "cmbDest");
            cmbDest.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbDest.FormattingEnabled = true;
            helpProvider.SetHelpKeyword(cmbDest, resources.GetString("cmbDest.HelpKeyword"));
            helpProvider.SetHelpNavigator(cmbDest, ((HelpNavigator)(resources.GetObject("cmbDest.HelpNavigator"))));
            helpProvider.SetHelpString(cmbDest, resources.GetString("cmbDest.HelpString"));
            cmbDest.Name = "cmbDest";
            helpProvider.SetShowHelp(cmbDest, ((bool)(resources.GetObject("cmbDest.ShowHelp"))));
            // 
            // button1
            // 
            resources.ApplyResources(button1, "button1");
            helpProvider.SetHelpKeyword(button1, resources.GetString("button1.HelpKeyword"));
            helpProvider.SetHelpNavigator(button1, ((HelpNavigator)(resources.GetObject("button1.HelpNavigator"))));
            helpProvider.SetHelpString(button1, resources.GetString("button1.HelpString"));
            button1.Name = "button1";
            helpProvider.SetShowHelp(button1, ((bool)(resources.GetObject("button1.ShowHelp"))));
            button1.UseVisualStyleBackColor = true;
            button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            resources.ApplyResources(button2, "button2");
            button2.DialogResult = DialogResult.Cancel;
            helpProvider.SetHelpKeyword(button2, resources.GetString("button2.HelpKeyword"));
            helpProvider.SetHelpNavigator(button2, ((HelpNavigator)(resources.GetObject("button2.HelpNavigator"))));
            helpProvider.SetHelpString(button2, resources.GetString("button2.HelpString"));
            button2.Name = "button2";
            helpProvider.SetShowHelp(button2, ((bool)(resources.GetObject("button2.ShowHelp"))));
            button2.UseVisualStyleBackColor = true;
            button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button3
            // 
            resources.ApplyResources(button3, "button3");
            helpProvider.SetHelpKeyword(button3, resources.GetString("button3.HelpKeyword"));
            helpProvider.SetHelpNavigator(button3, ((HelpNavigator)(resources.GetObject("button3.HelpNavigator"))));
            helpProvider.SetHelpString(button3, resources.GetString("button3.HelpString"));
            button3.Name = "button3";
            helpProvider.SetShowHelp(button3, ((bool)(resources.GetObject("button3.ShowHelp"))));
            button3.UseVisualStyleBackColor = true;
            button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // helpProvider
            // 
            resources.ApplyResources(helpProvider, "helpProvider");
            // 
            // ExportGedcomOptionsDialog
            // 
            this.AcceptButton = button1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = button2;
            this.Controls.Add(button3);
            this.Controls.Add(button2);
            this.Controls.Add(button1);
            this.Controls.Add(cmbDest);
            this.Controls.Add(label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            helpProvider.SetHelpNavigator(this, ((HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            helpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportGedcomOptionsDialog";
            helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
