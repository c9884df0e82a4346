namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel
{
	partial class DownloadFromAncestryDialog
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadFromAncestryDialog));
			this.btnClose = new System.Windows.Forms.Button();
			this.pnlView = new System.Windows.Forms.Panel();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.helpProvider = new System.Windows.Forms.HelpProvider();
			this.SuspendLayout();
			// 
			// btnClose
			// 
			resources.ApplyResources(this.btnClose, "btnClose");
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.helpProvider.SetHelpKeyword(this.btnClose, resources.GetString("btnClose.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this.btnClose, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("btnClose.HelpNavigator"))));
			this.helpProvider.SetHelpString(this.btnClose, resources.GetString("btnClose.HelpString"));
			this.btnClose.Name = "btnClose";
			this.helpProvider.SetShowHelp(this.btnClose, ((bool)(resources.GetObject("btnClose.ShowHelp"))));
			this.btnClose.UseVisualStyleBackColor = true;
			// 
			// pnlView
			// 
			resources.ApplyResources(this.pnlView, "pnlView");
			this.helpProvider.SetHelpKeyword(this.pnlView, resources.GetString("pnlView.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this.pnlView, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("pnlView.HelpNavigator"))));
			this.helpProvider.SetHelpString(this.pnlView, resources.GetString("pnlView.HelpString"));
			this.pnlView.Name = "pnlView";
			this.helpProvider.SetShowHelp(this.pnlView, ((bool)(resources.GetObject("pnlView.ShowHelp"))));
			// 
			// buttonHelp
			// 
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.helpProvider.SetHelpKeyword(this.buttonHelp, resources.GetString("buttonHelp.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this.buttonHelp, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonHelp.HelpNavigator"))));
			this.helpProvider.SetHelpString(this.buttonHelp, resources.GetString("buttonHelp.HelpString"));
			this.buttonHelp.Name = "buttonHelp";
			this.helpProvider.SetShowHelp(this.buttonHelp, ((bool)(resources.GetObject("buttonHelp.ShowHelp"))));
			this.buttonHelp.UseVisualStyleBackColor = true;
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// helpProvider
			// 
			resources.ApplyResources(this.helpProvider, "helpProvider");
			// 
			// DownloadFromAncestryDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnClose;
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.pnlView);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.helpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DownloadFromAncestryDialog";
			this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Panel pnlView;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.HelpProvider helpProvider;
	}
}
