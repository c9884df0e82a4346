namespace FTM.UI.PlanModule.Views.SyncUI
{
	partial class IncrementalSyncChangeLogDialog
	{
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Panel buttonPanel;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonContinue;
		private System.Windows.Forms.CheckBox chkShowChangeLog;
		private System.Windows.Forms.ListView lstSyncInfo;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Label lblCancelTimer;
		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.LinkLabel lnkStopTimer;
		private System.Windows.Forms.Button buttonDetails;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.HelpProvider helpProvider;
		private System.Windows.Forms.Label lblNoChanges;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IncrementalSyncChangeLogDialog));
			this.buttonPanel = new System.Windows.Forms.Panel();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.chkShowChangeLog = new System.Windows.Forms.CheckBox();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonContinue = new System.Windows.Forms.Button();
			this.lstSyncInfo = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.lblCancelTimer = new System.Windows.Forms.Label();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.lnkStopTimer = new System.Windows.Forms.LinkLabel();
			this.buttonDetails = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.helpProvider = new System.Windows.Forms.HelpProvider();
			this.lblNoChanges = new System.Windows.Forms.Label();
			this.buttonPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonPanel
			// 
			this.buttonPanel.Controls.Add(this.buttonHelp);
			this.buttonPanel.Controls.Add(this.chkShowChangeLog);
			this.buttonPanel.Controls.Add(this.buttonCancel);
			this.buttonPanel.Controls.Add(this.buttonContinue);
			resources.ApplyResources(this.buttonPanel, "buttonPanel");
			this.buttonPanel.Name = "buttonPanel";
			this.helpProvider.SetShowHelp(this.buttonPanel, ((bool)(resources.GetObject("buttonPanel.ShowHelp"))));
			// 
			// buttonHelp
			// 
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.Name = "buttonHelp";
			this.helpProvider.SetShowHelp(this.buttonHelp, ((bool)(resources.GetObject("buttonHelp.ShowHelp"))));
			this.buttonHelp.UseVisualStyleBackColor = true;
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// chkShowChangeLog
			// 
			resources.ApplyResources(this.chkShowChangeLog, "chkShowChangeLog");
			this.chkShowChangeLog.Name = "chkShowChangeLog";
			this.helpProvider.SetShowHelp(this.chkShowChangeLog, ((bool)(resources.GetObject("chkShowChangeLog.ShowHelp"))));
			this.chkShowChangeLog.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.helpProvider.SetShowHelp(this.buttonCancel, ((bool)(resources.GetObject("buttonCancel.ShowHelp"))));
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonContinue
			// 
			resources.ApplyResources(this.buttonContinue, "buttonContinue");
			this.buttonContinue.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonContinue.Name = "buttonContinue";
			this.helpProvider.SetShowHelp(this.buttonContinue, ((bool)(resources.GetObject("buttonContinue.ShowHelp"))));
			this.buttonContinue.UseVisualStyleBackColor = true;
			// 
			// lstSyncInfo
			// 
			resources.ApplyResources(this.lstSyncInfo, "lstSyncInfo");
			this.lstSyncInfo.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1,
			this.columnHeader2,
			this.columnHeader3,
			this.columnHeader4});
			this.lstSyncInfo.FullRowSelect = true;
			this.lstSyncInfo.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lstSyncInfo.HideSelection = false;
			this.lstSyncInfo.Name = "lstSyncInfo";
			this.helpProvider.SetShowHelp(this.lstSyncInfo, ((bool)(resources.GetObject("lstSyncInfo.ShowHelp"))));
			this.lstSyncInfo.UseCompatibleStateImageBehavior = false;
			this.lstSyncInfo.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// columnHeader3
			// 
			resources.ApplyResources(this.columnHeader3, "columnHeader3");
			// 
			// columnHeader4
			// 
			resources.ApplyResources(this.columnHeader4, "columnHeader4");
			// 
			// lblCancelTimer
			// 
			resources.ApplyResources(this.lblCancelTimer, "lblCancelTimer");
			this.lblCancelTimer.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.lblCancelTimer.Name = "lblCancelTimer";
			this.helpProvider.SetShowHelp(this.lblCancelTimer, ((bool)(resources.GetObject("lblCancelTimer.ShowHelp"))));
			// 
			// timer
			// 
			this.timer.Interval = 1000;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// lnkStopTimer
			// 
			resources.ApplyResources(this.lnkStopTimer, "lnkStopTimer");
			this.lnkStopTimer.Name = "lnkStopTimer";
			this.helpProvider.SetShowHelp(this.lnkStopTimer, ((bool)(resources.GetObject("lnkStopTimer.ShowHelp"))));
			this.lnkStopTimer.TabStop = true;
			this.lnkStopTimer.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkStopTimer_LinkClicked);
			// 
			// buttonDetails
			// 
			resources.ApplyResources(this.buttonDetails, "buttonDetails");
			this.buttonDetails.Name = "buttonDetails";
			this.helpProvider.SetShowHelp(this.buttonDetails, ((bool)(resources.GetObject("buttonDetails.ShowHelp"))));
			this.buttonDetails.UseVisualStyleBackColor = true;
			this.buttonDetails.Click += new System.EventHandler(this.lnkStopTimer_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label1.Name = "label1";
			this.helpProvider.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
			// 
			// lblNoChanges
			// 
			this.lblNoChanges.BackColor = System.Drawing.SystemColors.Info;
			this.lblNoChanges.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.lblNoChanges, "lblNoChanges");
			this.lblNoChanges.Name = "lblNoChanges";
			this.helpProvider.SetShowHelp(this.lblNoChanges, ((bool)(resources.GetObject("lblNoChanges.ShowHelp"))));
			// 
			// IncrementalSyncChangeLogDialog
			// 
			this.AcceptButton = this.buttonContinue;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonDetails);
			this.Controls.Add(this.lnkStopTimer);
			this.Controls.Add(this.lblCancelTimer);
			this.Controls.Add(this.buttonPanel);
			this.Controls.Add(this.lblNoChanges);
			this.Controls.Add(this.lstSyncInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IncrementalSyncChangeLogDialog";
			this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.IncrementalSyncInfoDialog_FormClosing);
			this.Load += new System.EventHandler(this.IncrementalSyncInfoDialog_Load);
			this.buttonPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
