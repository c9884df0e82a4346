namespace FTM.UI.PlanModule
{
    partial class BackupFileView
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_presenter != null)
                {
                    _presenter.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupFileView));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnChangeDirectory = new System.Windows.Forms.Button();
            this.rbtnCustomDirectory = new System.Windows.Forms.RadioButton();
            this.rbtnWorkingDirectory = new System.Windows.Forms.RadioButton();
            this.removableDriveList = new FTM.UI.Common.DriveListComboBox();
            this.rbtnRemovableMedia = new System.Windows.Forms.RadioButton();
            this.cboxIncludeExternalMedia = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.textBackupFileName = new FTM.UI.Common.ProjectNameTextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            this.chkIncludeHistoricalFacts = new System.Windows.Forms.CheckBox();
            this.chkIncludeWebFavorites = new System.Windows.Forms.CheckBox();
            this.chkIncludeSync = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.chkIncludeStickyNotes = new System.Windows.Forms.CheckBox();
            this.lblHeading = new System.Windows.Forms.Label();
            this.lblMoreText = new System.Windows.Forms.Label();
            this.pBoxIcon = new System.Windows.Forms.PictureBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pBoxIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnChangeDirectory);
            this.groupBox1.Controls.Add(this.rbtnCustomDirectory);
            this.groupBox1.Controls.Add(this.rbtnWorkingDirectory);
            this.groupBox1.Controls.Add(this.removableDriveList);
            this.groupBox1.Controls.Add(this.rbtnRemovableMedia);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.helpProvider.SetShowHelp(this.groupBox1, ((bool)(resources.GetObject("groupBox1.ShowHelp"))));
            this.groupBox1.TabStop = false;
            // 
            // btnChangeDirectory
            // 
            resources.ApplyResources(this.btnChangeDirectory, "btnChangeDirectory");
            this.btnChangeDirectory.Name = "btnChangeDirectory";
            this.helpProvider.SetShowHelp(this.btnChangeDirectory, ((bool)(resources.GetObject("btnChangeDirectory.ShowHelp"))));
            this.btnChangeDirectory.UseVisualStyleBackColor = true;
            this.btnChangeDirectory.Click += new System.EventHandler(this.btnChangeDirectory_Click);
            // 
            // rbtnCustomDirectory
            // 
            resources.ApplyResources(this.rbtnCustomDirectory, "rbtnCustomDirectory");
            this.rbtnCustomDirectory.Name = "rbtnCustomDirectory";
            this.helpProvider.SetShowHelp(this.rbtnCustomDirectory, ((bool)(resources.GetObject("rbtnCustomDirectory.ShowHelp"))));
            this.rbtnCustomDirectory.TabStop = true;
            this.rbtnCustomDirectory.UseVisualStyleBackColor = true;
            this.rbtnCustomDirectory.CheckedChanged += new System.EventHandler(this.rbuttonCustomDirectory_CheckedChanged);
            // 
            // rbtnWorkingDirectory
            // 
            resources.ApplyResources(this.rbtnWorkingDirectory, "rbtnWorkingDirectory");
            this.rbtnWorkingDirectory.Checked = true;
            this.rbtnWorkingDirectory.Name = "rbtnWorkingDirectory";
            this.helpProvider.SetShowHelp(this.rbtnWorkingDirectory, ((bool)(resources.GetObject("rbtnWorkingDirectory.ShowHelp"))));
            this.rbtnWorkingDirectory.TabStop = true;
            this.rbtnWorkingDirectory.UseVisualStyleBackColor = true;
            this.rbtnWorkingDirectory.CheckedChanged += new System.EventHandler(this.rbtnWorkingDirectory_CheckedChanged);
            // 
            // removableDriveList
            // 
            this.removableDriveList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.removableDriveList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.removableDriveList, "removableDriveList");
            this.removableDriveList.ForeColor = System.Drawing.SystemColors.GrayText;
            this.removableDriveList.FormattingEnabled = true;
            this.removableDriveList.Name = "removableDriveList";
            this.helpProvider.SetShowHelp(this.removableDriveList, ((bool)(resources.GetObject("removableDriveList.ShowHelp"))));
            this.removableDriveList.DropDown += new System.EventHandler(this.removableDriveList_DropDown);
            // 
            // rbtnRemovableMedia
            // 
            resources.ApplyResources(this.rbtnRemovableMedia, "rbtnRemovableMedia");
            this.rbtnRemovableMedia.Name = "rbtnRemovableMedia";
            this.helpProvider.SetShowHelp(this.rbtnRemovableMedia, ((bool)(resources.GetObject("rbtnRemovableMedia.ShowHelp"))));
            this.rbtnRemovableMedia.UseVisualStyleBackColor = true;
            this.rbtnRemovableMedia.CheckedChanged += new System.EventHandler(this.rbtnRemovableMedia_CheckedChanged);
            // 
            // cboxIncludeExternalMedia
            // 
            resources.ApplyResources(this.cboxIncludeExternalMedia, "cboxIncludeExternalMedia");
            this.cboxIncludeExternalMedia.Checked = true;
            this.cboxIncludeExternalMedia.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cboxIncludeExternalMedia.Name = "cboxIncludeExternalMedia";
            this.helpProvider.SetShowHelp(this.cboxIncludeExternalMedia, ((bool)(resources.GetObject("cboxIncludeExternalMedia.ShowHelp"))));
            this.cboxIncludeExternalMedia.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.helpProvider.SetShowHelp(this.btnOK, ((bool)(resources.GetObject("btnOK.ShowHelp"))));
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.helpProvider.SetShowHelp(this.btnCancel, ((bool)(resources.GetObject("btnCancel.ShowHelp"))));
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.textBackupFileName);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.helpProvider.SetShowHelp(this.groupBox2, ((bool)(resources.GetObject("groupBox2.ShowHelp"))));
            this.groupBox2.TabStop = false;
            // 
            // textBackupFileName
            // 
            this.textBackupFileName.LeaveOnEnter = false;
            resources.ApplyResources(this.textBackupFileName, "textBackupFileName");
            this.textBackupFileName.Name = "textBackupFileName";
            this.textBackupFileName.ResetTextOnEscape = false;
            this.helpProvider.SetShowHelp(this.textBackupFileName, ((bool)(resources.GetObject("textBackupFileName.ShowHelp"))));
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.helpProvider.SetShowHelp(this.button1, ((bool)(resources.GetObject("button1.ShowHelp"))));
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // chkIncludeHistoricalFacts
            // 
            resources.ApplyResources(this.chkIncludeHistoricalFacts, "chkIncludeHistoricalFacts");
            this.chkIncludeHistoricalFacts.Checked = true;
            this.chkIncludeHistoricalFacts.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIncludeHistoricalFacts.Name = "chkIncludeHistoricalFacts";
            this.helpProvider.SetShowHelp(this.chkIncludeHistoricalFacts, ((bool)(resources.GetObject("chkIncludeHistoricalFacts.ShowHelp"))));
            this.chkIncludeHistoricalFacts.UseVisualStyleBackColor = true;
            // 
            // chkIncludeWebFavorites
            // 
            resources.ApplyResources(this.chkIncludeWebFavorites, "chkIncludeWebFavorites");
            this.chkIncludeWebFavorites.Checked = true;
            this.chkIncludeWebFavorites.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIncludeWebFavorites.Name = "chkIncludeWebFavorites";
            this.helpProvider.SetShowHelp(this.chkIncludeWebFavorites, ((bool)(resources.GetObject("chkIncludeWebFavorites.ShowHelp"))));
            this.chkIncludeWebFavorites.UseVisualStyleBackColor = true;
            // 
            // chkIncludeSync
            // 
            resources.ApplyResources(this.chkIncludeSync, "chkIncludeSync");
            this.chkIncludeSync.Checked = true;
            this.chkIncludeSync.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIncludeSync.Name = "chkIncludeSync";
            this.helpProvider.SetShowHelp(this.chkIncludeSync, ((bool)(resources.GetObject("chkIncludeSync.ShowHelp"))));
            this.chkIncludeSync.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.chkIncludeSync);
            this.groupBox3.Controls.Add(this.chkIncludeWebFavorites);
            this.groupBox3.Controls.Add(this.chkIncludeHistoricalFacts);
            this.groupBox3.Controls.Add(this.cboxIncludeExternalMedia);
            this.groupBox3.Controls.Add(this.chkIncludeStickyNotes);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.helpProvider.SetShowHelp(this.groupBox3, ((bool)(resources.GetObject("groupBox3.ShowHelp"))));
            this.groupBox3.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.helpProvider.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
            // 
            // chkIncludeStickyNotes
            // 
            this.chkIncludeStickyNotes.Checked = true;
            this.chkIncludeStickyNotes.CheckState = System.Windows.Forms.CheckState.Checked;
            this.helpProvider.SetHelpKeyword(this.chkIncludeStickyNotes, resources.GetString("chkIncludeStickyNotes.HelpKeyword"));
            resources.ApplyResources(this.chkIncludeStickyNotes, "chkIncludeStickyNotes");
            this.chkIncludeStickyNotes.Name = "chkIncludeStickyNotes";
            this.helpProvider.SetShowHelp(this.chkIncludeStickyNotes, ((bool)(resources.GetObject("chkIncludeStickyNotes.ShowHelp"))));
            this.chkIncludeStickyNotes.UseVisualStyleBackColor = true;
            // 
            // lblHeading
            // 
            resources.ApplyResources(this.lblHeading, "lblHeading");
            this.lblHeading.Name = "lblHeading";
            this.helpProvider.SetShowHelp(this.lblHeading, ((bool)(resources.GetObject("lblHeading.ShowHelp"))));
            this.lblHeading.Click += new System.EventHandler(this.lblHeading_Click);
            // 
            // lblMoreText
            // 
            resources.ApplyResources(this.lblMoreText, "lblMoreText");
            this.lblMoreText.Name = "lblMoreText";
            this.helpProvider.SetShowHelp(this.lblMoreText, ((bool)(resources.GetObject("lblMoreText.ShowHelp"))));
            // 
            // pBoxIcon
            // 
            resources.ApplyResources(this.pBoxIcon, "pBoxIcon");
            this.pBoxIcon.Name = "pBoxIcon";
            this.helpProvider.SetShowHelp(this.pBoxIcon, ((bool)(resources.GetObject("pBoxIcon.ShowHelp"))));
            this.pBoxIcon.TabStop = false;
            // 
            // BackupFileView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pBoxIcon);
            this.Controls.Add(this.lblHeading);
            this.Controls.Add(this.lblMoreText);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.groupBox1);
            this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "BackupFileView";
            this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.Load += new System.EventHandler(this.BackupDialog_Load);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.BackupDialog_MouseDoubleClick);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BackupDialog_MouseMove);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pBoxIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbtnCustomDirectory;
        private System.Windows.Forms.RadioButton rbtnWorkingDirectory;
        private FTM.UI.Common.DriveListComboBox removableDriveList;
        private System.Windows.Forms.RadioButton rbtnRemovableMedia;
        private System.Windows.Forms.Button btnChangeDirectory;
        private System.Windows.Forms.CheckBox cboxIncludeExternalMedia;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox groupBox2;
        private FTM.UI.Common.ProjectNameTextBox textBackupFileName;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.HelpProvider helpProvider;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox chkIncludeSync;
        private System.Windows.Forms.CheckBox chkIncludeWebFavorites;
        private System.Windows.Forms.CheckBox chkIncludeHistoricalFacts;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblHeading;
        private System.Windows.Forms.Label lblMoreText;
        private System.Windows.Forms.PictureBox pBoxIcon;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox chkIncludeStickyNotes;
    }
}
