using FTM.UI.Common.ProgramSettingsInfoChanged;
using Microsoft.Practices.CompositeUI.SmartParts;

namespace FTM.UI.PlanModule
{
   /// <summary>
   /// Start-page view contract; the host calls these as the project opens, closes, or login state
   /// changes.
   /// </summary>
   public interface IPlanMainPanelView
   {
      /// <summary>
      ///   Called when project is opened.
      /// </summary>
      void ProjectOpened();

      /// <summary>
      ///   Called when project is closed.
      /// </summary>
      void ProjectClosed();

      /// <summary>
      ///  Updates the  Dashboard View on the GetStarted Screen after Signout
      /// </summary>
      void UpdateDashboard();

      /// <summary>
      ///   Activates the given tab.
      /// </summary>
      /// <param name="tab"></param>
      /// <param name="importFilename"></param> 
      void ActivateTab(TabName tab, string importFilename);

      /// <summary>
      ///   Called by the feature when preferences change.
      /// </summary>
      void PreferencesChanged(SettingsChanged info);

      /// <summary>
      ///   Gets the dashboard workspace.
      /// </summary>
      IWorkspace DashboardWorkspace { get; }

      /// <summary>
      /// Passes login state along with the user name and the search service of the login control
      /// together, so the view updates from one call.
      /// </summary>
      void UpdateLoggedInState(bool loggedIn, string username, FTM.UI.Extra.SearchService controlLogin_SearchService);

      /// <summary>
      /// The default of true disables the button; pass false to enable it again.
      /// </summary>
      void DisableAncesrtyLoginButton(bool bDisable = true);

      /// <summary>
      /// Shows the tab of the currently open project.
      /// </summary>
      void DisplayCurrentProjectTab();
   }
}
