/*
 * Hosts the plan workspace, where two tab buttons switch one TableLayoutPanel between a
 * new-project layout (welcome, recent-project and create panels) and a current-project layout
 * (summary, project tab view and dashboard). It also shows two login controls inside ElementHost
 * controls. The presenter is injected through the Presenter setter, which must run before any tab
 * can be shown, because it loads the panels, displays the new-project tab and opens the startup
 * project. Login state flows in from background credential lookups, the FamilySearchSecurity
 * LoginChanged event and presenter calls to UpdateLoggedInState, and login clicks flow back out to
 * the presenter or the security proxy. A timer and PreferencesChanged refresh the dashboard and
 * the colors from settings.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.UI.Common;
using FTM.UI.Extra;
using Microsoft.Practices.CompositeUI.Utility;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.CompositeUI.WinForms;
using Microsoft.Practices.ObjectBuilder;
using FTM.UI.PlanModule.Views.PlanProjectTabView;
using static MyFamily.Shared.TaskExtensions;
using ProgramSettingsInfoChanged = FTM.UI.Common.ProgramSettingsInfoChanged;

namespace FTM.UI.PlanModule
{
    [ToolboxItem(false)]
    [SmartPart]
    public partial class PlanMainPanelView : UserControl, IPlanMainPanelView
    {
        /// <summary>
        /// Tab button currently drawn as pressed. It stays null until the first DisplayProjectTab
        /// call, so LoadProjectPanels uses it to fetch panels only once, and DisplayProjectTab uses
        /// it to know whether a previous tab needs its offset undone.
        /// </summary>
        TabButton _activeTab;
        /// <summary>
        /// Panels obtained from the presenter once in LoadProjectPanels and moved into grid cells
        /// again on every tab switch.
        /// </summary>
        private Control _projectWelcomePanel;
        private PlanProjectMruPanel _projectMruPanel;
        private PlanNewProjectPanel _projectCreatePanel;
        private PlanProjectSummaryContainerControl _projectSummaryPanel;
        private PlanProjectTasksPanel _projectTasksPanel;
        private PlanProjectTabView _projectTabView;
        /// <summary>
        /// Win32 key-down message id. ProcessCmdKey handles its shortcuts only for this message, so
        /// every other message goes straight to the base class.
        /// </summary>
        private const int WM_KEYDOWN = 0x100;
        /// <summary>
        /// Stays null until the Presenter setter runs. LoadProjectPanels, OpenLastProject,
        /// UpdateDashboard and Dispose check for that.
        /// </summary>
        private PlanMainPanelViewPresenter _presenter;


        /// <summary>
        /// Exposes the DeckWorkspace inside panelDashboard so the presenter can show dashboard
        /// content in it.
        /// </summary>
        IWorkspace IPlanMainPanelView.DashboardWorkspace
        {
            get { return dashboardWorkspace; }
        }
        /// <summary>
        /// When loggedIn is false the account is cleared to null, whatever username is passed. A
        /// service other than the two compared leaves both controls unchanged.
        /// </summary>
        void IPlanMainPanelView.UpdateLoggedInState(bool loggedIn, string username, SearchService controlLogin_SearchService)
        {
            if (controlLogin_SearchService == SearchService.Ancestry)
                _ancesrtyLoginControl.UserAccount = loggedIn ? username : null;
            else if (controlLogin_SearchService == SearchService.FamilySearch)
                _familySearchLoginControl.UserAccount = loggedIn ? username : null;
        }

        /// <summary>
        /// info is a flags value, so one notification can set both bits. In that case both branches
        /// run and UpdateDashboard is called twice.
        /// </summary>
        void IPlanMainPanelView.PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info)
        {
            if ((info & ProgramSettingsInfoChanged.SettingsChanged.DisplayColors) != 0)
            {
                SetDisplayColors();
                UpdateDashboard();
            }
            if ((info & ProgramSettingsInfoChanged.SettingsChanged.FormLayout) != 0)
            {
                UpdateLayoutSetting();
                UpdateDashboard();
            }

        }

        /// <summary>
        /// Replaces the fixed ARGB colors from InitializeComponent with theme colors from settings.
        /// It runs in the constructor and again whenever DisplayColors changes.
        /// </summary>
        private void SetDisplayColors()
        {
            BackColor = Settings.Default.BackgroundPanel;
            tabNewProject.BackColor = Settings.Default.WindowColor;
            tabCurrentProject.BackColor = Settings.Default.WindowColor;
            panelTabArea.BackColor = Settings.Default.ControlLightColor;

            panelDashboard.BackColor = Settings.Default.ControlLightColor;
            panelDashboard.BorderColor = Settings.Default.GrayTextColor;
            panelDashboard.CaptionForeColor = Settings.Default.ControlTextColor;
            panelDashboard.CaptionGradientBegin = Settings.Default.ControlDarkColor;
            panelDashboard.CaptionGradientEnd = Settings.Default.ControlDarkDarkColor;
            dashboardWorkspace.BackColor = Settings.Default.ControlLightColor;
        }

        public PlanMainPanelView()
        {
            // Must come first, because every control used below is created there.
            InitializeComponent();
            buttonOptions.Image = GlobalResources.itemOptions;

            // At construction the dashboard is set up only when an interval is configured and both
            // AncUN and AncPD are non-empty. _presenter is still null here, so UpdateDashboard
            // only configures the timer and skips the refresh.
            if (Properties.Settings.Default.DashboardUpdateInterval > 0 && !String.IsNullOrEmpty(Settings.Default.AncUN)
                && !String.IsNullOrEmpty(Settings.Default.AncPD))
            {
                UpdateDashboard();
            }
            // ElementHost.Child takes a WPF element. The designer leaves both hosts with a null
            // Child, so the controls created by the field initializers are attached here.
            ancestryHost.Child = _ancesrtyLoginControl;
            familySearchHost.Child = _familySearchLoginControl;

            // The ancestry control routes to the presenter and the family search control routes to
            // the security proxy. Each is detached again in the Disposed handler.
            _ancesrtyLoginControl.LoggedStateChanged += _ancesrtyLoginControl_LoggedStateChanged;
            _familySearchLoginControl.LoggedStateChanged += _familySearchLoginControl_LoggedStateChanged;
            SetDisplayColors();

            // Credentials are read on a thread-pool task so the constructor does not wait on the
            // security proxy. The continuation runs on the synchronization context captured here,
            // so the constructor must run on the UI thread. It runs only when its antecedent ran
            // to completion, and then assigns t.Result: the username, or null when nobody is
            // logged in or the credentials carry no UserName.
            Task.Factory.StartNew(() =>
            {
                string username = null;

                if (WebServiceProxies.FTMSecurity.IsLoggedIn)
                {
                    var credentials = WebServiceProxies.FTMSecurity.GetCredentials();
                    if (credentials?.UserName != null)
                    {
                        username = credentials.UserName.UserName;
                    }
                }
                return username;
            }).IgnoreExceptions().ContinueWith(t => { _ancesrtyLoginControl.UserAccount = t.Result; },
                CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext()).IgnoreExceptions();

            // Same lookup and UI-thread continuation for FamilySearchSecurity, feeding
            // _familySearchLoginControl.
            Task.Factory.StartNew(() =>
            {
                string username = null;

                if (WebServiceProxies.FamilySearch.FamilySearchSecurity.IsLoggedIn)
                {
                    var credentials = WebServiceProxies.FamilySearch.FamilySearchSecurity.GetCredentials();
                    if (credentials?.UserName != null)
                    {
                        username = credentials.UserName.UserName;
                    }
                }
                return username;
            }).IgnoreExceptions().ContinueWith(t => { _familySearchLoginControl.UserAccount = t.Result; },
            CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext()).IgnoreExceptions();

            // User Help
            HelpUtility.SetHelpKeyword(this, @"z_CS_Help\the_plan_workspace.htm");
            this.HelpRequested += HelpUtility.HandleHelpRequested;
            // Subscribes to a static event, which holds a reference to this view until
            // PlanMainPanelView_Disposed removes it.
            WebServiceProxies.FamilySearch.FamilySearchSecurity.LoginChanged += FamilySearchSecurity_LoginChanged;
            this.Disposed += PlanMainPanelView_Disposed;
        }

        /// <summary>
        /// Unhooks event subscriptions made in the constructor, mainly so the static LoginChanged
        /// event stops referencing the view, then removes itself from Disposed.
        /// </summary>
        private void PlanMainPanelView_Disposed(object sender, EventArgs e)
        {
            WebServiceProxies.FamilySearch.FamilySearchSecurity.LoginChanged -= FamilySearchSecurity_LoginChanged;
            _ancesrtyLoginControl.LoggedStateChanged -= _ancesrtyLoginControl_LoggedStateChanged;
            _familySearchLoginControl.LoggedStateChanged -= FamilySearchSecurity_LoginChanged;
            this.Disposed -= PlanMainPanelView_Disposed;
        }

        private void _ancesrtyLoginControl_LoggedStateChanged(object sender, FTM.Shared.EventArgs<bool> e)
        {
            // e.Data is the state the user asked for: true starts a login through the presenter
            // and false starts a logout.
            if (e.Data)
            {
                _presenter.Login();
            }
            else
            {
                _presenter.Logout();
            }
        }

        private void _familySearchLoginControl_LoggedStateChanged(object sender, FTM.Shared.EventArgs<bool> e)
        {
            // A login request first checks connectivity. If the IConnectionManager service is
            // missing or not Established, a no-network alert is shown and no login is attempted. A
            // logout has no such check.
            if (e.Data)
            {
                var cm = _presenter.WorkItem.Services.Get<Connectivity.IConnectionManager>(true);
                if (cm == null || cm.ConnectionState != Connectivity.ConnectionState.Established)
                {
                    Common.CustomMessageBoxes.AncestryCustomMessageBoxHelper.ShowNoNetworkAlert(
                            _presenter.WorkItem.Services.Get<Common.Services.IFTMMessageBoxService>());
                    return;
                }

                WebServiceProxies.FamilySearch.FamilySearchSecurity.Login();
            }
            else
            {
                WebServiceProxies.FamilySearch.FamilySearchSecurity.Logout();
            }
        }

        /// <summary>
        /// The handler may run off the UI thread, so the update is posted with BeginInvoke when
        /// InvokeRequired. The username is read from GetCredentials only while IsLoggedIn is true,
        /// and the account is null otherwise.
        /// </summary>
        private void FamilySearchSecurity_LoginChanged(object sender, EventArgs e)
        {
            Action action = () =>
            {
                _familySearchLoginControl.UserAccount = WebServiceProxies.FamilySearch.FamilySearchSecurity.IsLoggedIn ?
                    WebServiceProxies.FamilySearch.FamilySearchSecurity.GetCredentials().UserName.UserName : null;
            };
            if (this.InvokeRequired)
            {
                BeginInvoke(action);
            }
            else
            {
                action();
            }

        }

        /// <summary>
        /// [CreateNew] has the ObjectBuilder container create and inject a fresh presenter when it
        /// builds this view. The order in the setter matters: View is set before LoadProjectPanels
        /// asks the presenter for panels, and the tab is displayed before OpenLastProject runs.
        /// </summary>
        [CreateNew]
        public PlanMainPanelViewPresenter Presenter
        {
            set
            {
                _presenter = value;
                _presenter.View = this;

                // hook up key commands
                HookUpCommands();

                // load project panels
                LoadProjectPanels();

                // open last project
                OpenLastProject(true);
            }
        }

        /// <summary>
        /// Ctrl+Tab moves focus between the left and right columns and is always consumed, even
        /// when neither column has focus. Ctrl+PageUp and Ctrl+PageDown both toggle the tab, going
        /// to tabCurrentProject only while it is visible; that case breaks out and still passes the
        /// key to the base class.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (msg.Msg == WM_KEYDOWN)
            {
                switch (keyData)
                {

                    case Keys.Control | Keys.Tab:
                        if (panelLayoutLeft.ContainsFocus)
                        {
                            SelectNextControl(panelLayoutRight, true, true, true, true);
                        }
                        else if (panelLayoutRight.ContainsFocus)
                        {
                            SelectNextControl(panelLayoutLeft, true, true, true, true);
                        }
                        return true;
                    case Keys.Control | Keys.PageUp:
                    case Keys.Control | Keys.PageDown:

                        // switch tabs
                        if (_activeTab == tabNewProject && tabCurrentProject.Visible)
                        {
                            ProjectTabs_Click(tabCurrentProject, EventArgs.Empty);
                        }
                        else
                        {
                            ProjectTabs_Click(tabNewProject, EventArgs.Empty);
                        }

                        break;
                    default:
                        return base.ProcessCmdKey(ref msg, keyData);
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        void HookUpCommands()
        {

        }

        /// <summary>
        /// The current-project tab can be reached by its button or the shortcut only while it is
        /// visible. Hiding it in ProjectClosed leaves _activeTab and the shown panels as they are.
        /// </summary>
        public void ProjectOpened()
        {
            tabCurrentProject.Visible = true;
        }

        public void ProjectClosed()
        {
            tabCurrentProject.Visible = false;
        }

        /// <summary>
        /// Runs only before the first tab is displayed. Clearing panelLayout removes the
        /// design-time placeholder label and column panels, and DisplayProjectTab then rebuilds the
        /// grid.
        /// </summary>
        private void LoadProjectPanels()
        {
            if (null != _presenter && null == _activeTab)
            {
                _projectWelcomePanel = _presenter.GetProjectWelcomePanel();
                _projectMruPanel = _presenter.GetProjectMruPanel();
                _projectCreatePanel = _presenter.GetNewProjectPanel();
                _projectSummaryPanel = _presenter.GetProjectSummaryPanel();
                _projectTasksPanel = _presenter.GetProjectTasksPanel();
                _projectTabView = _presenter.GetProjectTabView();
                panelLayout.Controls.Clear();

                DisplayProjectTab(tabNewProject);
            }
        }

        /// <summary>
        /// A StartupProject path in the root work item state takes priority and is opened with its
        /// relink value. Otherwise the settings' CurrentProject is opened, with no relink.
        /// </summary>
        private void OpenLastProject(bool supressMessages = false)
        {
            string fileName = null;
            string relink = null;
            if (null != _presenter)
            {
                fileName = (string)_presenter.WorkItem.RootWorkItem.State["StartupProject"];
                relink = (string)_presenter.WorkItem.RootWorkItem.State["StartupProjectRelink"];
            }
            if (null != _presenter)
            {
                // The mutex name includes the executing assembly version, so only instances built
                // with the same version share it and open their startup projects one at a time.
                string name = "StartupProjectAcquisitionMutex" + String.Format(GlobalStrings.Version, "2019", Assembly.GetExecutingAssembly().GetName().Version);
                // The mutex is created unowned; WaitOne below takes it and blocks with no timeout.
                Mutex mutex = new Mutex(false, name);

                try
                {
                    try
                    {
                        // An AbandonedMutexException still grants ownership to this thread, so
                        // continuing and releasing in finally stays valid.
                        mutex.WaitOne();
                    }
                    catch (AbandonedMutexException)
                    {
                        // The mutex was abandoned in another process; proceed as usual
                    }

                    // Reloads the settings while holding the mutex, so CurrentProject and
                    // LastOpenedProject reflect values another instance may have saved.
                    if (!string.IsNullOrEmpty(Settings.Default.CurrentProject))
                    {
                        Settings.Default.Reload();
                    }
                    // With OpenDocumentAtLaunch off, CurrentProject is cleared so nothing opens
                    // from settings, and the flag is switched back on for later launches.
                    if (!Settings.Default.OpenDocumentAtLaunch)
                    {
                        Settings.Default.CurrentProject = string.Empty;
                        Settings.Default.OpenDocumentAtLaunch = true;
                    }
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        _presenter.OpenFtmDatabase(fileName, supressMessages, relink);
                    }
                    else if (!string.IsNullOrEmpty(Settings.Default.CurrentProject))
                    {
                        // Example: CurrentProject and LastOpenedProject both "a.ftm" means nothing
                        // opens. CurrentProject "b.ftm" with LastOpenedProject "a.ftm" means b.ftm
                        // opens.
                        if (Settings.Default.LastOpenedProject != Settings.Default.CurrentProject)
                        {
                            _presenter.OpenFtmDatabase(Settings.Default.CurrentProject, supressMessages, null);
                        }
                    }
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }

        }
        #region "Tab click methods & helpers"

        public void DisplayNewProjectTab()
        {
            DisplayProjectTab(tabNewProject);
        }

        public void DisplayCurrentProjectTab()
        {
            DisplayProjectTab(tabCurrentProject);
        }

        /// <summary>
        /// Returns at once when the requested tab is already active, so repeated clicks do nothing.
        /// The pressed tab is brought to front and raised one pixel while the previous tab drops
        /// back, so only one tab carries the -1 offset. On the first call there is no previous tab
        /// to restore.
        /// </summary>
        void DisplayProjectTab(TabButton activeTab)
        {
            if (null != _activeTab && _activeTab == activeTab)
            {
                return;
            }
            // Find other button
            TabButton otherTab = (activeTab == tabNewProject) ? tabCurrentProject : tabNewProject;
            otherTab.SendToBack();
            otherTab.State = System.Windows.Forms.VisualStyles.PushButtonState.Normal;

            activeTab.BringToFront();
            activeTab.State = System.Windows.Forms.VisualStyles.PushButtonState.Pressed;

            if (null != _activeTab)
            {
                _activeTab.Top += 1;
            }
            _activeTab = activeTab;
            _activeTab.Top -= 1;
            // Rebuilds the grid on every switch: the two column panels go back into row 1, then
            // the active tab's panels are added. This also detaches panelDashboard until the
            // current-project branch adds it back.
            panelLayout.Controls.Clear();
            panelLayout.Controls.Add(panelLayoutLeft, 0, 1);
            panelLayout.Controls.Add(panelLayoutRight, 1, 1);
            panelLayoutLeft.Controls.Clear();
            panelLayoutRight.Controls.Clear();
            // Must follow the _activeTab assignment, because the column width depends on which tab
            // is active.
            UpdateLayoutSetting();

            if (_activeTab == tabNewProject)
            {
                // The welcome panel fills row 0 across both columns, above the recent-project list
                // on the left and the create panel on the right.
                panelLayout.Controls.Add(_projectWelcomePanel, 0, 0);
                panelLayout.SetColumnSpan(_projectWelcomePanel, 2);
                _projectWelcomePanel.Dock = DockStyle.Fill;
                _projectWelcomePanel.Height = 184;
                _projectWelcomePanel.Location = new Point(0, 0);

                panelLayoutLeft.Controls.Clear();
                panelLayoutLeft.Controls.Add(_projectMruPanel, 0, 0);
                panelLayoutLeft.SetRowSpan(_projectMruPanel, 2);
                _projectMruPanel.Location = new Point(0, 0);
                _projectMruPanel.Dock = DockStyle.Fill;

                panelLayoutRight.Controls.Add(_projectCreatePanel, 0, 0);
                _projectCreatePanel.Location = new Point(0, 0);
                _projectCreatePanel.Dock = DockStyle.Fill;
                _projectCreatePanel.Focus();
                HelpUtility.SetHelpKeyword(this, @"z_CS_Help\the_plan_workspace.htm");
            }
            else
            {
                // The summary spans both rows of the left column. The right column holds the
                // project tab view in row 0 and the dashboard in row 1.
                panelLayoutLeft.Controls.Add(_projectSummaryPanel, 0, 0);
                panelLayoutLeft.SetRowSpan(_projectSummaryPanel, 2);
                _projectSummaryPanel.Location = new Point(0, 0);
                _projectSummaryPanel.Dock = DockStyle.Fill;

                panelLayoutRight.Controls.Add(_projectTabView, 0, 0);
                _projectTabView.Location = new Point(0, 0);
                _projectTabView.Dock = DockStyle.Fill;

                panelLayoutRight.Controls.Add(panelDashboard, 0, 1);
                panelDashboard.Location = new Point(0, 0);
                panelDashboard.Dock = DockStyle.Fill;

                _projectSummaryPanel.Focus();
                HelpUtility.SetHelpKeyword(this, @"z_CS_Help\the_plan_workspace__current_project.htm");
            }
        }

        /// <summary>
        /// Fixes the first column in pixels: 249, or 302 with LargeFonts, on the new-project tab,
        /// and 330 on the current-project tab. It returns early when the applied resources define
        /// no column styles, where index 0 would not exist.
        /// </summary>
        private void UpdateLayoutSetting()
        {
            if (panelLayout.LayoutSettings.ColumnStyles.Count == 0)
            {
                return;
            }
            panelLayout.LayoutSettings.ColumnStyles[0].SizeType = SizeType.Absolute;
            if (_activeTab == tabNewProject)
            {
                panelLayout.LayoutSettings.ColumnStyles[0].Width = FTM.Shared.Settings.Default.LargeFonts ? 302 : 249;
            }
            else
            {
                panelLayout.LayoutSettings.ColumnStyles[0].Width = 330;
            }
        }
        #endregion

        #region "Event handlers"
        private void panelMainPlanArea_SizeChanged(object sender, EventArgs e)
        {
        }

        private void SizeCurrentProjectPanels()
        {

        }

        /// <summary>
        /// Shared Click handler for both tab buttons. ProcessCmdKey also calls it directly, passing
        /// the target button as the sender.
        /// </summary>
        void ProjectTabs_Click(object sender, EventArgs e)
        {
            TabButton button = sender as TabButton;
            if (null != button)
            {
                DisplayProjectTab(button);
            }
        }

        /// <summary>
        /// On the new-project tab, a non-empty importFilename starts the import view in the create
        /// panel. It passes the full path and the file name without its extension.
        /// </summary>
        void IPlanMainPanelView.ActivateTab(TabName tab, string importFilename)
        {
            if (tab == TabName.NewProject)
            {
                DisplayProjectTab(tabNewProject);
                if (!String.IsNullOrEmpty(importFilename))
                {
                    _projectCreatePanel.InitiateImportView(importFilename, Utils.FileNameWithoutExtension(importFilename));
                }
            }
            else
            {
                DisplayProjectTab(tabCurrentProject);
            }
        }
        void IPlanMainPanelView.DisableAncesrtyLoginButton(bool bDisable)
        {
            // The parameter means disable, so it is inverted into IsEnabled.
            _ancesrtyLoginControl.IsEnabled = !bDisable;
        }

        private void link_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                var p = new System.Diagnostics.Process();
                // The LinkLabel's Tag must hold a location value. The presenter turns it into a
                // URL, and that string becomes the process FileName.
                p.StartInfo.FileName = _presenter.getURL((FTM.Services.Location)((LinkLabel)sender).Tag).Location.ToString();
                p.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                if (!String.IsNullOrEmpty(p.StartInfo.FileName))
                {
                    p.Start();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Restores the cursor even when the URL lookup or Process.Start throws.
                this.Cursor = Cursors.Default;
            }
        }
        #endregion

        /// <summary>
        /// Activating and Deactivating forward to the summary panel, which exists only after the
        /// Presenter setter has loaded the panels.
        /// </summary>
        public void Activating()
        {
            _projectSummaryPanel.Activating();
        }

        public void Deactivating()
        {
            _projectSummaryPanel.Deactivating();
        }

        /// <summary>
        /// Stopping before the refresh and starting after it restarts the countdown, so each
        /// interval is measured from the end of the previous refresh.
        /// </summary>
        void dashboardTimer_Tick(object sender, EventArgs args)
        {
            dashboardTimer.Stop();
            _presenter.RefreshDashboard();
            dashboardTimer.Start();
        }

        public void UpdateDashboard()
        {
            // The setting is in minutes, so a value of 5 gives 300000 ms. A value of 0 or less
            // keeps the previous interval, and only DashboardEnableUpdate decides whether the
            // timer runs.
            int interval = Properties.Settings.Default.DashboardUpdateInterval;
            if (interval > 0)
            {
                dashboardTimer.Interval = (int)TimeSpan.FromMinutes(interval).TotalMilliseconds;
            }
            dashboardTimer.Enabled = (Properties.Settings.Default.DashboardEnableUpdate);
            if (null != _presenter)
            {
                _presenter.RefreshDashboard();
            }
        }

        private void buttonOptions_Click(object sender, EventArgs e)
        {
            _presenter.InvokeDashboardOptions();
        }

        /// <summary>
        /// Disposes the presenter together with the view, then the designer container, which owns
        /// contextMenuStrip1 and dashboardTimer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (null != _presenter)
                {
                    _presenter.Dispose();
                }
                if (null != components)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

    }

}
