using FTM.Connectivity;
using FTM.Data;
using FTM.Data.DB;
using FTM.Data.NextDB;
using FTM.Services;
using FTM.Shared;
using FTM.Shared.Services;
using static FTM.Shared.Utils;
using FTM.Sync.Shared;
using FTM.UI.Common;
using FTM.UI.Common.AlbumWalkGallery;
using FTM.UI.Common.CustomMessageBoxes;
using FTM.UI.Common.Services;
using FTM.UI.Extra;
using FTM.UI.PlanModule.Views;
using FTM.UI.PlanModule.Views.PlanProjectTabView;
using FTM.UI.PlanModule.Views.TreeDashBoard.View;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared.Interfaces;
using MyFamily.Shared.LocationConfiguration;
using Newtonsoft.Json;
using Sync.SMK;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http.Handlers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using WebServiceProxies;
using WebServiceProxies.FamilySearch;
using static FTM.UI.PlanModule.Properties.Settings;
using static FTM.Shared.Controls.WinForm.ElementHostHelper;

namespace FTM.UI.PlanModule
{
    /// <summary>
    /// Handles actions for the main panel
    /// </summary>
    public class PlanMainPanelViewPresenter : Presenter<IPlanMainPanelView>
    {
        #region Data Members

        /// <summary>
        /// Keep track of the project currently open so that we can close it in case of a Restore
        /// </summary>
        private string _currFtmDatabase;

        private ElementHost _projectWelcomePanel;
        private PlanProjectSummaryContainerControl _projectSummaryPanel;
        private PlanNewProjectPanel _newProjectPanel;
        private PlanProjectMruPanel _projectMruPanel;
        private PlanProjectHistoryPanel _projectHistoryPanel;
        private PlanProjectTasksPanel _projectTasksPanel;
        private PlanProjectTabView _projectTabView;
        private DashboardView _dashboard;
        private TreeDashBoardWindow _treeDashBoardWindow;
        private Task _refreshDashboardTask = Task.CompletedTask;
        private bool _isLoggedInToAncestry = false;
        private SearchService _controlLogin_SearchService;
        #endregion

        #region Initialization & Events

        /// <summary>
        /// Publishes the files have changed event
        /// </summary>
        [EventPublication("GlobalRefresh", PublicationScope.Global)]
        public event EventHandler<EventArgs> GlobalRefresh;

        /// <summary>
        /// Called when [file MRU changed].
        /// </summary>
        [EventPublication("FileMruChanged", PublicationScope.Global)]
        public event EventHandler<EventArgs> FileMruChanged;

        /// <summary>
        /// Publishes the 'GlobalRefresh' event.
        /// </summary>
        public void DoGlobalRefresh()
        {
            if (this.GlobalRefresh != null)
            {
                this.GlobalRefresh(this, null);
            }
        }

        /// <summary>
        /// Initialization just after the view class has been created.
        /// </summary>
        protected override void OnViewSet()
        {
            // Create our new dashboard/project view.
            _dashboard = WorkItem.SmartParts.AddNew<DashboardView>();

            // Explicitly set the backgroup color to transparent
            _dashboard.BackColor = Color.Transparent;
            View.DashboardWorkspace.Show(_dashboard);
            _dashboard.CreateControl();

            // Disable the browser context menu
            _dashboard.Browser.IsWebBrowserContextMenuEnabled = false;

            // So the dashboard can call us from Javascript
            _dashboard.Presenter = this;
            
            // Get notified with sync (in)/ending
            var sync = WorkItem.Services.Get<IWorkingSyncService>();
            if (sync != null)
            {
                sync.OnSyncBegin += SyncSrv_OnSyncBegin;
                sync.OnSyncEnd += SyncSrv_OnSyncEnd;
            }
            #region < Ancestry G3:WI23847 SASR-616 >
            this._isLoggedInToAncestry = FTMSecurity.IsLoggedIn;
            #endregion
            RefreshDashboard();
        }
        /// <summary>
        /// Updates the flag of control login using the ancestry search service flag
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [EventSubscription("ControlLogin_SearchService", ThreadOption.UserInterface)]
        public void HandleControlLogin_SearchService(object sender, Shared.EventArgs<SearchService> e)
        {
            this._controlLogin_SearchService = e.Data;
        }

        [EventSubscription("UserLoggedIn", ThreadOption.UserInterface)]
        public void HandleUserLoggedIn(object sender, FTM.Shared.EventArgs<bool> args)
        {
            //We can't update in this process, need to execute on UI thread from another thread.
            if (this != sender)
            {
                #region < Ancestry G3:WI23847 SASR-616 >
                if (this._controlLogin_SearchService != SearchService.Ancestry)
                {
                    View.UpdateDashboard();
                }
                else if (this._isLoggedInToAncestry != args.Data)
                {
                    this._isLoggedInToAncestry = args.Data;
                    View.UpdateDashboard();
                }
                #endregion
                if (this._controlLogin_SearchService == SearchService.Ancestry)
                {
                    View.UpdateLoggedInState(args.Data, FTMSecurity.GetCredentials()?.UserName?.UserName, this._controlLogin_SearchService);
                }
                else if (this._controlLogin_SearchService == SearchService.FamilySearch)
                {
                    View.UpdateLoggedInState(args.Data,FamilySearchSecurity.GetCredentials()?.UserName?.UserName,this._controlLogin_SearchService);
                }
            }
        }
        #endregion
        #region Dashboard specific methods
        /// <summary>
        /// Event received from Preferences menu to refresh the dashboard.
        /// The event contains a list of changed URLs.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        [EventSubscription("DashboardOptionsChanged", ThreadOption.UserInterface)]
        public void DashboardOptionsChanged(object sender, EventArgs args)
        {
            View.UpdateDashboard();
        }

        internal void InvokeDashboardOptions()
        {
            this.WorkItem.Commands["DashboardOptions"].Execute();
        }

        /// <summary>
        /// Refresh the local dashboard information.
        /// </summary>
        internal void RefreshDashboard()
        {
            // Chains refreshes so two never run at once: if the previous refresh is still running,
            // the new one continues after it instead of starting in parallel. The field always
            // holds the most recent task, so a third call queues behind the second.
            _refreshDashboardTask = _refreshDashboardTask.IsCompleted ?
                                    Task.Run(() => RefreshDashboardInternal()) :
                                    _refreshDashboardTask.ContinueWith(task => RefreshDashboardInternal());
        }

        /// <summary>
        /// Runs on a worker thread (started from RefreshDashboard), not the UI thread. Does nothing
        /// while offline; OnConnectivityChanged calls RefreshDashboard again once the state returns
        /// to Online.
        /// </summary>
        private void RefreshDashboardInternal()
        {
            var connection = WorkItem.Services.Get<IConnectionManager>(true);
            if (connection.ConnectionState == ConnectionState.Online)
            {
                // Wait(true) is paired with Wait(false) in the endpoint callback. If GetEndpoint
                // throws before that callback runs, Wait(false) is not called from here.
                _dashboard.Wait(true);

                // Retrieve dashboard display option info which was set by user in preference FamilySheet
                var displayOptions = (DashboardOptions)Default.DashboardOptionFlags;

                // Append the option info to URL query string.
                var sb = new StringBuilder();
                // When logged in, each section flag is sent as 1 or 0 from the saved
                // DashboardOptions bits, along with the item counts. Logged out, every account
                // section is sent as 0 so the dashboard shows no account data.
                if (FTMSecurity.IsLoggedIn)
                {
                    sb.AppendFormat("?ss={0}", (displayOptions & DashboardOptions.ShowSubs) == DashboardOptions.ShowSubs ? 1 : 0);
                    sb.AppendFormat("&xs={0}", (displayOptions & DashboardOptions.ExpandSubs) == DashboardOptions.ExpandSubs ? 1 : 0);
                    sb.AppendFormat("&st={0}", (displayOptions & DashboardOptions.ShowTrees) == DashboardOptions.ShowTrees ? 1 : 0);
                    sb.AppendFormat("&xt={0}", (displayOptions & DashboardOptions.ExpandTrees) == DashboardOptions.ExpandTrees ? 1 : 0);
                    sb.AppendFormat("&tc={0}", Default.DashboardTreeCount);
                    sb.AppendFormat("&sac={0}", (displayOptions & DashboardOptions.ShowCommunity) == DashboardOptions.ShowCommunity ? 1 : 0);
                    sb.AppendFormat("&xac={0}", (displayOptions & DashboardOptions.ExpandCommunity) == DashboardOptions.ExpandCommunity ? 1 : 0);
                    sb.AppendFormat("&acc={0}", Default.DashboardCommunityCount);
                    sb.AppendFormat("&smc={0}", (displayOptions & DashboardOptions.ShowConnect) == DashboardOptions.ShowConnect ? 1 : 0);
                    sb.AppendFormat("&xmc={0}", (displayOptions & DashboardOptions.ExpandConnect) == DashboardOptions.ExpandConnect ? 1 : 0);
                    sb.AppendFormat("&mcc={0}", Default.DashboardConnectCount);
                    sb.AppendFormat("&sf={0}", (displayOptions & DashboardOptions.ShowFeeds) == DashboardOptions.ShowFeeds ? 1 : 0);
                    sb.AppendFormat("&xf={0}", (displayOptions & DashboardOptions.ExpandFeeds) == DashboardOptions.ExpandFeeds ? 1 : 0);
                    sb.AppendFormat("&fc={0}", Default.DashboardFeedsCount);
                }
                else
                {
                    sb.Append("?ss=0&xs=0&st=0&xt=0&tc=0&sac=0&xac=0&acc=0&smc=0&xmc=0&mcc=0&sf=0&xf=0&xf=0&fc=0");
                }

                // The link section flags are sent whether or not the user is logged in, after
                // either branch above.
                sb.AppendFormat("&sl={0}", (displayOptions & DashboardOptions.ShowLinks) == DashboardOptions.ShowLinks ? 1 : 0);
                sb.AppendFormat("&xl={0}", (displayOptions & DashboardOptions.ExpandLinks) == DashboardOptions.ExpandLinks ? 1 : 0);
                Color buttonColor = FTM.Shared.Settings.Default.ControlColor;
                // 0.9 = 10% darker
                Color buttonDarkColor = Color.FromArgb(0, (int)(buttonColor.R * 0.9), (int)(buttonColor.G * 0.9), (int)(buttonColor.B * 0.9));
                // Append colors & themes info to URL query string
                sb.AppendFormat("&bkc={0}", FTM.Shared.Settings.Default.ControlColor.ToArgb());
                sb.AppendFormat("&bklc={0}", FTM.Shared.Settings.Default.ControlLightColor.ToArgb());
                sb.AppendFormat("&bgc={0}", buttonDarkColor.ToArgb());
                sb.AppendFormat("&brc={0}", FTM.Shared.Settings.Default.ControlDarkDarkColor.ToArgb());
                sb.AppendFormat("&txc={0}", FTM.Shared.Settings.Default.ControlTextColor.ToArgb());
                var locationService = WorkItem.Services.Get<ILocatorService>(true);

                try
                {
                    // The query string is passed as UTF-8 bytes. The callback browses only on
                    // success, but it always clears the wait state.
                    locationService.GetEndpoint(Location.AncestryDashboard, Encoding.UTF8.GetBytes(sb.ToString()), (success, result) =>
                        {
                            if (success)
                            {
                                _dashboard.Browse(result);
                            }
                            _dashboard.Wait(false);
                        });
                }
                catch (IOException ex)
                {
                    // Only disk-full errors produce a message. Other IOExceptions are swallowed,
                    // and the dashboard is left in its wait state.
                    var hresult = FileUtils.ErrorCodes.MaskErrorCode(ex.HResult);

                    if (hresult == FileUtils.ErrorCodes.ERROR_DISK_FULL ||
                        hresult == FileUtils.ErrorCodes.ERROR_HANDLE_DISK_FULL)
                    {
                        // Uses the first open form as the owner. This assumes the main form is at
                        // OpenForms[0].
                        MessageBox.Show(System.Windows.Forms.Application.OpenForms[0], GlobalStrings.NotEnoughSpace, GlobalStrings.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }
        /// <summary>
        /// Retrieves the string for the specified Location ID.
        /// </summary>
        /// <param name="locationID">Location ID</param>
        /// <returns>string</returns>
        public string GetLocationByID(int locationID)
        {
            Uri uri = null;
            // The dashboard passes a raw integer from script. Any value outside 1 to 8 leaves uri
            // as null and returns an empty string.
            switch ((PLNDashboardLocationID)locationID)
            {
                case PLNDashboardLocationID.kPLNDashboardLocationIDRoot:
                    uri = LocationProvider.Current.AncestryURL;
                    break;
                case PLNDashboardLocationID.kPLNDashboardLocationIDAccount:
                    uri = LocationProvider.Current.AncestryAccountURL;
                    break;
                case PLNDashboardLocationID.kPLNDashboardLocationIDTrees:
                    uri = LocationProvider.Current.AncestryTreesURL;
                    break;
                case PLNDashboardLocationID.kPLNDashboardLocationIDCommunity:
                    uri = LocationProvider.Current.AncestryCommunityURL;
                    break;
                case PLNDashboardLocationID.kPLNDashboardLocationIDMessages:
                    uri = LocationProvider.Current.AncestryMessagesURL;
                    break;
                case PLNDashboardLocationID.kPLNDashboardLocationIDMessageBoards:
                    uri = LocationProvider.Current.AncestryMessageBoardsURL;
                    break;
                case PLNDashboardLocationID.kPLNDashboardLocationIDConnectActivity:
                    uri = LocationProvider.Current.AncestryConnectActivityURL;
                    break;
                case PLNDashboardLocationID.kPLNDashboardLocationIDRecentActivity:
                    uri = LocationProvider.Current.AncestryRecentActivityURL;
                    break;
            }
            return uri != null ? uri.AbsoluteUri : string.Empty;
        }

        /// <summary>
        /// Called from the dashboard's script and always returns null. The real result reaches the
        /// page later, through UpdateSubscriptionWithInfo on the UI thread.
        /// </summary>
        public string GetSubscriptionInfo()
        {
            /* Run in another thread. Avoid slowing down the dashboard loading. */
            var currentDashboard = this._dashboard;
            // The subscription lookup runs off the UI thread. The dashboard is captured beforehand
            // so the task keeps using the instance that asked for it.
            Task.Factory.StartNew(() =>
            {

                var info = FTMSecurity.GetSubscriptionInfo().FirstOrDefault();
                string retResult = null;
                if (info != null)
                {
                    retResult = JsonConvert.SerializeObject(info, Formatting.Indented);
                }
                // Nothing is pushed when there is no subscription info or the dashboard has no
                // handle, since BeginInvoke needs a handle.
                if (retResult != null && currentDashboard.IsHandleCreated)
                {
                    currentDashboard.BeginInvoke(new Action<string>((param) =>
                    {
                        currentDashboard.UpdateSubscriptionWithInfo(param);
                    }), retResult);
                }
            });
            /* Always return NULL. */
            return null;
        }

        /// <summary>
        /// Same pattern as GetSubscriptionInfo: it always returns null and pushes JSON back later
        /// through UpdateTreeListWithInfo. When the user is not logged in, no request is made and
        /// nothing is pushed.
        /// </summary>
        public string GetTreeList(int maxCount)
        {
            /* Run in another thread. Avoid slowing down the dashboard loading. */
            var currentDashboard = this._dashboard;
            // The request size is capped at 100 trees.
            if (maxCount > 100)
            {
                maxCount = 100;
            }
            if (FTMSecurity.IsLoggedIn)
            {
                Task.Factory.StartNew(() =>
                {
                    var treesRequest = WebServiceProxies.API3.ServiceProvider.TreeListServiceProviderInstance.Instance.GetListTreeResponse(true, "Date", maxCount);
                    var trees = treesRequest?.Container?.Trees;
                    List<IDictionary<string, string>> retResult = new List<IDictionary<string, string>>();
                    if (trees != null)
                    {                        
                        var syncProjects = new Sync.Shared.SyncProjects(true, false);
                        
                        foreach(var tree in trees)
                        {
                            // Trees with no group text are skipped.
                            var groupText = global::Sync.ATM3.GidHelper.GetGroup(tree.Gid);
                            if (!string.IsNullOrEmpty(groupText))
                            {
                                // Skips trees whose name starts with the uploading prefix. A null
                                // name gives 0 and is also skipped, just like a name that starts
                                // with the prefix.
                                if ((tree?.Name?.IndexOf(FTM.Shared.GlobalStrings.UploadingTreePrefix) ?? 0) != 0)
                                {
                                    bool bIsLinked = false;
                                    /* Check ftm file exists. */
                                    long tempGid = 0;
                                    try
                                    {
                                        // A group that does not parse as a number leaves tempGid
                                        // at 0, and the tree is then reported as unlinked.
                                        tempGid = Convert.ToInt64(groupText);
                                    }
                                    catch { }
                                    if (tempGid > 0)
                                    {
                                        var ss = syncProjects.FindProject(tempGid);
                                        if (ss != null)
                                        {
                                            // A tree counts as linked only when a sync project is
                                            // recorded for its group and the local file it points
                                            // to still exists. FtmFilePath is preferred over
                                            // ProjectFile.
                                            var path = !string.IsNullOrEmpty(ss.FtmFilePath) ? ss.FtmFilePath : ss.ProjectFile;
                                            if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
                                            {
                                                bIsLinked = true;
                                            }
                                        }
                                    }
                                    Dictionary<string, string> dicRetValue = new Dictionary<string, string>();
                                    dicRetValue["Title"] = tree.Name ?? "";
                                    dicRetValue["url"] = LocationProvider.Current.GetAncestryURLForTree(groupText).AbsoluteUri;
                                    dicRetValue["linkStatus"] = bIsLinked ? "1" : "0";
                                    retResult.Add(dicRetValue);
                                }
                            }
                        }                        
                    }
                    string ret = null;
                    if (retResult != null)
                    {
                        ret = JsonConvert.SerializeObject(retResult, Formatting.Indented);
                    }
                    if (ret != null)
                    {
                        // The dashboard may have been disposed while the request was running. It
                        // is checked before BeginInvoke is called.
                        if (currentDashboard?.IsDisposed == false && currentDashboard.IsHandleCreated)
                        {
                            currentDashboard.BeginInvoke(new Action<string>((param) =>
                            {
                                currentDashboard.UpdateTreeListWithInfo(param);
                            }), ret);
                        }
                    }
                });
            }
            /* Always return NULL. */
            return null;
        }
        #endregion

        #region Delegated events

        /// <summary>
        /// Publishes the 'OpenFtmFile' event.
        /// </summary>
        [EventPublication("OpenFtmFile", PublicationScope.Global)]
        public event EventHandler<Shared.EventArgs<Tuple<string, bool>>> OpenFtmFile;

        /// <summary>
        /// Publishes the 'PublicationUpdatedToDatabase' event.
        /// </summary>
        [EventPublication("PublicationUpdatedToDatabase", PublicationScope.Global)]
        public event EventHandler<EventArgs> SavedPublicationChanged;

        #endregion

        #region Event handlers

        /// <summary>
        /// Updates the dashboard when the connection state changes.
        /// </summary>
        [EventSubscription("ConnectivityChanged", ThreadOption.UserInterface)]
        public void OnConnectivityChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            _dashboard.ConnectionState = e.CurrentState;

            // refresh the dashboard when connectivity is restored
            if (e.CurrentState == ConnectionState.Online)
            {
                RefreshDashboard();
            }
        }

        /// <summary>
        /// Take appropriate action when a project preferences is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, Shared.EventArgs<UI.Common.ProgramSettingsInfoChanged.SettingsChanged> e)
        {
            View.PreferencesChanged(e.Data);
        }
        
        /// <summary>
        /// Subscribe to the FtmDatabaseOpened event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [EventSubscription("FtmDatabaseOpened", Thread = ThreadOption.UserInterface)]
        public void OnFtmDatabaseOpened(object sender, Shared.EventArgs<string> e)
        {
            // Hides the tree dashboard window before the newly opened tree takes over the main
            // panel.
            this.HideTreeDashBoard(sender, e);
            // record the project currently open.  It's possible that sender is null if the file was opened by
            // a UpgradeProjectSource command so handle that and just get the file from the FtmApplicationContext
            _currFtmDatabase = e.Data;

            // Remembers the opened file as the last opened project. OnFtmDatabaseClosed clears
            // this again only if it still names the file being closed.
            FTM.Shared.Settings.Default.LastOpenedProject = e.Data;
            FTM.Shared.Settings.Default.TrySave();

            // switch tabs from New Project to Project Summary
            View.ProjectOpened();
            View.ActivateTab(TabName.ProjectSummary, string.Empty);

            // Switch back to plan workspace
            FTM.UI.Common.WorkspaceSwitcher.TrySwitchWorkspace(WorkItem);
        }

        /// <summary>
        /// Subscribe to the FtmDatabaseClosed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [EventSubscription("FtmDatabaseClosed", Thread = ThreadOption.UserInterface)]
        public void OnFtmDatabaseClosed(object sender, EventArgs e)
        {
            // Set the setting back to an empty string if the file being closed
            // was the LastOpenedFile
            if (this._currFtmDatabase == FTM.Shared.Settings.Default.LastOpenedProject)
            {
                FTM.Shared.Settings.Default.LastOpenedProject = null;
                FTM.Shared.Settings.Default.TrySave();
            }

            _currFtmDatabase = null;

            // switch tabs from Project Summary to New Project
            View.ProjectClosed();
            View.ActivateTab(TabName.NewProject, string.Empty);
        }

        /// <summary>
        /// Subscribe to the DeleteFtmFile event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [EventSubscription("DeleteFtmFile", Thread = ThreadOption.UserInterface)]
        public void OnDeleteFtmFile(object sender, Shared.EventArgs<(string Filename, bool DeleteAssociatedMedia)> e)
        {
            // The local variable is named File, so the static System.IO.File has to be written out
            // in full below.
            string File = e.Data.Filename;
            bool deleteMedia = e.Data.DeleteAssociatedMedia;

            // What if the file isn't there anymore.
            if (!System.IO.File.Exists(File))
            {
                WorkItem.Services.Get<IFTMMessageBoxService>().ShowCannotFindTreeFileForDeleteMessage(File);
                return;
            }

            // Error check - make sure we can Locked the DB for exclusive access 
            if (FileIsLocked(File))
            {
                ShowFileAlreadyOpenErrorDlg(File);
                return;
            }

            using (DeleteDialog dlg = new DeleteDialog())
            {
                dlg.ProjectName = File;

                // The media list is filled only when the caller asked for associated media to be
                // deleted. Otherwise the dialog shows no media.
                if (deleteMedia)
                {
                    dlg.MediaList = GetMediaList(File);
                }

                if (DialogResult.OK == dlg.ShowDialog())
                {
                    // Attempt to delete the database and associated documnents
                    if (DoDeleteFtmDatabase(File, dlg.FileList, false, deleteMedia))
                    {
                        // Remove it from the MRU list
                        FTM.Shared.Settings.Default.MRU.Remove(FTM.Shared.Settings.Default.MRU.Find(File));

                        // Trigger event handler
                        EventHandler<EventArgs> fileMruChanged = FileMruChanged;
                        fileMruChanged?.Invoke(this, new EventArgs());
                    }
                }
            }

        }
        #endregion

        #region Support methods for the view

        /// <summary>
        /// Provides access to the New Project Panel
        /// </summary>
        /// <returns></returns>
        internal PlanNewProjectPanel GetNewProjectPanel()
        {
            if (_newProjectPanel == null)
            {
                _newProjectPanel = WorkItem.Items.AddNew<PlanNewProjectPanel>();
                // The panel gets a back reference to the main view. This is null if the view is
                // not a PlanMainPanelView.
                _newProjectPanel._mainPanel = View as PlanMainPanelView;
            }

            return _newProjectPanel;
        }

        /// <summary>
        /// Provides access to the currently open FTM Database file name
        /// If null then no file is open
        /// </summary>
        /// <returns></returns>
        internal string CurrentlyOpenDatabaseFile()
        {
            return this._currFtmDatabase;
        }

        /// <summary>
        /// Provides access to the Welcome Panel
        /// </summary>
        /// <returns></returns>
        internal Control GetProjectWelcomePanel()
        {
            if (_projectWelcomePanel == null)
            {
                _projectWelcomePanel = new ElementHost
                {
                    Child = new FTM.UI.PlanModule.Views.PlanProjectWelcomePanel.PlanWorkspaceImageHeaderControl(),
                    AutoSize = true,
                    BackColor = Color.White
                };
                // The welcome panel is built once and reused on every later call.
                _projectWelcomePanel.FixCursorUpdating();
                _projectWelcomePanel.ResumeLayout(false);
            }
            return _projectWelcomePanel;
        }

        /// <summary>
        /// Provides access to the Project Summary Panel
        /// </summary>
        /// <returns></returns>
        internal PlanProjectSummaryContainerControl GetProjectSummaryPanel()
        {
            if (_projectSummaryPanel == null)
            {
                _projectSummaryPanel = WorkItem.Items.AddNew<PlanProjectSummaryContainerControl>();
            }
            return _projectSummaryPanel;
        }

        /// <summary>
        /// Provides access to the Project History Panel
        /// </summary>
        /// <returns></returns>
        internal PlanProjectHistoryPanel GetProjectHistoryPanel()
        {
            if (_projectHistoryPanel == null)
            {
                _projectHistoryPanel = WorkItem.Items.AddNew<PlanProjectHistoryPanel>();
            }
            return _projectHistoryPanel;
        }

        /// <summary>
        /// Provides access to the Project Tasks Panel
        /// </summary>
        /// <returns></returns>
        internal PlanProjectTasksPanel GetProjectTasksPanel()
        {
            if (_projectTasksPanel == null)
            {
                _projectTasksPanel = WorkItem.Items.AddNew<PlanProjectTasksPanel>();
            }
            return _projectTasksPanel;
        }

        /// <summary>
        /// Provides access to the Project MRU Panel
        /// </summary>
        /// <returns>log</returns>
        internal PlanProjectMruPanel GetProjectMruPanel()
        {
            if (_projectMruPanel == null)
            {
                _projectMruPanel = WorkItem.Items.AddNew<PlanProjectMruPanel>();
            }
            return _projectMruPanel;
        }

        /// <summary>
        /// Retrieves the list of MRU files
        /// </summary>
        /// <returns></returns>
        internal Dictionary<System.DateTime, string> GetMruList()
        {
            // Returns null rather than an empty dictionary when the MRU is empty. MRU entries are
            // keyed by their last-access time, so two entries with the same LastAccessed would
            // throw on Add.
            Dictionary<System.DateTime, string> mruList = null;
            if (FTM.Shared.Settings.Default.MRU.Count > 0)
            {
                mruList = new Dictionary<System.DateTime, string>(FTM.Shared.Settings.Default.MRU.Count);

                foreach (MRUItem mruItem in FTM.Shared.Settings.Default.MRU)
                {
                    mruList.Add(mruItem.LastAccessed, mruItem.Filename);
                }
            }

            return mruList;
        }

        /// <summary>
        /// Returns the list of currently attached media (documents and e-books)
        /// </summary>
        /// <returns></returns>
        internal IList<string> GetMediaList(string ftmFilename)
        {
            // Lists only the top-level files of the media folder. A missing folder gives an empty
            // list. An access failure shows an alert and returns null, so callers must allow for
            // null.
            List<string> attachedFileList;

            // first check to see if this FTM file has a media folder attached to it
            try
            {
                string mediaFolder = StorageProvider.GetMediaDirectory(ftmFilename);
                if (Directory.Exists(mediaFolder))
                {
                    attachedFileList = Directory.EnumerateFiles(mediaFolder).ToList();
                }
                else
                {
                    attachedFileList = new List<string>();
                }
            }
            catch (Exception)
            {
                // might be access issues in the documents folder
                CustomMessageBoxHelper.CreateAlert(WorkItem.Services.Get<IFTMMessageBoxService>(), GlobalStrings.WindowTitleBlank, GlobalStrings.PlanDeleteDB_UnableToGetMediaList, FTM.Shared.Services.MessageBoxService.Image.Warning).ShowDialog();
                return null;
            }
      
            return attachedFileList;
        }

        internal Endpoint getURL(Location location)
        {
            var locationService = WorkItem.Services.Get<ILocatorService>(true);
            return locationService.GetEndpoint(location, null);
        }

        internal void SavedPublicationsUpdated()
        {
            if (this.SavedPublicationChanged != null)
            {
                this.SavedPublicationChanged(this, null);
            }
        }

        #endregion
        #region Commands
        /// <summary>
        /// Shows the export dialog for the current project and removes temporary files afterwards
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [CommandHandler("FileExport")]
        public void ExportDatabase(object sender, EventArgs e)
        {
            FTM.Shared.Utils.InstrumentationTracer.TraceEvent(TraceEventType.Information, 0, "App.ExportFile", null);
            IDataService dataSource = WorkItem.Services.Get<IDataService>();

            IList<IPerson> selectedPersons = WorkItem.RootWorkItem.State["SelectedPersons"] as IList<IPerson>;
            // The selection is read once and then cleared, so a later export does not reuse a
            // stale selection.
            WorkItem.RootWorkItem.State["SelectedPersons"] = null;

            if (FTM.Shared.Settings.Default.ShowFileProtectionCard)
            {
                using (PlanMainPanelView.FileProtectionCard fileProtectionCard = new PlanMainPanelView.FileProtectionCard())
                {
                    if (fileProtectionCard.ShowDialog() == DialogResult.OK)
                    {

                        FTM.Shared.Settings.Default.ShowFileProtectionCard = !fileProtectionCard.chkNotShowAgain.Checked;
                    }
                }
            }

            using (ExportDialog dlg = new ExportDialog(dataSource, WorkItem, selectedPersons))
            {
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.ShowDialog();

                try
                {
                    /* Remove temp files, if any existed. */
                    if (File.Exists(dataSource.FileName + ".tmp"))
                    {
                        File.Delete(dataSource.FileName + ".tmp");
                    }
                    if (File.Exists(dataSource.FileName + ".out.tmp"))
                    {
                        File.Delete(dataSource.FileName + ".out.tmp");
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Prompt the user for an FTW Books file to import into the current currently open database
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [CommandHandler("ImportBooks")]
        public void ImportBooksToDatabase(object sender, EventArgs e)
        {
            // Check to see if the user has backup warning dialog enabled
            if (FTM.Shared.Settings.Default.ShowBackupWarningDialog && WorkItem.Services.Get<IFTMMessageBoxService>().ShowBackupWarningDialog())
            {
                WorkItem.RootWorkItem.Commands["BackupFtmDatabase"].Execute();
            }

            using (ImportFtwBooksDialog importForm = new ImportFtwBooksDialog(WorkItem.Services.Get<IDataService>() as DataManager))
            {
                importForm.RunImportBooks();

                if (importForm.ImportComplete)
                {
                    this.DoGlobalRefresh();
                }
            }
            // Raised even when the import was cancelled or not completed.
            this.SavedPublicationsUpdated();
        }

        /// <summary>
        /// Command handler for the 'Open FtmDatabase' command
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [CommandHandler("OpenFtmDatabase")]
        public void OpenFtmDatabase(object sender, EventArgs e)
        {
            // Only string event arguments carry a file name. Any other argument type is ignored.
            if (e is Shared.EventArgs<string>)
            {
                string filename = ((Shared.EventArgs<string>)e).Data;
                this.OpenFtmDatabase(filename);
            }
        }

        /// <summary>
        /// Open a FTM database
        /// </summary>
        public void OpenFtmDatabase(string ftmFile, bool supressMessages = false, string ftmFileRelink = null)
        {
            // The comparison is exact and case-sensitive, so the same file reached through a
            // different path string is not caught here.
            string currFile = this._currFtmDatabase;

            // Error check - if the file is already open then simply inform the user
            if (currFile != null && currFile == ftmFile)
            {
                MessageBox.Show(string.Format(GlobalStrings.PlanOpenDB_FileAlreadyOpen, currFile), GlobalStrings.PlanOpenDB_FileAlreadyOpenTitle);
                return;
            }

            FileInfo fi = new FileInfo(ftmFile);

            if (!fi.Exists)
            {
                if (!supressMessages)
                {
                    MessageBox.Show(string.Format(GlobalStrings.PlanOpenDB_FileDoesNotExist, ftmFile), GlobalStrings.PlanOpenDB_FileDoesNotExistTitle);
                }
            }
            else
            {
                // The date cache is cleared before any open, restore or import action.
                MyFamily.Shared.DateExtensions.ClearDateHash();
                var action = FTM.UI.PlanModule.SearchManager.OpenActionUtils.GetOpenActionForFile(fi.Name);
                switch (action)
                {
                    // File types with no matching action are ignored without a message.
                    default:
                        return;
                    case FTM.UI.PlanModule.SearchManager.OpenAction.Open:
                        {
                            OpenFtmFile.Raise(this, new OpenFtmFileEventArgs(ftmFile, false, ftmFileRelink));
                            break;
                        }
                    case FTM.UI.PlanModule.SearchManager.OpenAction.Restore:
                        {
                            // The restore command reads the file name from shared state, so the
                            // state must be set before Execute.
                            this.WorkItem.RootWorkItem.State["RestoreFileName"] = ftmFile;
                            this.WorkItem.Commands["RestoreFtmDatabase"].Execute();
                            break;
                        }
                    case FTM.UI.PlanModule.SearchManager.OpenAction.Import:
                        {
                            View.ActivateTab(TabName.NewProject, ftmFile);
                            // automatically launch Import Wizard
                            ((Microsoft.Practices.SmartClient.Library.Commands.MyCommand)WorkItem.RootWorkItem.Commands["ImportNewDatabase"]).Execute(new FTM.Shared.EventArgs<bool>(false));
                            break;
                        }
                }

            }
        }

        /// <summary>
        /// Command handler for the 'OpenFtmDialog' command
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [CommandHandler("OpenFtmDialog")]
        public void OpenFtmDialog(object sender, EventArgs e)
        {
            bool result = OpenFtmDialog();
            if (e is CancelEventArgs cancelArgs)
            {
                cancelArgs.Cancel = !result;
            }
        }

        /// <summary>
        /// Shows a file dialog allowing the user to navigate to an FTM file they want to open
        /// </summary>
        public bool OpenFtmDialog()
        {
            // Check whether file is open and syncing currently
            var sync = WorkItem.Services.Get<IWorkingSyncService>(true);
            var cloudTreeService = WorkItem.Services.Get<ISmkCloudTreeUploadService>();
            // Returns false without showing the dialog if a sync or cloud upload is running and
            // the user does not agree to stop it.
            if (!CheckFileSyncState.CheckSyncAndAskUserToCancel(WorkItem, sync, GlobalStrings.OpenFile,
                GlobalStrings.CancelUploading_Message, GlobalStrings.StopAndOpen, cloudTreeService, true))
            {
                return false;
            }

            WorkItem.RootWorkItem.Commands["Plan_View"].Execute();
            string currFile = this._currFtmDatabase;
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.DefaultExt = FTM.Shared.Settings.Default.ProjectExtension;
                dlg.Filter = GlobalStrings.PlanOpenDialogFileFilter;
                dlg.Title = GlobalStrings.SelectFTMFile;

                // set the initial file in case a project is already open
                if (currFile != null)
                {
                    dlg.FileName = "";
                    dlg.InitialDirectory = new FileInfo(currFile).DirectoryName;
                }
                else
                {
                    dlg.FileName = "";
                    // InitialDirectory is set to the project extension setting here, not to a
                    // folder path.
                    dlg.InitialDirectory = FTM.Shared.Settings.Default.ProjectFolder;
                }

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    var retResult = true;
                    
                    // The upload is interrupted only after the user has picked a file, so
                    // cancelling the dialog leaves the upload running.
                    CheckFileSyncState.InterruptUploadingToCloudIfCan(cloudTreeService);

                    // a backup file is restored after the current project has been closed
                    if (Path.GetExtension(dlg.FileName).ToLower() == ".ftmb")
                    {
                        this.WorkItem.RootWorkItem.State["CommandExecutionResult"] = true;
                        this.WorkItem.RootWorkItem.Commands["CloseFtmDatabase"].Execute();

                        bool? result = this.WorkItem.RootWorkItem.State["CommandExecutionResult"] as bool?;
                        if (result == true)
                        {
                            this.WorkItem.RootWorkItem.State["RestoreFileName"] = dlg.FileName;
                            this.WorkItem.Commands["RestoreFtmDatabase"].Execute();
                        }
                        else
                        {
                            retResult = false;
                        }
                    }
                    else
                    {
                        this.OpenFtmDatabase(dlg.FileName);
                    }
                    return retResult;
                }
            }

            return false;
        }

        /// <summary>
        /// Fix Defect #68710
        /// Command handler for the 'OpenFtmDatabase' from the New Project Tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [CommandHandler("OpenFtmDatabaseNewWindow")]
        public void OpenFtmDatabaseNewWindow(object sender, EventArgs e)
        {
            if (e is Shared.EventArgs<string>)
            {
                string filename = ((Shared.EventArgs<string>)e).Data;
                this.OpenFtmDatabaseInNewWindow(filename);
            }
        }

        /// <summary>
        /// Open the Album WALK Gallery
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [CommandHandler("OpenAlbumWalkGallery")]
        public void OpenAlbumWalkGallery(object sender, EventArgs e)
        {
            var viewModel = new AlbumWalkDialogViewModel(WorkItem);

            // Centres on the screen when the main form is maximized and on the owner otherwise.
            // The WPF dialog is given the WinForms main window as its owner through its handle.
            AlbumWalkDialog dlg = new AlbumWalkDialog
            {
                WindowStartupLocation = System.Windows.Forms.Application.OpenForms[0].WindowState == FormWindowState.Maximized ? System.Windows.WindowStartupLocation.CenterScreen : System.Windows.WindowStartupLocation.CenterOwner
            };
            new System.Windows.Interop.WindowInteropHelper(dlg).Owner = System.Windows.Forms.Application.OpenForms[0].Handle;
            dlg.DataContext = viewModel;

            viewModel.Load();

            if (dlg.ShowDialog() == true)
            {
                if (viewModel?.SelectedItems?.Count > 0)
                {
                    ImportAWGMedia(viewModel.SelectedItems);
                }
            } 
        }

        private void ImportAWGMedia(IEnumerable<AlbumViewModel> selectedItems)
        {
            // The source is cancelled by the progress dialog's Cancel event. It is checked below
            // so that nothing gets imported after a cancel.
            var cts = new CancellationTokenSource();
            FTM.Shared.Controls.ProgressDialog progressDlg = null;

            var itemsToDownload = selectedItems.Select(awgMedia =>
                (awgMedia.MediaId, awgMedia.Filename, awgMedia.Caption, awgMedia.Description)
            ).ToList();

            IList<(string MediaId, string MediaName, string MediaCaption, string MediaDescription)> downloadedItems = null;
            bool showCantDownloadAlert = false;
            // The task wraps an async lambda, so the task itself finishes at the first await, not
            // when the download does. Results are handed over through the captured locals, which
            // are read after ShowDialog returns.
            Task task = new Task(async () =>
            {
                var itemsTuple = await DownloadItemsFromAWG(itemsToDownload, progressDlg, cts.Token);
                
                downloadedItems = itemsTuple.MediaItems;
                showCantDownloadAlert = itemsTuple.showCantDownloadAlert;
            });

            progressDlg = new FTM.Shared.Controls.ProgressDialog(GlobalStrings.Download, true, 100, task, GlobalStrings.Download)
            {
                CanCancel = true
            };
            progressDlg.Canceled += (sender, e) =>
            {
                cts?.Cancel();
            };

            progressDlg.ShowDialog();
            progressDlg.Dispose();
            if (showCantDownloadAlert)
            {
                DisplayCannotDownloadAlert();
            }
            // New media is created only when at least one file was downloaded and the user did not
            // cancel.
            if (downloadedItems?.Count > 0 && !cts.IsCancellationRequested)
            {
                InstrumentationTracer.TraceEvent(TraceEventType.Information, 3,
                    "Media.Add", null);

                var activeWork = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
                // VolatileState scopes the SelectedMediaFromTV hand-off to this one command
                // execution. The root SelectedMediaFiles value is cleared so the command uses the
                // downloaded items instead.
                using (new VolatileState(activeWork.State))
                {
                    activeWork.RootWorkItem.State["SelectedMediaFiles"] = null;
                    activeWork.State["SelectedMediaFromTV"] = downloadedItems;
                    // The command status is set before Execute: it is disabled for a read-only or
                    // missing tree, or when not logged in to the cloud.
                    activeWork.Commands["MediaNewMedia"].Status = CheckCommandStatus();
                    activeWork.Commands["MediaNewMedia"].Execute();
                }
            }
        }

        /// <summary>
        /// Closes the progress dialog itself by setting DialogResult. On any exception, including a
        /// cancel, files that were already downloaded are deleted and the list is cleared, so a
        /// cancel leaves no partial import.
        /// </summary>
        private async Task<(IList<(string MediaId, string MediaName, string MediaCaption, string MediaDescription)> MediaItems, bool showCantDownloadAlert)> DownloadItemsFromAWG(
            IList<(string MediaId, string MediaName, string MediaCaption, string MediaDescription)> itemsToDownload,
            FTM.Shared.Controls.ProgressDialog progressDialog, CancellationToken cancellationToken)
        {

            if (itemsToDownload == null)
            {
                return (null, false);
            }
            IList<(string MediaId, string MediaName, string MediaCaption, string MediaDescription)> result = null;

            var showCantDownloadAlert = false;

            try
            {
                Application.DoEvents();
                cancellationToken.ThrowIfCancellationRequested();
                var itemsTuple = await DownloadAWGMediaItems(itemsToDownload, progressDialog, cancellationToken);
                result = itemsTuple.MediaItems;
                showCantDownloadAlert = itemsTuple.showCantDownloadAlert;
                // A one-second pause lets the final progress position show before the dialog
                // closes. It can also be cancelled.
                await Task.Delay(1000, cancellationToken);
                Application.DoEvents();
                cancellationToken.ThrowIfCancellationRequested();
                progressDialog.DialogResult = progressDialog.IsCancelling ? DialogResult.Cancel : DialogResult.OK;
            }
            catch
            {
                if (result != null)
                {
                    foreach (var item in result)
                    {
                        RemoveNotCompletedFile(item.MediaName);
                    }
                    result.Clear();
                }
                progressDialog.DialogResult = DialogResult.Cancel;
            }
            return (result, showCantDownloadAlert);
        }

        /// <summary>
        /// Progress runs from 0 to 100 times the item count, with each item taking one 100-step
        /// slot. For example, item index 2 at 40% gives position 240.
        /// </summary>
        private async Task<(IList<(string MediaId, string MediaName, string MediaCaption, string MediaDescription)> MediaItems, bool showCantDownloadAlert)> DownloadAWGMediaItems(
            IList<(string MediaId, string MediaName, string MediaCaption, string MediaDescription)> itemsToDownload,
            FTM.Shared.Controls.IProgressCallback progressDlg, CancellationToken token = default)
        {
            if (itemsToDownload == null)
            {
                return (null, false);
            }
            var cloudSrv = WorkItem.RootWorkItem.Services.Get<ICloudSyncService>();
            if (cloudSrv?.AlbumWalkGallery == null)
            {
                // A missing gallery service or a logged-out session throws. The caller catches
                // this and closes the progress dialog as cancelled.
                System.Diagnostics.Debug.Assert(cloudSrv?.AlbumWalkGallery != null, "must not be NULL");
#pragma warning disable S112 // General or reserved exceptions should never be thrown
                throw new ArgumentNullException("cloudSrv/AlbumWalkGallery does not exist");
#pragma warning restore S112 // General or reserved exceptions should never be thrown
            }
            if (!cloudSrv.IsLoggedIn)
            {
#pragma warning disable S112 // General or reserved exceptions should never be thrown
                throw new ArgumentException("cloudSrv does not login");
#pragma warning restore S112 // General or reserved exceptions should never be thrown
            }
            var mediaDirectory = WorkItem.Services.Get<IDataService>().MediaDirectory;
            progressDlg.SetText(0, GlobalStrings.Processing);
            progressDlg.SetRange(0, itemsToDownload.Count * 100);
            List<(string MediaId, string MediaName, string MediaCaption, string MediaDescription)> result =
                new List<(string MediaId, string MediaName, string MediaCaption,string MediaDescription)>();
            bool showCantDownloadAlert = false;
            try
            {
                if (!Directory.Exists(mediaDirectory))
                {
                    Directory.CreateDirectory(mediaDirectory);
                }
                int current = 0;
                foreach (var tvItem in itemsToDownload)
                {
                    Application.DoEvents();
                    token.ThrowIfCancellationRequested();
                    // A null name means the user cancelled the rename prompt for a clashing file.
                    // That item is skipped and not counted.
                    string destFile = CorrectDestinationFileName(mediaDirectory, tvItem.MediaName);
                    if (destFile != null)
                    {
                        var downloadResult = await DownloadAWGMediaItem(tvItem.MediaId, destFile, cloudSrv.AlbumWalkGallery, progressDlg, current, token);
                        var IsAbortedByError = downloadResult.IsAbortedByError;
                        // Each download overwrites this flag, so only the result of the last item
                        // attempted decides whether the alert is shown.
                        showCantDownloadAlert = downloadResult.showCantDownloadAlert;
                        Application.DoEvents();

                        // On an error or a cancel, the partial file is deleted and the loop stops.
                        // Files completed before this point stay in the result.
                        if (IsAbortedByError || token.IsCancellationRequested)
                        {
                            RemoveNotCompletedFile(destFile);
                            break;
                        }

                        Application.DoEvents();
                        token.ThrowIfCancellationRequested();

                        current++;
                        progressDlg.SetPosition(current * 100);
                        result.Add((tvItem.MediaId, destFile, tvItem.MediaCaption, tvItem.MediaDescription));
                    }
                }
            }
            catch
            {

            }
            return (result,showCantDownloadAlert);

        }

        private async Task<(bool IsAbortedByError, bool showCantDownloadAlert)> DownloadAWGMediaItem(
            string mediaId, string destFile, IAlbumWalkGalleryCloudService awgService, FTM.Shared.Controls.IProgressCallback progressDlg, int currentIndex, CancellationToken token)
        {
            var lastPosition = 0;
            bool isAbortedByError = false;
            bool showCantDownloadAlert = false;
            // CreateNew throws if the file already exists. CorrectDestinationFileName has already
            // picked a free name.
            using (var fileStream = new FileStream(destFile, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Read))
            {
                progressDlg.Increment(1);
                // Progress events may arrive on another thread, so the handler only forwards
                // positions to the progress callback. Unchanged positions are skipped to avoid
                // extra updates.
                var progress = new Progress<HttpProgressEventArgs>(); /* Be carefull, this object will send event on others thread. */
                EventHandler<HttpProgressEventArgs> onProgressChanged = (object sender, HttpProgressEventArgs args) =>
                {
                    if (lastPosition != (currentIndex * 100) + args.ProgressPercentage)
                    {
                        lastPosition = (currentIndex * 100) + args.ProgressPercentage;
                        progressDlg.SetPosition(lastPosition);
                    }
                };
                progress.ProgressChanged += onProgressChanged;
                try
                {
                    await awgService.DownloadAlbumWalkMediaAsync(mediaId, null, fileStream, progress, token);
                    Application.DoEvents();
                }
                catch (Exception ex)
                {
                    isAbortedByError = true;
                    // The "cannot download" alert is shown only for HTTP service errors and for IO
                    // errors caused by socket or web failures. Other errors abort quietly.
                    if ((ex is global::Sync.SMK.Services.GeneralClient.HttpServiceException) || ((ex is IOException) &&
                        ((ex.InnerException is SocketException) || (ex.InnerException is WebException))))
                    {
                            showCantDownloadAlert = true;
                    }
                }
                finally
                {
                    // The progress handler is detached so that late progress events cannot move
                    // the bar after this item is finished.
                    progress.ProgressChanged -= onProgressChanged;
                }
            }

            return (isAbortedByError, showCantDownloadAlert);
        }

        /// <summary>
        /// A failed delete is ignored. A leftover partial file is preferred over interrupting the
        /// download flow.
        /// </summary>
        private static void RemoveNotCompletedFile(string destFile)
        {
            try
            {
                if (File.Exists(destFile))
                {
                    File.Delete(destFile);
                }
            }
            catch
            {

            }
        }

        // for correcting the name of the downloading file if it exists
        private string CorrectDestinationFileName(string mediaDirectory, string mediaFilename)
        {
            var destFile = new FileInfo(Path.Combine(mediaDirectory, mediaFilename));
            if (destFile.Exists)
            {
                // The rename prompt is a dialog, so it is marshalled to the UI thread when called
                // from a worker. The lambda reassigns destFile, and that result is read after
                // Invoke returns.
                Action action = () => destFile = RenameFileWithDialog(destFile.FullName);
                if (this.View is PlanMainPanelView planMainPanel && planMainPanel.InvokeRequired)
                {
                    planMainPanel.Invoke(action);
                }
                else
                {
                    action();
                }
            }
            return destFile?.FullName;
        }

        private void DisplayCannotDownloadAlert()
        {
            CustomMessageBoxHelper.CreateSimpleDialog(WorkItem.Services.Get<IFTMMessageBoxService>(), GlobalStrings.CannotDownloadFileAlbumWALKTitle, GlobalStrings.CannotDownloadFileAlbumWALKMessage).ShowDialog();
        }

        // for getting a new name
        protected FileInfo RenameFileWithDialog(string fileName)
        {
            try
            {
                string tempname = fileName;

                // Keeps asking until the name is valid, and returns null if the user cancels. Any
                // exception falls back to an automatic numbered name.
                while (!RenameFileDialog.IsValidFileName(tempname))
                {
                    // Each retry opens the dialog with the original name, not the last one the
                    // user typed.
                    using (RenameFileDialog dlg = new RenameFileDialog(fileName))
                    {
                        if (dlg.ShowDialog(Shared.FTMApplicationContext.Instance.MainForm) == DialogResult.Cancel)
                        {
                            return null;
                        }

                        tempname = dlg.FileName;
                    }
                }
                return new FileInfo(tempname);
            }
            catch
            {
                return RenameFile(fileName);
            }
        }

        // for getting a new name
        protected virtual FileInfo RenameFile(string filename)
        {
            string dir = Path.GetDirectoryName(filename);
            string name = Path.GetFileNameWithoutExtension(filename);
            string ext = Path.GetExtension(filename);

            // Tries name_1.ext, name_2.ext and so on, returning the first name that does not
            // exist. For example, photo.jpg becomes photo_1.jpg if that name is free.
            for (int i = 1;; i++)
            {
                FileInfo fi = new FileInfo(Path.Combine(dir, $"{name}_{i}{ext}"));
                if (!fi.Exists)
                {
                    return fi;
                }
            }
        }

        private CommandStatus CheckCommandStatus()
        {
            if ((WorkItem.Services.Get<IDataService>() as DataManager)?.IsReadOnly ?? true)
            {
                return CommandStatus.Disabled;
            }
            if (!WorkItem.RootWorkItem.Services.Get<ICloudSyncService>().IsLoggedIn)
            {
                return CommandStatus.Disabled;
            }
            return CommandStatus.Enabled;
        }

        /// <summary>
        /// Open a FTM database
        /// <remarks>Method Added to spawn a new window</remarks>
        /// </summary>
        public void OpenFtmDatabaseInNewWindow(string filename)
        {
            try
            {
                Process p = new Process();
                p.StartInfo.FileName = Application.ExecutablePath;
                // Starts a second instance of this program with /F and the quoted file path. Any
                // failure to start it is ignored.
                p.StartInfo.Arguments = $"/F \"{filename}\"";
                p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                p.Start();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Shows the dash board.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        [CommandHandler("OpenTreeDashBoard")]
        public void OpenTreeDashBoard(object sender, EventArgs e)
        {
            bool initializedwin = false;
            TreeDashBoardViewModel viewmodel;
            // The window is created once and reused. A new window only refreshes through its
            // initial setup; a reused window calls Update unless a view was requested in shared
            // state.
            if (_treeDashBoardWindow == null)
            {
                viewmodel = new TreeDashBoardViewModel(WorkItem);
                _treeDashBoardWindow = new TreeDashBoardWindow
                {
                    DataContext = viewmodel
                };
                new System.Windows.Interop.WindowInteropHelper(_treeDashBoardWindow).Owner = System.Windows.Forms.Application.OpenForms[0].Handle;
                viewmodel.ThisWin32Window = FTM.UI.PlanModule.Views.TreeDashBoard.Helpers.WpfExtensions.GetIWin32Window(_treeDashBoardWindow);
                initializedwin = true;
            }
            else
            {
                viewmodel = _treeDashBoardWindow.DataContext as TreeDashBoardViewModel;
            }
            if (viewmodel == null)
            {
                return;
            }
            var viewStateObject = WorkItem.RootWorkItem.State["TreeDashBoardView"];
            if (viewStateObject is TreeDashBoardViewModel.TreeDashBoardView view)
            {
                viewmodel.SwitchToView(view);
            }
            else
            {
                if (!initializedwin)
                {
                    viewmodel.Update();
                }
            }
            viewmodel.OnShowDialogRequest();
        }

        /// <summary>
        /// Closes the dash board.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        [CommandHandler("HideTreeDashBoard")]
        public void HideTreeDashBoard(object sender, EventArgs e)
        {
            (_treeDashBoardWindow?.DataContext as TreeDashBoardViewModel)?.OnHideRequest();
        }

        /// <summary>
        /// Command handler for the 'RenameFtmDatabase' command
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [CommandHandler("RenameFtmDatabase")]
        public void RenameFtmDatabase(object sender, EventArgs e)
        {
            // Uses the open tree unless the command names a file explicitly.
            string ftmFilename = this._currFtmDatabase;
            if (e is Shared.EventArgs<string>)
            {
                ftmFilename = ((Shared.EventArgs<string>)e).Data;
            }

            RenameFtmDatabase(ftmFilename);
        }

        /// <summary>
        /// Shows the rename dialog and completes the rename.
        /// </summary>
        /// <param name="filename"></param>
        public void RenameFtmDatabase(string filename)
        {
            using (var dlg = new RenameDialog())
            {
                string currFilename = this._currFtmDatabase;
                // Error check - make sure the file exists
                if (!System.IO.File.Exists(filename))
                {
                    MessageBox.Show(string.Format(GlobalStrings.Project_FileNotFound, filename), GlobalStrings.PlanRenameDB, MessageBoxButtons.OK);
                    FTM.Shared.Settings.Default.MRU.Remove(FTM.Shared.Settings.Default.MRU.Find(filename));
                    return;
                }

                FileInfo fi = new FileInfo(filename);

                // Remove '.FTM' suffix from project name
                if (-1 != fi.Name.ToUpper().LastIndexOf(GlobalStrings.FTMProjectExtension.ToUpper()))
                {
                    dlg.ProjectName = fi.Name.Substring(0, fi.Name.ToUpper().LastIndexOf(GlobalStrings.FTMProjectExtension.ToUpper()));
                }
                else
                {
                    dlg.ProjectName = fi.Name;
                }
                dlg.ProjectPath = fi.DirectoryName;

                // Is this the currently open file
                dlg.IsCurrentProject = filename.Equals(currFilename, System.StringComparison.InvariantCultureIgnoreCase);

                if (DialogResult.OK == dlg.ShowDialog())
                {
                    // Check to see if the rename file name is the current project
                    if (dlg.FullProjectName != currFilename)
                    {
                        this.DoRenameFtmDatabase(dlg.FullProjectName, fi);
                    }
                }
            }
        }

        /// <summary>
        /// Moves a file to the recycle bin, tagging a failure with the file path
        /// </summary>
        /// <param name="filePath"></param>
        private static void RecycleFile(string filePath)
        {
            try
            {
                FTM.Shared.ShellUtils.Recycle(filePath);
            }
            catch (Exception ex)
            {
                // The path is attached to the exception so that HandleSharingViolationError can
                // name the locked file. The exception is then rethrown.
                ex.Data.Add(ExceptionDataFilePathKey, filePath);

                throw;
            }
        }

        private const string ExceptionDataFilePathKey = "FTM_FilePath";

        private static void ShowFileAlreadyOpenErrorDlg(string filePath)
        {
            MessageBox.Show(string.Format(GlobalStrings.PlanOpenDB_FileAlreadyOpen, Path.GetFileName(filePath).ToString()), GlobalStrings.PlanOpenDB_FileAlreadyOpenTitle);
        }

        /// <summary>
        /// Order matters: close the open tree, move the media folder, log and sync data, rename the
        /// tree file, fix the MRU, reopen the tree, then rewrite media paths. The paths can only be
        /// rewritten after the reopen, because the reopen loads a new data manager.
        /// </summary>
        internal void DoRenameFtmDatabase(string newFile, System.IO.FileInfo fi)
        {
            try
            {
                string tempFilename = fi.FullName;
                bool reopenDatabase = false;

                // Error check - If the to-be-renamed file is the current file, then close the file
                if (tempFilename == this._currFtmDatabase)
                {
                    var db = WorkItem.Services.Get<IDataService>() as DataManager;
                    if (db != null)
                    {
                        ((IDbManagersProvider)db.NextDB).DbSettingsManager.RenameToFileName = newFile;
                    }


                    this.WorkItem.RootWorkItem.State["CommandExecutionResult"] = true;
                    this.WorkItem.RootWorkItem.Commands["CloseFtmDatabase"].Execute();

                    if (this.WorkItem.RootWorkItem.State["CommandExecutionResult"] as bool? == true)
                    {
                        reopenDatabase = true;
                    }
                    else
                    {
                        return;
                    }
                }

                // Update the media folder to the current file name
                string mediaFolder = FTM.Shared.FileUtils.GetMediaDirectory(tempFilename);
                string newMediaFolder = FTM.Shared.FileUtils.GetMediaDirectory(newFile);
                string currentSyncMappingsDbFile = FileUtils.GetSyncMappingsDbFilePath(tempFilename);
                string newSyncMappingsDbFile = FileUtils.GetSyncMappingsDbFilePath(newFile);

                if (Directory.Exists(mediaFolder))
                {
                    if (!Directory.Exists(newMediaFolder))
                    {
                        // If the new folder doesn't exist simply move it since no files will be overwritten
                        Directory.Move(mediaFolder, newMediaFolder);
                    }
                    else
                    {
                        // If the new folder does exist then go through all the media file names in the old folder
                        // and if they exist in the new folder too, instead of overwriting the files we first
                        // move the one in the new folder to the windows recycle bin
                        IntPtr handle = Process.GetCurrentProcess().MainWindowHandle;
                        // Only files inside the old folder are moved. A clashing file in the new
                        // folder is sent to the recycle bin, not overwritten.
                        IList<string> mediaFilesInCurrFolder = this.GetMediaList(tempFilename);

                        foreach (string mediaFile in mediaFilesInCurrFolder)
                        {
                            if (mediaFile.Contains(mediaFolder))
                            {
                                string newMediaFile = System.IO.Path.Combine(newMediaFolder, System.IO.Path.GetFileName(mediaFile));
                                if (System.IO.File.Exists(newMediaFile))
                                {
                                    RecycleFile(newMediaFile);
                                }
                                System.IO.File.Move(mediaFile, newMediaFile);
                            }
                        }

                        // Could leave the folder empty if all files saved to new folder
                        // User may have associated a manually-created folder
                        string[] remainingFiles = Directory.GetFiles(mediaFolder);
                        string[] remainingFolders = Directory.GetDirectories(mediaFolder);
                        // The old media folder is deleted only if it ended up empty, with no files
                        // or subfolders.
                        if (remainingFiles == null || remainingFiles.Length == 0)
                        {
                            if (remainingFolders == null || remainingFolders.Length == 0)
                            {
                                try
                                {
                                    Directory.Delete(mediaFolder);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }

                //  Rename import log file, if it exists
                string currentLogFile;
                string newLogFile;
                currentLogFile = tempFilename + ".import.log";
                newLogFile = newFile + ".import.log";
                if (System.IO.File.Exists(currentLogFile))
                {
                    System.IO.File.Move(currentLogFile, newLogFile);
                }

                // Update the sync state and rename the sync mappings database
                UpdateSyncState(newFile, oldFile: tempFilename);
                if (File.Exists(currentSyncMappingsDbFile))
                {
                    try
                    {
                        File.Move(currentSyncMappingsDbFile, newSyncMappingsDbFile);
                    }
                    catch
                    {
                        try
                        {
                            File.Delete(newSyncMappingsDbFile);
                            File.Copy(currentSyncMappingsDbFile, newSyncMappingsDbFile);
                        }
                        catch { }
                    }
                }
                // Lastly, rename the project file itself
                fi.MoveTo(newFile);

                // reset the MRU to point to the new project name
                FTM.Shared.Settings.Default.MRU.Remove(FTM.Shared.Settings.Default.MRU.Find(tempFilename));
                FTM.Shared.Settings.Default.MRU.Add(new MRUItem(newFile));

                // reopen database if we had closed it.
                if (reopenDatabase)
                {
                    // Not to create history again within RenameFtmDatabase
                    this.OpenFtmDatabase(newFile, true, newFile);
                }
                else if (this._currFtmDatabase != null)
                {
                    // The default rename action shifted the current DB from position 1 in the MRU.
                    // Remove and add to position 1
                    MRUItem mruItem = new MRUItem(this._currFtmDatabase);
                    mruItem.LastAccessed = mruItem.LastAccessed.AddSeconds(1);
                    FTM.Shared.Settings.Default.MRU.Add(mruItem);
                }

                // We need to check the media Href's and change the path to the new dbname's media folder if
                // it has changed. This needs to take place after the OpenFtmDatabase call above as that will cause
                // the application context to load a new media engine.
                var dataManager = WorkItem.Services.Get<IDataService>() as DataManager;
                if (dataManager != null)
                {
                    foreach (var media in dataManager.Media.GetAll())
                    {
                        // Media paths under the old folder are rewritten to the new folder by
                        // plain text replacement.
                        if (media.Filename.Contains(mediaFolder))
                        {
                            media.Filename = media.Filename.Replace(mediaFolder, newMediaFolder);
                        }
                    }
                }
                // Trigger event handler
                FileMruChanged?.Invoke(this, new EventArgs());

                var dashboardObj = (this._treeDashBoardWindow?.DataContext as TreeDashBoardViewModel);
                dashboardObj?.MRUChanged();
            }
            catch (Exception ex)
            {
                if (!HandleSharingViolationError(ex))
                {
                    MessageBox.Show(ex.Message, GlobalStrings.PlanRenameDB_UnableToRename, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private static void UpdateSyncState(string newFile, string oldFile)
        {
            var projs = new SyncProjects(true, false);
            // SingleOrDefault throws if more than one sync project refers to the old path. In
            // DoRenameFtmDatabase, this is caught and reported as a rename failure.
            var itemToUpdate = projs.GetAllProjects().SingleOrDefault(p => p.Value?.FtmFilePath?.Equals(oldFile) == true || p.Value?.ProjectFile?.Equals(oldFile) == true).Value;
            if (itemToUpdate != null)
            {
                itemToUpdate.FtmFilePath = newFile;
                itemToUpdate.ProjectFile = newFile;
                projs.UpdateProject(itemToUpdate);
                projs.SaveChanges();
            }
        }

        /// <summary>
        /// Command handler for the 'DeleteFtmDatabase' command
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [CommandHandler("DeleteFtmDatabase")]
        public void DeleteFtmDatabase(object sender, EventArgs e)
        {
            bool result;
            string ftmFilename = this._currFtmDatabase;

            if (e is Shared.EventArgs<string>)
            {
                ftmFilename = ((Shared.EventArgs<string>)e).Data;
            }

            this.DeleteFtmDatabase(ftmFilename, out result);
        }

        private void DeleteFtmDatabase(string filename, out bool result)
        {
            result = false;
            // Check if file to be deleted is the current file
            if (filename == FTM.Shared.Settings.Default.CurrentProject)
            {
                this.WorkItem.RootWorkItem.State["CommandExecutionResult"] = true;
                this.WorkItem.RootWorkItem.Commands["CloseFtmDatabase"].Execute();

                if (this.WorkItem.RootWorkItem.State["CommandExecutionResult"] as bool? == false)
                {
                    return;
                }
            }
            using (DeleteDialog dlg = new DeleteDialog())
            {
                // Error check - make sure the file exists
                if (!System.IO.File.Exists(filename))
                {
                    MessageBox.Show(string.Format(GlobalStrings.Project_FileNotFound, filename), GlobalStrings.PlanDeleteDB, MessageBoxButtons.OK);
                    FTM.Shared.Settings.Default.MRU.Remove(FTM.Shared.Settings.Default.MRU.Find(filename));
                    return;
                }

                // Error check - make sure we can Locked the DB for exclusive access 
                if (FileIsLocked(filename))
                {
                    MessageBox.Show(string.Format(GlobalStrings.PlanOpenDB_FileAlreadyOpen, Path.GetFileName(filename)), GlobalStrings.PlanOpenDB_FileAlreadyOpenTitle);
                    return;
                }

                dlg.ProjectName = filename;
                dlg.MediaList = this.GetMediaList(filename);

                if (DialogResult.OK == dlg.ShowDialog())
                {
                    // Attempt to delete the database and associated documnents
                    result = this.DoDeleteFtmDatabase(filename, dlg.FileList);
                }
            }
        }

        /// <summary>
        /// Delete the currently open FTM Database
        /// </summary>
        private bool DoDeleteFtmDatabase(string ftmFilename, List<string> attachedFileList, bool openNextProject = true, bool deleteMediaFolder = true)
        {
            // First check if the ftmFilename is the currently open FTM database and close it if it is
            if (ftmFilename == this._currFtmDatabase)
            {
                var sync = WorkItem.Services.Get<Shared.Services.ISyncService>();
                if (sync != null && sync.SyncIsInProgress)
                {
                    // Cancelling or no cancelling, but sync still must not run in this moment due to we rename/delete the FTM file
                    return false;
                }

                this.WorkItem.RootWorkItem.State["CommandExecutionResult"] = true;
                this.WorkItem.RootWorkItem.Commands["CloseFtmDatabase"].Execute();

                if (this.WorkItem.RootWorkItem.State["CommandExecutionResult"] as bool? == false)
                {
                    return false;
                }
            }

            // Now delete the FTM database AND the side car files in AppData
            try
            {
                if (System.IO.File.Exists(ftmFilename))
                {
                    RecycleFile(ftmFilename);
                    FileInfo file = new FileInfo(ftmFilename);

                    // Continue only when the file has actually been moved to the recycle bin
                    if (!file.Exists)
                    {
                        // remove import log in the same location as FTM file, if it exists
                        DirectoryInfo dir = file.Directory;
                        // An import log is recycled only when its own tree file no longer exists,
                        // so logs of other trees in the folder are kept.
                        foreach (FileInfo mediaFile in dir.GetFiles("*.import.log"))
                        {
                            string fileName = mediaFile.FullName;
                            string parentFileName = fileName.Replace(".import.log", "");
                            if (!File.Exists(parentFileName))
                            {
                                RecycleFile(fileName);
                            }
                        }

                        // If user saved backup files directly into my-projects together with FTM file
                        // move it to the windows recycle bin as well
                        foreach (FileInfo backupFile in dir.GetFiles($"{Path.GetFileNameWithoutExtension(ftmFilename)}.*.xml"))
                        {
                            RecycleFile(backupFile.FullName);
                        }

                        var syncService = WorkItem.RootWorkItem.Services.Get<Shared.Services.ISyncService>(true) as FTM.Sync.Manager.SyncManager;
                        if (syncService != null)
                        {
                            try
                            {
                                var currSyncState = FTM.Sync.Manager.SyncManager.GetCurrentState(FileUtils.GetSyncMappingsDbFilePath(ftmFilename), false);

                                // Deleting in cloud if needed
                                syncService.DeleteDatabase(ftmFilename, currSyncState);
                            }
                            catch { }
                        }

                        // remove UPGRADE .TMP file in the same location as FTM file, if it exists
                        var upgradeTempFile = ftmFilename.Substring(0, ftmFilename.LastIndexOf(".")) + ".tmp";
                        if (System.IO.File.Exists(upgradeTempFile))
                        {
                            RecycleFile(upgradeTempFile);
                        }

                        // Remove the media folder associated with the FTM file
                        if (deleteMediaFolder)
                        {
                            if (attachedFileList != null && attachedFileList.Count > 0)
                            {
                                // The attached files are recycled in parallel. A failure surfaces
                                // as an AggregateException, which HandleSharingViolationError
                                // unwraps.
                                Parallel.ForEach(attachedFileList, RecycleFile);
                            }

                            // if all files in media folder are removed then remove folder too
                            string mediaFolder = ftmFilename.Substring(0, ftmFilename.LastIndexOf(".")) + " Media";
                            // The media folder is recycled only if it contains no files.
                            if (Directory.Exists(mediaFolder))
                            {
                                bool dirEmpty = !Directory.EnumerateFiles(mediaFolder).Any();
                                if (dirEmpty)
                                {
                                    ShellUtils.Recycle(mediaFolder);
                                }
                            }
                        }

                        // Remove it from the MRU list before changing a flag with better timing
                        FTM.Shared.Settings.Default.MRU.Remove(FTM.Shared.Settings.Default.MRU.Find(ftmFilename));

                        FileMruChanged?.Invoke(this, new EventArgs());

                        // The next MRU entry is opened only when the deleted file was the one
                        // open. By now the close has already cleared the tracked file, so this
                        // branch only runs when the tree was not open.
                        if (openNextProject && ftmFilename == this._currFtmDatabase)
                        {
                            // Open a project on the MRU list (first in existence will be the next MRU in MRU.bin)
                            if (FTM.Shared.Settings.Default.MRU.Count > 0)
                            {
                                this.OpenFtmDatabase(FTM.Shared.Settings.Default.MRU[0].Filename);
                            }
                        }
                    }
                }
                else
                {
                    MessageBox.Show(string.Format(GlobalStrings.FileDoesNotExistItWillBeRemovedFromTheMyprojectsList, ftmFilename), GlobalStrings.DeleteProject, MessageBoxButtons.OK);
                    FTM.Shared.Settings.Default.MRU.Remove(FTM.Shared.Settings.Default.MRU.Find(ftmFilename));
                    FileMruChanged?.Invoke(this, new EventArgs());
                }
                return true;
            }
            catch (Exception ex)
            {
                if (!HandleSharingViolationError(ex))
                {
                    MessageBox.Show(ex.Message, GlobalStrings.PlanDeleteDB_UnableToDelete, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return false;
            }
        }

        /// <summary>
        /// Examines an exception thrown from an operation at a lower level to determine if it is related to a sharing violation
        /// and if so displays an appropriate message to the user. Returns true if a user message is handled. False if not
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        private static bool HandleSharingViolationError(Exception ex)
        {
            // Looks at the first Win32Exception, either directly or inside an AggregateException,
            // and reads the path from its Data.
            var winEx = ex is AggregateException aggEx ?
                aggEx.InnerExceptions.FirstOrDefault(iex => iex is Win32Exception) as Win32Exception :
                ex as Win32Exception;

            if (winEx != null && winEx.NativeErrorCode == FileUtils.ErrorCodes.ERROR_SHARING_VIOLATION && winEx.Data.Contains(ExceptionDataFilePathKey))
            {
                ShowFileAlreadyOpenErrorDlg((string)winEx.Data[ExceptionDataFilePathKey]);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Call method to check if file is locked
        /// </summary>
        /// <param name="strFullFileName"></param>
        /// <returns></returns>
        public bool FileIsLocked(string strFullFileName)
        {
            bool blnLockStatus = false;
            try
            {
                // OpenOrCreate creates an empty file if the path does not exist, so callers check
                // that the file exists before calling this.
                System.IO.File.Open(strFullFileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read, System.IO.FileShare.None).Close();
            }
            catch (Exception)
            {
                blnLockStatus = true;
            }
            return blnLockStatus;
        }

        /// <summary>
        /// Login to Ancestry
        /// </summary>
        internal void Login()
        {
            if (WorkItem.Services.Get<IConnectionManager>(true).ConnectionState != ConnectionState.Online)
            {
                AncestryCustomMessageBoxHelper.ShowNoNetworkAlert(WorkItem.Services.Get<IFTMMessageBoxService>());
            }
            else
            {           
                FTMSecurity.EnableLoginDialog();
                FTMSecurity.Login(false);
            }
        }

        /// <summary>
        /// Call Ancestry logout function
        /// </summary>
        internal void Logout()
        {
            FTMSecurity.DisableLoginDialog();
            FTMSecurity.Logout();
        }

        /// <summary>
        /// Disables the login button while a sync runs
        /// </summary>
        private void SyncSrv_OnSyncBegin()
        {            
            View.DisableAncesrtyLoginButton(true);
        }

        /// <summary>
        /// Enables the login button again when a sync ends
        /// </summary>
        private void SyncSrv_OnSyncEnd()
        {
            this.View.DisableAncesrtyLoginButton(false);
        }

        #endregion

        /// <summary>
        ///  Returns the project tab onto which all the project specific tabs are added
        /// </summary>
        /// <returns></returns>
        public PlanProjectTabView GetProjectTabView()
        {
            var projTabView = _projectTabView;
            if (projTabView == null)
            {
                // Created once and cached, so later calls return the same tab view.
                _projectTabView = projTabView = WorkItem.Items.AddNew<PlanProjectTabView>();
            }
            return projTabView;
        }

        /// <summary>
        /// Command handler for the 'Plan_View_Current' command
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [CommandHandler("Plan_View_Current")]
        public void OnPlanViewCurrent(object sender, EventArgs e)
        {
            this.WorkItem.RootWorkItem.Commands["Plan_View"].Execute();

            // Note that the actual view onto which the current project tab is being placed will be activated related to WI 26820
            View.DisplayCurrentProjectTab();
        }

        /// <summary>
        /// Locations the dashboard can ask for
        /// </summary>
        private enum PLNDashboardLocationID : int
        {
            kPLNDashboardLocationIDRoot = 1,
            kPLNDashboardLocationIDAccount = 2,
            kPLNDashboardLocationIDTrees = 3,
            kPLNDashboardLocationIDCommunity = 4,
            kPLNDashboardLocationIDMessages = 5,
            kPLNDashboardLocationIDMessageBoards = 6,
            kPLNDashboardLocationIDConnectActivity = 7,
            kPLNDashboardLocationIDRecentActivity = 8,
        }
    } // End of class
} // End of namespace
