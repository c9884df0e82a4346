/*
 * Hosts a supplied AncestryTreePanelNew in a fixed-size dialog. It docks the view to fill the
 * panel, focuses the dialog whenever the view reports refreshed tree info, and opens the
 * application help file from the Help button.
 */
using FTM.Shared;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel
{
	// This should be an internal class but the winForms designer refuses to look at internal classes deriving from form...
	public partial class DownloadFromAncestryDialog : System.Windows.Forms.Form
	{
		#region Construction and Destruction

		public DownloadFromAncestryDialog(AncestryTreePanelNew view)
		{
			InitializeComponent();
			pnlView.Controls.Clear();
			pnlView.Controls.Add(view);
			// Controls[0] is the view just added, since the panel was cleared first. Fill docking
			// makes the view follow the dialog's size.
			pnlView.Controls[0].Dock = System.Windows.Forms.DockStyle.Fill;
            view.TreeInfoRefreshed += new System.EventHandler(view_TreeInfoRefreshed);
			helpProvider.HelpNamespace = Utils.GetHelpFilePath();
            view.RefreshOnlineState();
		}

        void view_TreeInfoRefreshed(object sender, System.EventArgs e)
        {
            this.Focus();
        }

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));
		}

		#endregion
	}
}
