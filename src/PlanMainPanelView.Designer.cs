namespace FTM.UI.PlanModule
{
    partial class PlanMainPanelView
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Panel panelMainPlanArea;
        public FTM.UI.Common.CaptionPanel panelDashboard;
        private FTM.UI.Common.TabButton tabNewProject;
        private FTM.UI.Common.TabButton tabCurrentProject;
        private FTM.UI.Common.Panel3D panelTabArea;
        private System.Windows.Forms.OpenFileDialog openDlg;
        private Extra.LoginLogoutControl _ancesrtyLoginControl = new Extra.LoginLogoutControl(Extra.SearchService.Ancestry);
        public FTM.UI.Common.NavStackButtons _navStackButtons;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem openTreeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem renameTreeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteTreeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem browseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openTreeInANewWindowToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private Microsoft.Practices.CompositeUI.WinForms.DeckWorkspace dashboardWorkspace;
        private System.Windows.Forms.ToolStripMenuItem removeItemToolStripMenuItem;
        private System.Windows.Forms.Timer dashboardTimer;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.TableLayoutPanel panelLayout;
        private System.Windows.Forms.TableLayoutPanel panelLayoutLeft;
        private System.Windows.Forms.Label lblPlaceholder;
        private System.Windows.Forms.TableLayoutPanel panelLayoutRight;
        private System.Windows.Forms.Button buttonOptions;
        private System.Windows.Forms.Integration.ElementHost familySearchHost;
        private Extra.LoginLogoutControl _familySearchLoginControl = new Extra.LoginLogoutControl(Extra.SearchService.FamilySearch);
        private System.Windows.Forms.Integration.ElementHost ancestryHost;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlanMainPanelView));
            this.panelMainPlanArea = new System.Windows.Forms.Panel();
            this.familySearchHost = new System.Windows.Forms.Integration.ElementHost();
            this.ancestryHost = new System.Windows.Forms.Integration.ElementHost();
            this._navStackButtons = new FTM.UI.Common.NavStackButtons();
            this.tabNewProject = new FTM.UI.Common.TabButton();
            this.tabCurrentProject = new FTM.UI.Common.TabButton();
            this.panelTabArea = new FTM.UI.Common.Panel3D();
            this.panelLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblPlaceholder = new System.Windows.Forms.Label();
            this.panelLayoutLeft = new System.Windows.Forms.TableLayoutPanel();
            this.panelLayoutRight = new System.Windows.Forms.TableLayoutPanel();
            this.panelDashboard = new FTM.UI.Common.CaptionPanel();
            this.buttonOptions = new System.Windows.Forms.Button();
            this.dashboardWorkspace = new Microsoft.Practices.CompositeUI.WinForms.DeckWorkspace();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.openTreeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openTreeInANewWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.renameTreeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteTreeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.browseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openDlg = new System.Windows.Forms.OpenFileDialog();
            this.dashboardTimer = new System.Windows.Forms.Timer(this.components);
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panelMainPlanArea.SuspendLayout();
            this.panelTabArea.SuspendLayout();
            this.panelLayout.SuspendLayout();
            this.panelLayoutRight.SuspendLayout();
            this.panelDashboard.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMainPlanArea
            // 
            resources.ApplyResources(this.panelMainPlanArea, "panelMainPlanArea");
            this.panelMainPlanArea.Controls.Add(this.familySearchHost);
            this.panelMainPlanArea.Controls.Add(this.ancestryHost);
            this.panelMainPlanArea.Controls.Add(this._navStackButtons);
            this.panelMainPlanArea.Controls.Add(this.tabNewProject);
            this.panelMainPlanArea.Controls.Add(this.tabCurrentProject);
            this.panelMainPlanArea.Controls.Add(this.panelTabArea);
            this.panelMainPlanArea.Name = "panelMainPlanArea";
            this.panelMainPlanArea.SizeChanged += new System.EventHandler(this.panelMainPlanArea_SizeChanged);
            // 
            // familySearchHost
            // 
            resources.ApplyResources(this.familySearchHost, "familySearchHost");
            this.familySearchHost.Name = "familySearchHost";
            this.familySearchHost.Child = null;
            // 
            // ancestryHost
            // 
            resources.ApplyResources(this.ancestryHost, "ancestryHost");
            this.ancestryHost.Name = "ancestryHost";
            this.ancestryHost.Child = null;
            // 
            // _navStackButtons
            // 
            this._navStackButtons.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this._navStackButtons, "_navStackButtons");
            this._navStackButtons.Name = "_navStackButtons";
            // 
            // tabNewProject
            // 
            this.tabNewProject.AutoEllipsis = true;
            this.tabNewProject.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.tabNewProject, "tabNewProject");
            this.tabNewProject.Name = "tabNewProject";
            this.tabNewProject.State = System.Windows.Forms.VisualStyles.PushButtonState.Default;
            this.tabNewProject.UseVisualStyleBackColor = false;
            this.tabNewProject.Click += new System.EventHandler(this.ProjectTabs_Click);
            // 
            // tabCurrentProject
            // 
            this.tabCurrentProject.AutoEllipsis = true;
            this.tabCurrentProject.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.tabCurrentProject, "tabCurrentProject");
            this.tabCurrentProject.Name = "tabCurrentProject";
            this.tabCurrentProject.State = System.Windows.Forms.VisualStyles.PushButtonState.Default;
            this.tabCurrentProject.UseVisualStyleBackColor = false;
            this.tabCurrentProject.Click += new System.EventHandler(this.ProjectTabs_Click);
            // 
            // panelTabArea
            // 
            resources.ApplyResources(this.panelTabArea, "panelTabArea");
            this.panelTabArea.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(245)))), ((int)(((byte)(249)))));
            this.panelTabArea.Controls.Add(this.panelLayout);
            this.panelTabArea.Draw3D = false;
            this.panelTabArea.GradientBegin = System.Drawing.Color.Empty;
            this.panelTabArea.GradientEnd = System.Drawing.Color.Empty;
            this.panelTabArea.Name = "panelTabArea";
            // 
            // panelLayout
            // 
            resources.ApplyResources(this.panelLayout, "panelLayout");
            this.panelLayout.Controls.Add(this.lblPlaceholder, 0, 0);
            this.panelLayout.Controls.Add(this.panelLayoutLeft, 0, 1);
            this.panelLayout.Controls.Add(this.panelLayoutRight, 1, 1);
            this.panelLayout.Name = "panelLayout";
            // 
            // lblPlaceholder
            // 
            resources.ApplyResources(this.lblPlaceholder, "lblPlaceholder");
            this.panelLayout.SetColumnSpan(this.lblPlaceholder, 2);
            this.lblPlaceholder.Name = "lblPlaceholder";
            // 
            // panelLayoutLeft
            // 
            resources.ApplyResources(this.panelLayoutLeft, "panelLayoutLeft");
            this.panelLayoutLeft.Name = "panelLayoutLeft";
            // 
            // panelLayoutRight
            // 
            resources.ApplyResources(this.panelLayoutRight, "panelLayoutRight");
            this.panelLayoutRight.Controls.Add(this.panelDashboard, 0, 1);
            this.panelLayoutRight.Name = "panelLayoutRight";
            // 
            // panelDashboard
            // 
            this.panelDashboard.AnimationEnabled = true;
            this.panelDashboard.AnimationHeightStep = 30;
            this.panelDashboard.AnimationInterval = 10;
            this.panelDashboard.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(245)))), ((int)(((byte)(249)))));
            this.panelDashboard.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(178)))), ((int)(((byte)(201)))));
            this.panelDashboard.BorderRoundedBottom = true;
            this.panelDashboard.BorderRoundedTop = true;
            this.panelDashboard.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelDashboard.CaptionFont = null;
            this.panelDashboard.CaptionForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(64)))), ((int)(((byte)(96)))));
            this.panelDashboard.CaptionGradientBegin = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(178)))), ((int)(((byte)(201)))));
            this.panelDashboard.CaptionGradientEnd = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(116)))), ((int)(((byte)(160)))));
            this.panelDashboard.CaptionGradientPaint = false;
            this.panelDashboard.CaptionHeight = 27;
            resources.ApplyResources(this.panelDashboard, "panelDashboard");
            this.panelDashboard.CaptionTextWidth = -1;
            this.panelDashboard.CaptionVisible = true;
            this.panelDashboard.Controls.Add(this.buttonOptions);
            this.panelDashboard.Controls.Add(this.dashboardWorkspace);
            this.panelDashboard.Exapandable = false;
            this.panelDashboard.ExpanderShiftX = -10;
            this.panelDashboard.ExpanderShiftY = 4;
            this.panelDashboard.ExpanderVisibility = false;
            this.panelDashboard.FixResize = false;
            this.panelDashboard.IsExpanded = true;
            this.panelDashboard.Name = "panelDashboard";
            this.panelDashboard.PanelGradientPaint = false;
            // 
            // buttonOptions
            // 
            resources.ApplyResources(this.buttonOptions, "buttonOptions");
            this.buttonOptions.Name = "buttonOptions";
            this.buttonOptions.UseVisualStyleBackColor = true;
            this.buttonOptions.Click += new System.EventHandler(this.buttonOptions_Click);
            // 
            // dashboardWorkspace
            // 
            resources.ApplyResources(this.dashboardWorkspace, "dashboardWorkspace");
            this.dashboardWorkspace.Name = "dashboardWorkspace";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openTreeToolStripMenuItem,
            this.openTreeInANewWindowToolStripMenuItem,
            this.toolStripMenuItem3,
            this.renameTreeToolStripMenuItem,
            this.deleteTreeToolStripMenuItem,
            this.removeItemToolStripMenuItem,
            this.toolStripMenuItem2,
            this.browseToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            // 
            // openTreeToolStripMenuItem
            // 
            this.openTreeToolStripMenuItem.Name = "openTreeToolStripMenuItem";
            resources.ApplyResources(this.openTreeToolStripMenuItem, "openTreeToolStripMenuItem");
            // 
            // openTreeInANewWindowToolStripMenuItem
            // 
            this.openTreeInANewWindowToolStripMenuItem.Name = "openTreeInANewWindowToolStripMenuItem";
            resources.ApplyResources(this.openTreeInANewWindowToolStripMenuItem, "openTreeInANewWindowToolStripMenuItem");
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
            // 
            // renameTreeToolStripMenuItem
            // 
            this.renameTreeToolStripMenuItem.Name = "renameTreeToolStripMenuItem";
            resources.ApplyResources(this.renameTreeToolStripMenuItem, "renameTreeToolStripMenuItem");
            // 
            // deleteTreeToolStripMenuItem
            // 
            this.deleteTreeToolStripMenuItem.Name = "deleteTreeToolStripMenuItem";
            resources.ApplyResources(this.deleteTreeToolStripMenuItem, "deleteTreeToolStripMenuItem");
            // 
            // removeItemToolStripMenuItem
            // 
            this.removeItemToolStripMenuItem.Name = "removeItemToolStripMenuItem";
            resources.ApplyResources(this.removeItemToolStripMenuItem, "removeItemToolStripMenuItem");
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // browseToolStripMenuItem
            // 
            this.browseToolStripMenuItem.Name = "browseToolStripMenuItem";
            resources.ApplyResources(this.browseToolStripMenuItem, "browseToolStripMenuItem");
            // 
            // openDlg
            // 
            resources.ApplyResources(this.openDlg, "openDlg");
            // 
            // dashboardTimer
            // 
            this.dashboardTimer.Tick += new System.EventHandler(this.dashboardTimer_Tick);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn2
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // PlanMainPanelView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.panelMainPlanArea);
            resources.ApplyResources(this, "$this");
            this.Name = "PlanMainPanelView";
            this.panelMainPlanArea.ResumeLayout(false);
            this.panelTabArea.ResumeLayout(false);
            this.panelLayout.ResumeLayout(false);
            this.panelLayout.PerformLayout();
            this.panelLayoutRight.ResumeLayout(false);
            this.panelDashboard.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
