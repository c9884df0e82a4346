/*
 * Holds two pieces: a do-nothing IPlanNewProjectPanel and the code-behind of the import-file
 * control. The code-behind passes the new-tree-name box's key events to its ImportFileViewModel's
 * commands. The stub accepts every panel call and property set and ignores them. Its only action
 * is attaching itself to the first open Windows Forms form when it is built.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using FTM.Shared;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel;
using FTM.UI.PlanModule;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.ImportFilePanel;
using FTM.UI.Common.ProgramSettingsInfoChanged;
using FTM.UI.Extra;
using FTM.Connectivity;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.ImportFilePanel
{
	class StubPlanNewProjectPanel : System.Windows.Forms.Control, IPlanNewProjectPanel
	{
		// I am sorry. We need a main form because we did not write good things in the first place.
		public StubPlanNewProjectPanel()
		{
			// Application.OpenForms[0] needs at least one open form. With none, the index throws,
			// so the stub can only be created once a form is shown.
			this.Parent = System.Windows.Forms.Application.OpenForms[0];
		}
		public string TreeName { set { } }
		public string PersonId { set { } }
		public void ClearForms()
		{}
		public void ConnectionStateChanged(ConnectionState cs)
		{}
		public void DownloadFromAncestry()
		{}
		public void FtmDatabaseClosed()
		{}
		public void FtmDatabaseOpened()
		{}
		public void HandleSyncComplete(EventArgs<FtmSyncState> args)
		{}
		public void LoginStateChanged(bool isUserLoggedIn, SearchService controlLogin_SearchService)
		{}
		public void MRUChanged()
		{}
		public void OpenCloudSyncView()
		{}
		public void OpenDownloadView()
		{}
		public void OpenFamilySearchView()
		{}
		public void OpenGedzView()
		{}
		public void OpenImportView(bool launchBrowse)
		{}
		public void OpenImportView(string filename)
		{}
		public void OpenNewTreeView()
		{}
		public void PreferencesChanged(SettingsChanged info)
		{}
	}
}

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.ImportFilePanel
{
	public partial class ImportFileControl : UserControl
	{
		public ImportFileControl()
		{
			InitializeComponent();
		}

		// The new tree name's keys go to the view model, which reads the key and its modifiers.
		private void NewTreeName_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			((ImportFileViewModel)DataContext).NewTreeNameTextKeyDownCommand.Execute(e);
		}

		/// <summary>
		/// Key-up is forwarded the same way. Both handlers fail if DataContext is null or is not an
		/// ImportFileViewModel.
		/// </summary>
		private void NewTreeName_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			((ImportFileViewModel)DataContext).NewTreeNameTextKeyUpCommand.Execute(e);
		}
	}

}
