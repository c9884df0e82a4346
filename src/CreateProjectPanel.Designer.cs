namespace FTM.UI.PlanModule
{
    partial class CreateProjectPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateProjectPanel));
            this.labelYouName = new System.Windows.Forms.Label();
            this.labelYouSex = new System.Windows.Forms.Label();
            this.comboYouSex = new System.Windows.Forms.ComboBox();
            this.txtYouBirthDate = new FTM.Shared.Controls.DateWithIconControl();
            this.txtYouBirthPlace = new FTM.UI.Common.PlaceAuthorityTextBox();
            this.labelYouBirth = new System.Windows.Forms.Label();
            this.labelNameOfProject = new System.Windows.Forms.Label();
            this.txtProjectName = new FTM.UI.Common.ProjectNameTextBox();
            this.btnSaveProject = new System.Windows.Forms.Button();
            this.dialogSaveProject = new System.Windows.Forms.SaveFileDialog();
            this.labelMotherName = new System.Windows.Forms.Label();
            this.labelFatherName = new System.Windows.Forms.Label();
            this.txtFatherName = new FTM.UI.Common.PersonNameWithIconControl();
            this.treeLines1 = new FTM.UI.Common.TreeLines(this.components);
            this.txtMotherName = new FTM.UI.Common.PersonNameWithIconControl();
            this.btnSelectPath = new System.Windows.Forms.Button();
            this.dialogFolderBrowse = new System.Windows.Forms.FolderBrowserDialog();
            this.labelYourBirthPlace = new System.Windows.Forms.Label();
            this.infoPicture = new System.Windows.Forms.PictureBox();
            this.infoTip = new System.Windows.Forms.ToolTip(this.components);
            this.txtProjectLocation = new System.Windows.Forms.Label();
            this.txtYouName = new FTM.UI.Common.PersonNameWithIconControl();
            this.labelNewProjectDivider = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.infoPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // labelYouName
            // 
            resources.ApplyResources(this.labelYouName, "labelYouName");
            this.labelYouName.Name = "labelYouName";
            this.infoTip.SetToolTip(this.labelYouName, resources.GetString("labelYouName.ToolTip"));
            // 
            // labelYouSex
            // 
            resources.ApplyResources(this.labelYouSex, "labelYouSex");
            this.labelYouSex.Name = "labelYouSex";
            this.infoTip.SetToolTip(this.labelYouSex, resources.GetString("labelYouSex.ToolTip"));
            // 
            // comboYouSex
            // 
            resources.ApplyResources(this.comboYouSex, "comboYouSex");
            this.comboYouSex.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboYouSex.FormattingEnabled = true;
            this.comboYouSex.Name = "comboYouSex";
            this.infoTip.SetToolTip(this.comboYouSex, resources.GetString("comboYouSex.ToolTip"));
            this.comboYouSex.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboYouSex_KeyPress);
            // 
            // txtYouBirthDate
            // 
            this.txtYouBirthDate.AlwaysShowIcon = false;
            this.txtYouBirthDate.Date = null;
            this.txtYouBirthDate.DateString = "";
            resources.ApplyResources(this.txtYouBirthDate, "txtYouBirthDate");
            this.txtYouBirthDate.Name = "txtYouBirthDate";
            this.txtYouBirthDate.NonCriticalParseError = null;
            this.txtYouBirthDate.Person = null;
            this.infoTip.SetToolTip(this.txtYouBirthDate, resources.GetString("txtYouBirthDate.ToolTip"));
            // 
            // txtYouBirthPlace
            // 
            this.txtYouBirthPlace.AllowIgnore = true;
            this.txtYouBirthPlace.AlwaysShowIcon = false;
            this.txtYouBirthPlace.Initializing = false;
            resources.ApplyResources(this.txtYouBirthPlace, "txtYouBirthPlace");
            this.txtYouBirthPlace.Name = "txtYouBirthPlace";
            this.txtYouBirthPlace.PlaceName = null;
            this.txtYouBirthPlace.PlaceNameString = "";
            this.infoTip.SetToolTip(this.txtYouBirthPlace, resources.GetString("txtYouBirthPlace.ToolTip"));
            this.txtYouBirthPlace.SizeChanged += new System.EventHandler(this.txtYouBirthPlace_SizeChanged);
            // 
            // labelYouBirth
            // 
            resources.ApplyResources(this.labelYouBirth, "labelYouBirth");
            this.labelYouBirth.Name = "labelYouBirth";
            this.infoTip.SetToolTip(this.labelYouBirth, resources.GetString("labelYouBirth.ToolTip"));
            // 
            // labelNameOfProject
            // 
            resources.ApplyResources(this.labelNameOfProject, "labelNameOfProject");
            this.labelNameOfProject.Name = "labelNameOfProject";
            this.infoTip.SetToolTip(this.labelNameOfProject, resources.GetString("labelNameOfProject.ToolTip"));
            // 
            // txtProjectName
            // 
            this.txtProjectName.LeaveOnEnter = true;
            resources.ApplyResources(this.txtProjectName, "txtProjectName");
            this.txtProjectName.Name = "txtProjectName";
            this.txtProjectName.ResetTextOnEscape = true;
            this.infoTip.SetToolTip(this.txtProjectName, resources.GetString("txtProjectName.ToolTip"));
            this.txtProjectName.TextChanged += new System.EventHandler(this.txtProjectName_TextChanged);
            this.txtProjectName.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtProjectName_KeyUp);
            this.txtProjectName.Leave += new System.EventHandler(this.txtProjectName_Leave);
            this.txtProjectName.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.txtProjectName_PreviewKeyDown);
            // 
            // btnSaveProject
            // 
            resources.ApplyResources(this.btnSaveProject, "btnSaveProject");
            this.btnSaveProject.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSaveProject.Name = "btnSaveProject";
            this.infoTip.SetToolTip(this.btnSaveProject, resources.GetString("btnSaveProject.ToolTip"));
            this.btnSaveProject.UseVisualStyleBackColor = true;
            this.btnSaveProject.Click += new System.EventHandler(this.btnSaveProject_Click);
            // 
            // dialogSaveProject
            // 
            this.dialogSaveProject.DefaultExt = "ftm";
            resources.ApplyResources(this.dialogSaveProject, "dialogSaveProject");
            this.dialogSaveProject.SupportMultiDottedExtensions = true;
            // 
            // labelMotherName
            // 
            resources.ApplyResources(this.labelMotherName, "labelMotherName");
            this.labelMotherName.Name = "labelMotherName";
            this.infoTip.SetToolTip(this.labelMotherName, resources.GetString("labelMotherName.ToolTip"));
            // 
            // labelFatherName
            // 
            resources.ApplyResources(this.labelFatherName, "labelFatherName");
            this.labelFatherName.Name = "labelFatherName";
            this.infoTip.SetToolTip(this.labelFatherName, resources.GetString("labelFatherName.ToolTip"));
            // 
            // txtFatherName
            // 
            this.txtFatherName.AllowEmptyName = false;
            this.txtFatherName.AlwaysShowIcon = false;
            this.txtFatherName.AutoShowErrorDialog = false;
            this.txtFatherName.IgnorePromptMeSettings = false;
            resources.ApplyResources(this.txtFatherName, "txtFatherName");
            this.txtFatherName.Name = "txtFatherName";
            this.txtFatherName.PersonName = null;
            this.txtFatherName.PersonNameString = "";
            this.txtFatherName.PublishNameChangedOnError = true;
            this.infoTip.SetToolTip(this.txtFatherName, resources.GetString("txtFatherName.ToolTip"));
            // 
            // treeLines1
            // 
            this.treeLines1.LineColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.treeLines1, "treeLines1");
            this.treeLines1.LineWeight = 1;
            this.treeLines1.Name = "treeLines1";
            this.treeLines1.TabStop = false;
            this.infoTip.SetToolTip(this.treeLines1, resources.GetString("treeLines1.ToolTip"));
            // 
            // txtMotherName
            // 
            this.txtMotherName.AllowEmptyName = false;
            this.txtMotherName.AlwaysShowIcon = false;
            this.txtMotherName.AutoShowErrorDialog = false;
            this.txtMotherName.IgnorePromptMeSettings = false;
            resources.ApplyResources(this.txtMotherName, "txtMotherName");
            this.txtMotherName.Name = "txtMotherName";
            this.txtMotherName.PersonName = null;
            this.txtMotherName.PersonNameString = "";
            this.txtMotherName.PublishNameChangedOnError = true;
            this.infoTip.SetToolTip(this.txtMotherName, resources.GetString("txtMotherName.ToolTip"));
            // 
            // btnSelectPath
            // 
            resources.ApplyResources(this.btnSelectPath, "btnSelectPath");
            this.btnSelectPath.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSelectPath.Name = "btnSelectPath";
            this.btnSelectPath.TabStop = false;
            this.infoTip.SetToolTip(this.btnSelectPath, resources.GetString("btnSelectPath.ToolTip"));
            this.btnSelectPath.UseVisualStyleBackColor = true;
            this.btnSelectPath.Click += new System.EventHandler(this.btnSelectPath_Click);
            // 
            // dialogFolderBrowse
            // 
            resources.ApplyResources(this.dialogFolderBrowse, "dialogFolderBrowse");
            // 
            // labelYourBirthPlace
            // 
            resources.ApplyResources(this.labelYourBirthPlace, "labelYourBirthPlace");
            this.labelYourBirthPlace.Name = "labelYourBirthPlace";
            this.infoTip.SetToolTip(this.labelYourBirthPlace, resources.GetString("labelYourBirthPlace.ToolTip"));
            // 
            // infoPicture
            // 
            this.infoPicture.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.infoPicture, "infoPicture");
            this.infoPicture.Name = "infoPicture";
            this.infoPicture.TabStop = false;
            this.infoTip.SetToolTip(this.infoPicture, resources.GetString("infoPicture.ToolTip"));
            this.infoPicture.MouseLeave += new System.EventHandler(this.infoPicture_MouseLeave);
            // 
            // infoTip
            // 
            this.infoTip.AutoPopDelay = 5000;
            this.infoTip.InitialDelay = 50;
            this.infoTip.ReshowDelay = 100;
            this.infoTip.ShowAlways = true;
            // 
            // txtProjectLocation
            // 
            resources.ApplyResources(this.txtProjectLocation, "txtProjectLocation");
            this.txtProjectLocation.Name = "txtProjectLocation";
            this.infoTip.SetToolTip(this.txtProjectLocation, resources.GetString("txtProjectLocation.ToolTip"));
            this.txtProjectLocation.UseMnemonic = false;
            // 
            // txtYouName
            // 
            this.txtYouName.AllowEmptyName = false;
            this.txtYouName.AlwaysShowIcon = false;
            this.txtYouName.AutoShowErrorDialog = false;
            this.txtYouName.IgnorePromptMeSettings = false;
            resources.ApplyResources(this.txtYouName, "txtYouName");
            this.txtYouName.Name = "txtYouName";
            this.txtYouName.PersonName = null;
            this.txtYouName.PersonNameString = "";
            this.txtYouName.PublishNameChangedOnError = true;
            this.infoTip.SetToolTip(this.txtYouName, resources.GetString("txtYouName.ToolTip"));
            // 
            // labelNewProjectDivider
            // 
            this.labelNewProjectDivider.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.labelNewProjectDivider, "labelNewProjectDivider");
            this.labelNewProjectDivider.Name = "labelNewProjectDivider";
            this.infoTip.SetToolTip(this.labelNewProjectDivider, resources.GetString("labelNewProjectDivider.ToolTip"));
            // 
            // CreateProjectPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.infoPicture);
            this.Controls.Add(this.txtProjectLocation);
            this.Controls.Add(this.labelNewProjectDivider);
            this.Controls.Add(this.labelYouName);
            this.Controls.Add(this.btnSelectPath);
            this.Controls.Add(this.labelYouSex);
            this.Controls.Add(this.txtMotherName);
            this.Controls.Add(this.labelYouBirth);
            this.Controls.Add(this.btnSaveProject);
            this.Controls.Add(this.labelFatherName);
            this.Controls.Add(this.labelMotherName);
            this.Controls.Add(this.txtProjectName);
            this.Controls.Add(this.labelNameOfProject);
            this.Controls.Add(this.treeLines1);
            this.Controls.Add(this.labelYourBirthPlace);
            this.Controls.Add(this.txtFatherName);
            this.Controls.Add(this.comboYouSex);
            this.Controls.Add(this.txtYouBirthDate);
            this.Controls.Add(this.txtYouName);
            this.Controls.Add(this.txtYouBirthPlace);
            this.DoubleBuffered = true;
            this.Name = "CreateProjectPanel";
            this.infoTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            ((System.ComponentModel.ISupportInitialize)(this.infoPicture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelYouName;
        private System.Windows.Forms.Label labelYouSex;
        private System.Windows.Forms.ComboBox comboYouSex;
        private FTM.Shared.Controls.DateWithIconControl txtYouBirthDate;
        private FTM.UI.Common.PlaceAuthorityTextBox txtYouBirthPlace;
        private System.Windows.Forms.Label labelYouBirth;
        private System.Windows.Forms.Label labelNameOfProject;
        private FTM.UI.Common.ProjectNameTextBox txtProjectName;
        private System.Windows.Forms.Button btnSaveProject;
        private System.Windows.Forms.SaveFileDialog dialogSaveProject;
        private System.Windows.Forms.Label labelMotherName;
        private System.Windows.Forms.Label labelFatherName;
        private FTM.UI.Common.PersonNameWithIconControl txtFatherName;
        private FTM.UI.Common.TreeLines treeLines1;
        private FTM.UI.Common.PersonNameWithIconControl txtMotherName;
        private System.Windows.Forms.Button btnSelectPath;
        private System.Windows.Forms.FolderBrowserDialog dialogFolderBrowse;
        private System.Windows.Forms.Label labelYourBirthPlace;
        private System.Windows.Forms.PictureBox infoPicture;
        private System.Windows.Forms.ToolTip infoTip;
        private System.Windows.Forms.Label txtProjectLocation;
        public FTM.UI.Common.PersonNameWithIconControl txtYouName;
        private System.Windows.Forms.Label labelNewProjectDivider;
    }
}
