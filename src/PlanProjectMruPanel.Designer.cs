namespace FTM.UI.PlanModule
{
    partial class PlanProjectMruPanel
    {
        private System.ComponentModel.IContainer components;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlanProjectMruPanel));
            this.panelMRUArea = new FTM.UI.Common.CaptionPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.treeOptionsPanel = new System.Windows.Forms.Panel();
            this.lblBtnNewRight = new System.Windows.Forms.Label();
            this.lblBtnNewLeft = new System.Windows.Forms.Label();
            this.lblBtnImportRight = new System.Windows.Forms.Label();
            this.lblBtnImportLeft = new System.Windows.Forms.Label();
            this.lblBtnDownloadRight = new System.Windows.Forms.Label();
            this.lblBtnDownloadLeft = new System.Windows.Forms.Label();
            this.lblBtnFamilySearchRight = new System.Windows.Forms.Label();
            this.lblBtnFamilySearchLeft = new System.Windows.Forms.Label();
            this.lblBtnCloudSyncRight = new System.Windows.Forms.Label();
            this.lblBtnCloudSyncLeft = new FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.CloudSyncLeftLabel();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.tsbOptions = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsbOptionsOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbOpenTreeInWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbOptionsRename = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbOptionsDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.tbsOptionsRemove = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbOptionsFind = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbOpen = new System.Windows.Forms.ToolStripButton();
            this.label2 = new System.Windows.Forms.Label();
            this.mruGrid = new System.Windows.Forms.DataGridView();
            this.colProject = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.openTreeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openTreeInNewWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.renameTreeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteTreeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.browseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panelMRUArea.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.treeOptionsPanel.SuspendLayout();
            this.toolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mruGrid)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMRUArea
            // 
            this.panelMRUArea.AnimationEnabled = true;
            this.panelMRUArea.AnimationHeightStep = 30;
            this.panelMRUArea.AnimationInterval = 10;
            this.panelMRUArea.BackColor = System.Drawing.Color.FromArgb(242, 245, 249);
            this.panelMRUArea.BorderColor = System.Drawing.Color.FromArgb(158, 178, 201);
            this.panelMRUArea.BorderRoundedBottom = true;
            this.panelMRUArea.BorderRoundedTop = true;
            this.panelMRUArea.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelMRUArea.CaptionFont = null;
            this.panelMRUArea.CaptionForeColor = System.Drawing.Color.FromArgb(32, 64, 96);
            this.panelMRUArea.CaptionGradientBegin = System.Drawing.Color.FromArgb(158, 178, 201);
            this.panelMRUArea.CaptionGradientEnd = System.Drawing.Color.FromArgb(96, 116, 160);
            this.panelMRUArea.CaptionGradientPaint = false;
            this.panelMRUArea.CaptionHeight = 27;
            resources.ApplyResources(this.panelMRUArea, "panelMRUArea");
            this.panelMRUArea.CaptionTextWidth = -1;
            this.panelMRUArea.CaptionVisible = true;
            this.panelMRUArea.Controls.Add(this.tableLayoutPanel1);
            this.panelMRUArea.Exapandable = false;
            this.panelMRUArea.ExpanderShiftX = -10;
            this.panelMRUArea.ExpanderShiftY = 4;
            this.panelMRUArea.ExpanderVisibility = false;
            this.panelMRUArea.FixResize = false;
            this.panelMRUArea.IsExpanded = true;
            this.panelMRUArea.Name = "panelMRUArea";
            this.panelMRUArea.PanelGradientPaint = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.treeOptionsPanel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.toolStrip, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.mruGrid, 0, 5);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.tableLayoutPanel1.SetColumnSpan(this.label1, 2);
            this.label1.Name = "label1";
            // 
            // treeOptionsPanel
            // 
            resources.ApplyResources(this.treeOptionsPanel, "treeOptionsPanel");
            this.tableLayoutPanel1.SetColumnSpan(this.treeOptionsPanel, 2);
            this.treeOptionsPanel.Controls.Add(this.lblBtnNewRight);
            this.treeOptionsPanel.Controls.Add(this.lblBtnNewLeft);
            this.treeOptionsPanel.Controls.Add(this.lblBtnImportRight);
            this.treeOptionsPanel.Controls.Add(this.lblBtnImportLeft);
            this.treeOptionsPanel.Controls.Add(this.lblBtnDownloadRight);
            this.treeOptionsPanel.Controls.Add(this.lblBtnDownloadLeft);
            this.treeOptionsPanel.Controls.Add(this.lblBtnFamilySearchRight);
            this.treeOptionsPanel.Controls.Add(this.lblBtnFamilySearchLeft);
            this.treeOptionsPanel.Controls.Add(this.lblBtnCloudSyncRight);
            this.treeOptionsPanel.Controls.Add(this.lblBtnCloudSyncLeft);
            this.treeOptionsPanel.Name = "treeOptionsPanel";
            // 
            // lblBtnNewRight
            // 
            resources.ApplyResources(this.lblBtnNewRight, "lblBtnNewRight");
            this.lblBtnNewRight.Image = global::FTM.UI.PlanModule.Properties.Resources.btn_selected_right;
            this.lblBtnNewRight.Name = "lblBtnNewRight";
            // 
            // lblBtnNewLeft
            // 
            resources.ApplyResources(this.lblBtnNewLeft, "lblBtnNewLeft");
            this.lblBtnNewLeft.Image = global::FTM.UI.PlanModule.Properties.Resources.btn_selected_left;
            this.lblBtnNewLeft.Name = "lblBtnNewLeft";
            this.lblBtnNewLeft.Tag = "selected";
            this.lblBtnNewLeft.Click += new System.EventHandler(this.lblBtnNewLeft_Click);
            // 
            // lblBtnImportRight
            // 
            resources.ApplyResources(this.lblBtnImportRight, "lblBtnImportRight");
            this.lblBtnImportRight.Image = global::FTM.UI.PlanModule.Properties.Resources.btn_notSelected_right;
            this.lblBtnImportRight.Name = "lblBtnImportRight";
            // 
            // lblBtnImportLeft
            // 
            resources.ApplyResources(this.lblBtnImportLeft, "lblBtnImportLeft");
            this.lblBtnImportLeft.Image = global::FTM.UI.PlanModule.Properties.Resources.btn_notSelected_left;
            this.lblBtnImportLeft.Name = "lblBtnImportLeft";
            this.lblBtnImportLeft.Click += new System.EventHandler(this.lblBtnImportLeft_Click);
            // 
            // lblBtnDownloadRight
            // 
            resources.ApplyResources(this.lblBtnDownloadRight, "lblBtnDownloadRight");
            this.lblBtnDownloadRight.Image = global::FTM.UI.PlanModule.Properties.Resources.btn_notSelected_right;
            this.lblBtnDownloadRight.Name = "lblBtnDownloadRight";
            // 
            // lblBtnDownloadLeft
            // 
            resources.ApplyResources(this.lblBtnDownloadLeft, "lblBtnDownloadLeft");
            this.lblBtnDownloadLeft.Image = global::FTM.UI.PlanModule.Properties.Resources.btn_notSelected_left;
            this.lblBtnDownloadLeft.Name = "lblBtnDownloadLeft";
            this.lblBtnDownloadLeft.Click += new System.EventHandler(this.lblBtnDownloadLeft_Click);
            // 
            // lblBtnFamilySearchRight
            // 
            resources.ApplyResources(this.lblBtnFamilySearchRight, "lblBtnFamilySearchRight");
            this.lblBtnFamilySearchRight.Image = global::FTM.UI.PlanModule.Properties.Resources.btn_notSelected_right;
            this.lblBtnFamilySearchRight.Name = "lblBtnFamilySearchRight";
            // 
            // lblBtnFamilySearchLeft
            // 
            resources.ApplyResources(this.lblBtnFamilySearchLeft, "lblBtnFamilySearchLeft");
            this.lblBtnFamilySearchLeft.Image = global::FTM.UI.PlanModule.Properties.Resources.btn_notSelected_left;
            this.lblBtnFamilySearchLeft.Name = "lblBtnFamilySearchLeft";
            this.lblBtnFamilySearchLeft.Click += new System.EventHandler(this.lblBtnFamilySearchLeft_Click);
            // 
            // lblBtnCloudSyncRight
            // 
            resources.ApplyResources(this.lblBtnCloudSyncRight, "lblBtnCloudSyncRight");
            this.lblBtnCloudSyncRight.Image = global::FTM.UI.PlanModule.Properties.Resources.btn_notSelected_right;
            this.lblBtnCloudSyncRight.Name = "lblBtnCloudSyncRight";
            // 
            // lblBtnCloudSyncLeft
            // 
            resources.ApplyResources(this.lblBtnCloudSyncLeft, "lblBtnCloudSyncLeft");
            this.lblBtnCloudSyncLeft.Image = global::FTM.UI.PlanModule.Properties.Resources.btn_notSelected_left;
            this.lblBtnCloudSyncLeft.Name = "lblBtnCloudSyncLeft";
            this.lblBtnCloudSyncLeft.TradeMarkFont = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBtnCloudSyncLeft.Click += new System.EventHandler(this.lblBtnCloudSyncLeft_Click);
            // 
            // toolStrip
            // 
            resources.ApplyResources(this.toolStrip, "toolStrip");
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbOptions,
            this.tsbOpen});
            this.toolStrip.Name = "toolStrip";
            // 
            // tsbOptions
            // 
            this.tsbOptions.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbOptions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbOptions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbOptionsOpen,
            this.tsbOpenTreeInWindow,
            this.toolStripMenuItem1,
            this.tsbOptionsRename,
            this.tsbOptionsDelete,
            this.tbsOptionsRemove,
            this.toolStripSeparator1,
            this.tsbOptionsFind});
            resources.ApplyResources(this.tsbOptions, "tsbOptions");
            this.tsbOptions.Name = "tsbOptions";
            // 
            // tsbOptionsOpen
            // 
            resources.ApplyResources(this.tsbOptionsOpen, "tsbOptionsOpen");
            this.tsbOptionsOpen.Name = "tsbOptionsOpen";
            this.tsbOptionsOpen.Click += new System.EventHandler(this.openTreeToolStripMenuItem_Click);
            // 
            // tsbOpenTreeInWindow
            // 
            this.tsbOpenTreeInWindow.Name = "tsbOpenTreeInWindow";
            resources.ApplyResources(this.tsbOpenTreeInWindow, "tsbOpenTreeInWindow");
            this.tsbOpenTreeInWindow.Click += new System.EventHandler(this.openTreeInNewWindowToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // tsbOptionsRename
            // 
            resources.ApplyResources(this.tsbOptionsRename, "tsbOptionsRename");
            this.tsbOptionsRename.Name = "tsbOptionsRename";
            this.tsbOptionsRename.Click += new System.EventHandler(this.renameItemToolStripMenuItem_Click);
            // 
            // tsbOptionsDelete
            // 
            resources.ApplyResources(this.tsbOptionsDelete, "tsbOptionsDelete");
            this.tsbOptionsDelete.Name = "tsbOptionsDelete";
            this.tsbOptionsDelete.Click += new System.EventHandler(this.deleteItemToolStripMenuItem_Click);
            // 
            // tbsOptionsRemove
            // 
            resources.ApplyResources(this.tbsOptionsRemove, "tbsOptionsRemove");
            this.tbsOptionsRemove.Name = "tbsOptionsRemove";
            this.tbsOptionsRemove.Click += new System.EventHandler(this.removeItemToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // tsbOptionsFind
            // 
            this.tsbOptionsFind.Name = "tsbOptionsFind";
            resources.ApplyResources(this.tsbOptionsFind, "tsbOptionsFind");
            this.tsbOptionsFind.Click += new System.EventHandler(this.browseItemToolStripMenuItem_Click);
            // 
            // tsbOpen
            // 
            this.tsbOpen.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbOpen, "tsbOpen");
            this.tsbOpen.Name = "tsbOpen";
            this.tsbOpen.Click += new System.EventHandler(this.openTreeToolStripMenuItem_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // mruGrid
            // 
            this.mruGrid.AllowUserToAddRows = false;
            this.mruGrid.AllowUserToDeleteRows = false;
            this.mruGrid.AllowUserToResizeColumns = false;
            this.mruGrid.AllowUserToResizeRows = false;
            this.mruGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.mruGrid.BackgroundColor = System.Drawing.SystemColors.Window;
            this.mruGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.mruGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.mruGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colProject,
            this.colDate});
            this.tableLayoutPanel1.SetColumnSpan(this.mruGrid, 2);
            this.mruGrid.ContextMenuStrip = this.contextMenuStrip;
            resources.ApplyResources(this.mruGrid, "mruGrid");
            this.mruGrid.GridColor = System.Drawing.SystemColors.Window;
            this.mruGrid.MultiSelect = false;
            this.mruGrid.Name = "mruGrid";
            this.mruGrid.ReadOnly = true;
            this.mruGrid.RowHeadersVisible = false;
            this.mruGrid.RowTemplate.Height = 24;
            this.mruGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.mruGrid.ShowCellErrors = false;
            this.mruGrid.ShowRowErrors = false;
            this.mruGrid.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.mruGrid_CellDoubleClick);
            this.mruGrid.SelectionChanged += new System.EventHandler(this.mruGrid_SelectionChanged);
            this.mruGrid.VisibleChanged += new System.EventHandler(this.mruGrid_VisibleChanged);
            this.mruGrid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.mruGrid_MouseDown);
            // 
            // colProject
            // 
            this.colProject.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.colProject, "colProject");
            this.colProject.Name = "colProject";
            this.colProject.ReadOnly = true;
            // 
            // colDate
            // 
            resources.ApplyResources(this.colDate, "colDate");
            this.colDate.Name = "colDate";
            this.colDate.ReadOnly = true;
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openTreeToolStripMenuItem,
            this.openTreeInNewWindowToolStripMenuItem,
            this.toolStripMenuItem3,
            this.renameTreeToolStripMenuItem,
            this.deleteTreeToolStripMenuItem,
            this.removeItemToolStripMenuItem,
            this.toolStripMenuItem2,
            this.browseToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // openTreeToolStripMenuItem
            // 
            this.openTreeToolStripMenuItem.Name = "openTreeToolStripMenuItem";
            resources.ApplyResources(this.openTreeToolStripMenuItem, "openTreeToolStripMenuItem");
            this.openTreeToolStripMenuItem.Click += new System.EventHandler(this.openTreeToolStripMenuItem_Click);
            // 
            // openTreeInNewWindowToolStripMenuItem
            // 
            this.openTreeInNewWindowToolStripMenuItem.Name = "openTreeInNewWindowToolStripMenuItem";
            resources.ApplyResources(this.openTreeInNewWindowToolStripMenuItem, "openTreeInNewWindowToolStripMenuItem");
            this.openTreeInNewWindowToolStripMenuItem.Click += new System.EventHandler(this.openTreeInNewWindowToolStripMenuItem_Click);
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
            this.renameTreeToolStripMenuItem.Click += new System.EventHandler(this.renameItemToolStripMenuItem_Click);
            // 
            // deleteTreeToolStripMenuItem
            // 
            this.deleteTreeToolStripMenuItem.Name = "deleteTreeToolStripMenuItem";
            resources.ApplyResources(this.deleteTreeToolStripMenuItem, "deleteTreeToolStripMenuItem");
            this.deleteTreeToolStripMenuItem.Click += new System.EventHandler(this.deleteItemToolStripMenuItem_Click);
            // 
            // removeItemToolStripMenuItem
            // 
            this.removeItemToolStripMenuItem.Name = "removeItemToolStripMenuItem";
            resources.ApplyResources(this.removeItemToolStripMenuItem, "removeItemToolStripMenuItem");
            this.removeItemToolStripMenuItem.Click += new System.EventHandler(this.removeItemToolStripMenuItem_Click);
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
            this.browseToolStripMenuItem.Click += new System.EventHandler(this.browseItemToolStripMenuItem_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Image = global::FTM.UI.PlanModule.Properties.Resources.btn_notSelected_left;
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Image = global::FTM.UI.PlanModule.Properties.Resources.btn_notSelected_right;
            this.label3.Name = "label3";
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
            // PlanProjectMruPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panelMRUArea);
            this.Name = "PlanProjectMruPanel";
            this.panelMRUArea.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.treeOptionsPanel.ResumeLayout(false);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mruGrid)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.DataGridView mruGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProject;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDate;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem openTreeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openTreeInNewWindowToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem renameTreeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteTreeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeItemToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem browseToolStripMenuItem;
        public FTM.UI.Common.CaptionPanel panelMRUArea;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton tsbOpen;
        private System.Windows.Forms.ToolStripDropDownButton tsbOptions;
        private System.Windows.Forms.ToolStripMenuItem tsbOptionsOpen;
        private System.Windows.Forms.ToolStripMenuItem tsbOpenTreeInWindow;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem tsbOptionsRename;
        private System.Windows.Forms.ToolStripMenuItem tsbOptionsDelete;
        private System.Windows.Forms.ToolStripMenuItem tbsOptionsRemove;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem tsbOptionsFind;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel treeOptionsPanel;
        private System.Windows.Forms.Label lblBtnNewRight;
        private System.Windows.Forms.Label lblBtnNewLeft;
        private System.Windows.Forms.Label lblBtnImportRight;
        private System.Windows.Forms.Label lblBtnImportLeft;
        private System.Windows.Forms.Label lblBtnDownloadRight;
        private System.Windows.Forms.Label lblBtnDownloadLeft;
        private System.Windows.Forms.Label lblBtnFamilySearchRight;
        private System.Windows.Forms.Label lblBtnFamilySearchLeft;
        private System.Windows.Forms.Label lblBtnCloudSyncRight;
        private FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.CloudSyncLeftLabel lblBtnCloudSyncLeft;
    }
}
