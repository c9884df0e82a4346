/*
 * A WinForms view for starting a family-tree project. It has a header (a label plus an
 * ElementHost), a row of option radio buttons, and a content panel that shows one of several
 * cached sub-panels at a time. Setting the injected presenter links the view back to it and builds
 * every sub-panel in CreateViews. The Open* methods then swap the displayed sub-panel and reset
 * the header while newProjectPanel is temporarily hidden. Connection and login changes that arrive
 * while another sub-panel is showing are kept in flags and fields, and OpenDownloadView replays
 * them to the download sub-panel. The sub-panel fields stay null until the presenter is set, so
 * the presenter must be assigned before the interface methods are used.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;


using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;

using FTM.Shared;
using FTM.Connectivity;
using FTM.UI.Common;
using ProgramSettingsInfoChanged = FTM.UI.Common.ProgramSettingsInfoChanged;
using WebServiceProxies;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.FamilySearchPanel;

namespace FTM.UI.PlanModule
{
    /// <summary>
    /// Keeps the control out of the designer toolbox; the SmartPart attribute marks it as a
    /// CompositeUI view.
    /// </summary>
    [ToolboxItem(false)]
    [SmartPart]
    public class PlanNewProjectPanel : UserControl, IPlanNewProjectPanel
    {
        /// <summary>
        /// Pixel height given to panelHeader by CreateViews and by most Open* methods; OpenGedzView
        /// and OpenCloudSyncView leave the height unchanged.
        /// </summary>
        private const int defaultHeaderWidth = 22;

        /// <summary>
        /// Public and never assigned in this class, so every use goes through ?. and is skipped
        /// while it is null.
        /// </summary>
        public PlanMainPanelView _mainPanel;
        /// <summary>
        /// The sub-panel fields below are created once in CreateViews and reused; EnableView moves
        /// one of them at a time into contentPanel.
        /// </summary>
        public CreateProjectPanel _createView;
        public ImportFilePanel _importView;
        public AncestryTreePanelNew _ancestryView;
        /// <summary>
        /// A second AncestryTreePanelNew built with gedzDownload true; chkLinkDownload picks
        /// between this instance and _ancestryView.
        /// </summary>
        public AncestryTreePanelNew _gedzView;
        public IFamilySearchPanel _familySearchView;
        public AncestryCloudSyncPanel _ancestryCloudSyncPanel;

        /// <summary>
        /// This add-in's service.
        /// </summary>
        private global::Sync.SMK.ICloudSyncService _service;

        /// <summary>
        /// Track whether connectivity has changed while the New Project panel was hidden.
        /// </summary>
        /// <remarks>Useful to signal to the contained downloading panel the connection has
        /// changed and the UI elements should be adjusted accordingly.</remarks>
        private bool _connectionStateChanged = false;
        /// <summary>
        /// Last state passed to ConnectionStateChanged; null until the first notification, in which
        /// case OpenDownloadView asks the connection manager instead.
        /// </summary>
        private ConnectionState? _connectionState;

        /// <summary>
        /// Track whether the user has logged-in while the New Project panel was hidden.
        /// </summary>
        /// <remarks>Useful to signal to the contained downloading panel the login
        /// state has changed and that the UI should be adjusted accordingly.</remarks>
        private bool _loginStateChanged = true;
        /// <summary>
        /// Filled lazily by OpenDownloadView and never cleared by this class.
        /// </summary>
        private bool? _isUserLoggedIn; // IsLoggedIn is a known bottleneck, so the cached value can be used

        /// <summary>
        /// Designer-built controls; InitializeComponent applies their text and layout from the
        /// resource file.
        /// </summary>
        private IContainer components;
        private Label labelGettingStarted;
        private SaveFileDialog dialogSaveProject;
        private Panel contentPanel;
        private CaptionPanel newProjectPanel;
        private Label labelDivider;
        private TableLayoutPanel panelOptions;
        private RadioButton rbtnCreate;
        private RadioButton rbtnImport;
        private RadioButton rbtnDownload;
        private CheckBox chkLinkDownload;
        private ToolTip toolTip1;
        private TableLayoutPanel panelLayout;
        private RadioButton rbtnFamilySearch;
        private Panel panelHeader;
        private ElementHost elementHostInHeader;

        /// <summary>
        /// ObjectBuilder creates a new presenter and passes it to this setter during build-up.
        /// </summary>
        [CreateNew]
        public PlanNewProjectPanelPresenter Presenter
        {
            set
            {
                // The presenter is stored before CreateViews runs because every sub-panel
                // constructor receives _presenter.
                _presenter = value;
                _presenter.View = (IPlanNewProjectPanel) this;
                CreateViews();
            }
        }
        private PlanNewProjectPanelPresenter _presenter;

        /// <summary>
        /// The options row starts collapsed to zero height and hidden; the handlers subscribed here
        /// keep the caption padding and the header label width in step with later changes.
        /// </summary>
        public PlanNewProjectPanel()
        {
            InitializeComponent();
            rbtnDownload.Image = GlobalResources.AncestrySync_mini;
            SetDisplayColors();
            newProjectPanel.CaptionVisibleChanged += new EventHandler(NewProjectPanel_CaptionVisibleChanged);
            panelOptions.Height = 0;
            panelOptions.Visible = false;
            this.SizeChanged += new EventHandler(PlanNewProjectPanel_SizeChanged);
            elementHostInHeader.VisibleChanged += new EventHandler(ElementHostInHeader_VisibleChanged);
        }

        /// <summary>
        /// Pushes content below the caption when it is shown; for example, CaptionHeight 27 gives a
        /// top padding of 28, and a hidden caption gives 0.
        /// </summary>
        private void NewProjectPanel_CaptionVisibleChanged(object sender, EventArgs e)
        {
            Padding pad = newProjectPanel.Padding;
            pad.Top = newProjectPanel.CaptionVisible ? newProjectPanel.CaptionHeight + 1 : 0;
            newProjectPanel.Padding = pad;
        }

        /// <summary>
        /// Showing or hiding the header host changes how much room the label gets, so the width is
        /// recomputed.
        /// </summary>
        private void ElementHostInHeader_VisibleChanged(object sender, EventArgs e)
        {
            this.UpdateLabelStartWithTreeVault();
        }

        private void PlanNewProjectPanel_SizeChanged(object sender, EventArgs e)
        {
            this.UpdateLabelStartWithTreeVault();
        }

        /// <summary>
        /// Item1 is the logged-in flag. The UI work is marshalled with Invoke when the event
        /// arrives off the UI thread. When logged in, the host is raised above the label; otherwise
        /// the label covers it.
        /// </summary>
        private void Service_LoginStateChanged(object sender, Tuple<bool, string> t)
        {
            var action = new Action(() =>
            {
                if (t.Item1) { this.elementHostInHeader.BringToFront(); }
                else { this.elementHostInHeader.SendToBack(); }
                this.UpdateLabelStartWithTreeVault();
            });
            if (this.InvokeRequired) { this.Invoke(action); }
            else { action(); }
        }

        /// <summary>
        /// Makes the label end where the header host begins. It does this only when the service
        /// reports a login and the host is visible; a missing service counts as logged out. For
        /// example, Width 600, host width 200 and right margin 3 give a label width of 397. If the
        /// control is narrower than host plus margin, the width becomes 0 instead of negative.
        /// Otherwise the label spans the full width.
        /// </summary>
        private void UpdateLabelStartWithTreeVault()
        {
            if ((this._service?.IsLoggedIn ?? false) && this.elementHostInHeader.Visible)
            {
                if (this.Width > elementHostInHeader.Width + this.labelGettingStarted.Margin.Right)
                {
                    this.labelGettingStarted.Width = this.Width - elementHostInHeader.Width - this.labelGettingStarted.Margin.Right;
                }
                else
                {
                    this.labelGettingStarted.Width = 0;
                }
            }
            else
            {
                this.labelGettingStarted.Width = this.Width;
            }
        }

        /// <summary>
        /// Replaces the designer's fixed colours with the shared settings. It runs at construction
        /// and again when a Colors preference change arrives.
        /// </summary>
        private void SetDisplayColors()
        {
            BackColor = FTM.Shared.Settings.Default.ControlLightColor;
            newProjectPanel.BackColor = FTM.Shared.Settings.Default.ControlLightColor;
            newProjectPanel.BorderColor = FTM.Shared.Settings.Default.GrayTextColor;
            newProjectPanel.CaptionForeColor = FTM.Shared.Settings.Default.ControlTextColor;
            newProjectPanel.CaptionGradientBegin = FTM.Shared.Settings.Default.ControlDarkColor;
            newProjectPanel.CaptionGradientEnd = FTM.Shared.Settings.Default.ControlDarkDarkColor;
            labelDivider.BackColor = FTM.Shared.Settings.Default.GrayTextColor;
        }

        /// <summary>
        /// Runs once, from the Presenter setter.
        /// </summary>
        private void CreateViews()
        {
            labelGettingStarted.Text = GlobalStrings.GettingStartedNewTree;
            panelHeader.Height = defaultHeaderWidth;
            labelDivider.Visible = true;

            //Find out if service exists, we don't want our screen to look different if service is disabled
            _service = _presenter.WorkItem.Services.Get<global::Sync.SMK.ICloudSyncService>();
            // A simulated logged-out notification puts the header into its logged-out layout
            // before the real event is subscribed, even when no service exists.
            Service_LoginStateChanged(this, new Tuple<bool, string>(false, ""));
            if (_service != null)
            {
                // Adjusts the header when the login state changes
                _service.LoginStateChanged += this.Service_LoginStateChanged;
            }

            // create (and cache) our sub-panels
            _createView = new CreateProjectPanel() { Presenter = _presenter };
            // Each sub-panel is given the same presenter, so they all act on one work item.
            _importView = new ImportFilePanel(_presenter);
            _ancestryView = new AncestryTreePanelNew(_presenter, gedzDownload: false);
            _gedzView = new AncestryTreePanelNew(_presenter, gedzDownload: true);
            _familySearchView = new FamilySearchPanelHost(this._presenter);
            _ancestryCloudSyncPanel = new AncestryCloudSyncPanel(_presenter);
            // set the initial/default sub-panel view
            EnableView(_createView);
            //Always hide elementHost in header until a CloudSync is involved
            elementHostInHeader.Visible = false;
        }

        /// <summary>
        /// Hides the divider only while the cloud sync panel is the chosen view.
        /// </summary>
        private void ApplyCloudUISetting(INewProjectPanel view)
        {
            if (view == _ancestryCloudSyncPanel)
            {
                labelDivider.Visible = false;
            }
            else
            {
                labelDivider.Visible = true;
            }
        }

        /// <summary>
        /// Swaps the content only when the view differs from the current first child, so
        /// re-selecting the shown view does nothing. Clearing Controls detaches the old panel
        /// without disposing it, so the cached instance can be shown again. The cast requires every
        /// view to be a Control.
        /// </summary>
        private void EnableView(INewProjectPanel view)
        {
            if (contentPanel.Controls.Count == 0 || contentPanel.Controls[0] != (Control) view)
            {
                contentPanel.SuspendLayout();
                contentPanel.Controls.Clear();
                contentPanel.Controls.Add((Control) view);
                contentPanel.Controls[0].Dock = DockStyle.Fill;
                contentPanel.ResumeLayout();
            }
        }

        /// <summary>
        /// Switches straight to the import view and fills its fields, without hiding the panel or
        /// changing the header text.
        /// </summary>
        public void InitiateImportView(string fileToImport, string projectName)
        {
            panelOptions.Visible = false;
            rbtnImport.Checked = true;
            this.EnableView(_importView);
            _importView.SetDisplayFields(fileToImport, projectName);
        }

        /// <summary>
        /// The Tag strings "1" to "4" are set in InitializeComponent. "1", and any other unmatched
        /// non-empty value, falls to the default branch and shows the create view.
        /// </summary>
        private void rbtnProjectType_Clicked(object sender, EventArgs e)
        {
            string value = string.Empty;
            if (sender is RadioButton)
                value = ((RadioButton)sender).Tag.ToString();
            else if (sender is Label)
                value = ((Label)sender).Tag.ToString();

            if (string.IsNullOrEmpty(value))
                return;

            switch (value) 
            {
                case "2":
                    panelOptions.Visible = false;
                    rbtnImport.Checked = true;
                    chkLinkDownload.Visible = false;
                    EnableView(_importView);
                    break;
                // Download does not call EnableView itself; the check-box handler below picks the
                // online or file-based download panel. This is also the only branch that shows the
                // options row.
                case "3":
                    panelOptions.Visible = true; 
                    rbtnDownload.Checked = true;
                    chkLinkDownload.Visible = true;
                    chkLinkDownload_CheckedChanged(this, null);
                    break;
                case "4":
                    panelOptions.Visible = false;
                    rbtnFamilySearch.Checked = true;
                    chkLinkDownload.Visible = false;
                    EnableView(_familySearchView);
                    break;
                default:
                    panelOptions.Visible = false;
                    rbtnCreate.Checked = true;
                    chkLinkDownload.Visible = false;
                    EnableView(_createView);
                    break;
            }
        }

        /// <summary>
        /// Checked shows the online ancestry panel and unchecked shows the gedz panel; either is
        /// refreshed after being placed in contentPanel.
        /// </summary>
        private void chkLinkDownload_CheckedChanged(object sender, EventArgs e)
        {
            if (chkLinkDownload.Checked)
            {
                this.EnableView(_ancestryView);
                _ancestryView.RefreshDownload();
            }
            else
            {
                this.EnableView(_gedzView);
                _gedzView.RefreshDownload();
            }
        }

        #region IPlanNewProjectPanel Members

        /// <summary>
        /// Forwards the preference flags to the sub-panels that have PreferencesChanged calls here;
        /// _familySearchView is not forwarded.
        /// </summary>
        void IPlanNewProjectPanel.PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info)
        {
            // pass-through to all our sub-panels
            if (_createView != null)
                ((INewProjectPanel)_createView).PreferencesChanged(info);
            if (_importView != null)
                ((INewProjectPanel)_importView).PreferencesChanged(info);
            if (_ancestryView != null)
                _ancestryView.PreferencesChanged(info);
            if (_ancestryView != null)
                _gedzView.PreferencesChanged(info);
            if (_ancestryCloudSyncPanel != null)
                _ancestryCloudSyncPanel.PreferencesChanged(info);

            // The settings value is a flag set, so a nonzero bitwise AND with Colors means colours
            // were among the changes.
            if ((info & ProgramSettingsInfoChanged.SettingsChanged.Colors) != 0)
                SetDisplayColors();
        }

        /// <summary>
        /// Both clear calls touch controls, so a call from a worker thread is re-run on the UI
        /// thread through Invoke.
        /// </summary>
        void IPlanNewProjectPanel.ClearForms()
        {
            if (InvokeRequired) { // clear forms can be called from non-UI thread
                Invoke(new MethodInvoker(this.InnerClearForms));
                return;
            }
            InnerClearForms();
        }

        private void InnerClearForms() {
            _createView.ClearDisplayFields();
            _importView.ClearDisplayFields();
        }


        /// <summary>
        /// The cloud sync panel is told it is being unloaded before any switch, even if it is not
        /// the view currently shown.
        /// </summary>
        void IPlanNewProjectPanel.OpenNewTreeView()
        {
            if (_ancestryCloudSyncPanel != null)
            {
                this._ancestryCloudSyncPanel.Unloaded();
            }
            
            // Hides newProjectPanel for the rest of the block; disposing restores visibility,
            // unless it was already hidden.
            using (BeginChangeControlVisibility(this.newProjectPanel, false)) //hide so layout changes aren't visible to the user
            {
                this.elementHostInHeader.Visible = false;
                labelGettingStarted.Text = GlobalStrings.GettingStartedNewTree;
                panelHeader.Height = defaultHeaderWidth;
                this.SetCaptionVisibility(true);

                _mainPanel?.DisplayNewProjectTab();
                panelOptions.Visible = false;
                rbtnCreate.Checked = true;
                this.EnableView(_createView);
            }
        }

        /// <summary>
        /// Prepares the import view, then hands it the given file name.
        /// </summary>
        void IPlanNewProjectPanel.OpenImportView(string filename)
        {
            PrepareImportView();
            _importView.SetFile(filename);
        }

        /// <summary>
        /// Prepares the import view and opens the file browser only when launchBrowse is true.
        /// </summary>
        void IPlanNewProjectPanel.OpenImportView(bool launchBrowse)
        {
            PrepareImportView();
            if (launchBrowse)
            {
                _importView.BrowseForFile();
            }
        }

        /// <summary>
        /// Shared setup for both OpenImportView overloads; it mirrors OpenNewTreeView but uses the
        /// import header text and the import view.
        /// </summary>
        private void PrepareImportView()
        {
            if (_ancestryCloudSyncPanel != null)
            {
                this._ancestryCloudSyncPanel.Unloaded();
            }

            using (BeginChangeControlVisibility(this.newProjectPanel, false)) //hide so layout changes aren't visible to the user
            {
                this.elementHostInHeader.Visible = false;
                labelGettingStarted.Text = GlobalStrings.GettingStartedImportTree;
                panelHeader.Height = defaultHeaderWidth;
                this.SetCaptionVisibility(true);

                _mainPanel?.DisplayNewProjectTab();
                panelOptions.Visible = false;
                rbtnImport.Checked = true;
                this.EnableView(_importView);
            }
        }


        /// <summary>
        /// Shows the online download panel, then replays changes that were stored while it was not
        /// displayed.
        /// </summary>
        void IPlanNewProjectPanel.OpenDownloadView()
        {
            if (_ancestryCloudSyncPanel != null)
            {
                this._ancestryCloudSyncPanel.Unloaded();
            }
            using (BeginChangeControlVisibility(this.newProjectPanel, false)) //hide so layout changes aren't visible to the user
            {
                this.elementHostInHeader.Visible = false;
                labelGettingStarted.Text = GlobalStrings.GettingStartedDownloadTree;
                panelHeader.Height = defaultHeaderWidth;

                _mainPanel?.DisplayNewProjectTab();
                this.SetCaptionVisibility(true);
                panelOptions.Visible = false;
                rbtnDownload.Checked = true;
                // If the box was unchecked, this raises CheckedChanged, which already shows and
                // refreshes _ancestryView; the EnableView call after it then does nothing.
                chkLinkDownload.Checked = true;
                this.EnableView(_ancestryView);
            }

            // _loginStateChanged starts true, so the first call always passes here.
            if (_loginStateChanged)
            {
                _loginStateChanged = false;
                if (!_isUserLoggedIn.HasValue) _isUserLoggedIn = FTMSecurity.IsLoggedIn;
                // A refresh is skipped when a connection change is also pending; the connection
                // branch below handles that case.
                if (!_connectionStateChanged) _ancestryView.RefreshDownload(); // this contains a call to IsLoggedIn()
            }
            if (_connectionStateChanged)
            {
                _connectionStateChanged = false;
                if (!_connectionState.HasValue)
                {
                    var cm = _presenter.WorkItem.RootWorkItem.Services.Get<IConnectionManager>();
                    // The pending flag is already cleared, so with no connection manager the
                    // change is dropped rather than retried.
                    if (cm == null) return;
                    _connectionState = cm.ConnectionState;
                }
                _ancestryView.ConnectionStateChanged(_connectionState.Value);
            }

        }

        /// <summary>
        /// Unlike the other Open* methods, this one shows the options row. It also leaves the
        /// header height unchanged and sets the label visible explicitly.
        /// </summary>
        void IPlanNewProjectPanel.OpenGedzView()
        {
            if (_ancestryCloudSyncPanel != null)
            {
                this._ancestryCloudSyncPanel.Unloaded();
            }
            using (BeginChangeControlVisibility(this.newProjectPanel, false)) //hide so layout changes aren't visible to the user
            {
                this.elementHostInHeader.Visible = false;
                labelGettingStarted.Text = GlobalStrings.GettingStartedDownloadTree;
                labelGettingStarted.Visible = true;
                this.SetCaptionVisibility(true);

                _mainPanel?.DisplayNewProjectTab();
                panelOptions.Visible = true;
                rbtnDownload.Checked = true;
                // If the box was checked, the CheckedChanged handler shows and refreshes
                // _gedzView; if it was already unchecked, only the EnableView call below runs,
                // with no refresh.
                chkLinkDownload.Checked = false;
                this.EnableView(_gedzView);
            }
        }
        
        void IPlanNewProjectPanel.OpenFamilySearchView()
        {
            if (_ancestryCloudSyncPanel != null)
            {
                this._ancestryCloudSyncPanel.Unloaded();
            }
            using (BeginChangeControlVisibility(this.newProjectPanel, false)) //hide so layout changes aren't visible to the user
            {
                this.elementHostInHeader.Visible = false;
                labelGettingStarted.Text = GlobalStrings.Lets_Start_Download_From_FamilySearch;
                panelHeader.Height = defaultHeaderWidth;
                this.SetCaptionVisibility(true);

                _mainPanel?.DisplayNewProjectTab();
                panelOptions.Visible = false;
                rbtnFamilySearch.Checked = true;
                this.EnableView(_familySearchView);
            }
        }

        /// <summary>
        /// Shows the cloud sync panel with the caption, header and divider hidden. Loaded is called
        /// only after the using block restores newProjectPanel's visibility.
        /// </summary>
        public void OpenCloudSyncView()
        {
            using (BeginChangeControlVisibility(this.newProjectPanel, false)) // hide so layout changes aren't visible to the user
            {
                //Update header
                labelGettingStarted.Text = GlobalStrings.Lets_Start_Download_From_TreeVault;

                //Hide caption so that secondary controls don't appear for Cloud sync
                panelOptions.Visible = false;
                this.SetCaptionVisibility(false);
                _mainPanel?.DisplayNewProjectTab();

                // make the cloud panel the currently displayed sub-panel
                chkLinkDownload.Checked = true;
                // If the check box changed just before, the ancestry panel was briefly shown and
                // refreshed while newProjectPanel was hidden; this call then replaces it.
                this.EnableView(_ancestryCloudSyncPanel);
            }
            _ancestryCloudSyncPanel.Loaded();
        }

        /// <summary>
        /// Returns an empty disposable when the control already has the requested visibility, so
        /// disposal changes nothing. Otherwise it sets the visibility and returns a disposable that
        /// sets it back.
        /// </summary>
        private IDisposable BeginChangeControlVisibility(Control control, bool isVisible)
        {
            if (control.Visible == isVisible)
            {
                return FTM.Shared.Disposables.Disposable.Empty;
            }
            control.Visible = isVisible;
            return FTM.Shared.Disposables.Disposable.Create(() => control.Visible = !isVisible);
        }

        /// <summary>
        /// The chained assignment gives the header, the caption and the divider the same
        /// visibility.
        /// </summary>
        private void SetCaptionVisibility(bool isVisible)
        {
            this.panelHeader.Visible = this.newProjectPanel.CaptionVisible = this.labelDivider.Visible = isVisible;
        }

        /// <summary>
        /// Stores the state, then delivers it at once to the ancestry or cloud sync panel if that
        /// panel is displayed. Otherwise it sets the pending flag that OpenDownloadView consumes.
        /// The private event is raised in every case.
        /// </summary>
        void IPlanNewProjectPanel.ConnectionStateChanged(ConnectionState cs)
        {
            _connectionState = cs;
            if (contentPanel.Controls.Count > 0 && contentPanel.Controls[0] == _ancestryView)
                _ancestryView.ConnectionStateChanged(cs);
            else if (contentPanel.Controls.Count > 0 && contentPanel.Controls[0] == _ancestryCloudSyncPanel)
                _ancestryCloudSyncPanel.ConnectionStateChanged(cs);
            else
                _connectionStateChanged = true;

            this.ConnectionStateChanged?.Invoke(cs);
        }

        /// <summary>
        /// Subscribed only for the lifetime of the temporary panel in DownloadFromAncestry.
        /// </summary>
        private event Action<ConnectionState> ConnectionStateChanged;

        /// <summary>
        /// Builds a temporary online download panel that receives connection changes while it
        /// exists. The wait cursor is reset before returning when no user is logged in, and before
        /// the modal dialog opens. The handler is removed on both paths before the panel is
        /// disposed.
        /// </summary>
        void IPlanNewProjectPanel.DownloadFromAncestry()
        {
            this.Cursor = Cursors.WaitCursor;

            using (var atd = new AncestryTreePanelNew(_presenter, false))
            {
                this.ConnectionStateChanged += atd.ConnectionStateChanged;
                atd.RefreshDownload();

                // If the user isn't logged in then bail.
                if (!FTMSecurity.IsLoggedIn)
                {
                    this.Cursor = Cursors.Default;
                    this.ConnectionStateChanged -= atd.ConnectionStateChanged;
                    return;
                }

                using (DownloadFromAncestryDialog form = new DownloadFromAncestryDialog(atd))
                {
                    this.Cursor = Cursors.Default;
                    form.ShowDialog();
                }
                this.ConnectionStateChanged -= atd.ConnectionStateChanged;
            }
        }

        /// <summary>
        /// Opening and closing a database both call the same notification on the two panels.
        /// </summary>
        public void FtmDatabaseOpened()
        {
            _ancestryView.FtmDatabaseChanged();
            _ancestryCloudSyncPanel.FtmDatabaseChanged();
        }

        public void FtmDatabaseClosed()
        {
            _ancestryView.FtmDatabaseChanged();
            _ancestryCloudSyncPanel.FtmDatabaseChanged();
        }

        /// <summary>
        /// Only the online ancestry panel receives sync completion.
        /// </summary>
        public void HandleSyncComplete(EventArgs<FtmSyncState> args)
        {
            _ancestryView.HandleSyncComplete(args);
        }

        public void MRUChanged()
        {
            _ancestryCloudSyncPanel.MRUChanged();
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Disposes the presenter received through the setter and the designer's component
        /// container before the base class disposes the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_presenter != null)
                    _presenter.Dispose();
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated. panelLayout rows are 0 header, 1 options, 2 divider and 3 content.
        /// The colours set here are replaced by SetDisplayColors, and the constructor hides the
        /// options row afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlanNewProjectPanel));
            this.dialogSaveProject = new System.Windows.Forms.SaveFileDialog();
            this.newProjectPanel = new FTM.UI.Common.CaptionPanel();
            this.panelLayout = new System.Windows.Forms.TableLayoutPanel();
            this.panelOptions = new System.Windows.Forms.TableLayoutPanel();
            this.rbtnCreate = new System.Windows.Forms.RadioButton();
            this.rbtnImport = new System.Windows.Forms.RadioButton();
            this.rbtnDownload = new System.Windows.Forms.RadioButton();
            this.chkLinkDownload = new System.Windows.Forms.CheckBox();
            this.rbtnFamilySearch = new System.Windows.Forms.RadioButton();
            this.contentPanel = new System.Windows.Forms.Panel();
            this.labelDivider = new System.Windows.Forms.Label();
            this.panelHeader = new System.Windows.Forms.Panel();
            this.elementHostInHeader = new System.Windows.Forms.Integration.ElementHost();
            this.labelGettingStarted = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.newProjectPanel.SuspendLayout();
            this.panelLayout.SuspendLayout();
            this.panelOptions.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // dialogSaveProject
            // 
            this.dialogSaveProject.DefaultExt = "ftm";
            resources.ApplyResources(this.dialogSaveProject, "dialogSaveProject");
            this.dialogSaveProject.RestoreDirectory = true;
            this.dialogSaveProject.SupportMultiDottedExtensions = true;
            // 
            // newProjectPanel
            // 
            this.newProjectPanel.AnimationEnabled = true;
            this.newProjectPanel.AnimationHeightStep = 30;
            this.newProjectPanel.AnimationInterval = 10;
            this.newProjectPanel.BackColor = System.Drawing.Color.FromArgb(242, 245, 249);
            this.newProjectPanel.BorderColor = System.Drawing.Color.FromArgb(158, 178, 201);
            this.newProjectPanel.BorderRoundedBottom = true;
            this.newProjectPanel.BorderRoundedTop = true;
            this.newProjectPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.newProjectPanel.CaptionFont = null;
            this.newProjectPanel.CaptionForeColor = System.Drawing.Color.FromArgb(32, 64, 96);
            this.newProjectPanel.CaptionGradientBegin = System.Drawing.Color.FromArgb(158, 178, 201);
            this.newProjectPanel.CaptionGradientEnd = System.Drawing.Color.FromArgb(96, 116, 160);
            this.newProjectPanel.CaptionGradientPaint = false;
            this.newProjectPanel.CaptionHeight = 27;
            resources.ApplyResources(this.newProjectPanel, "newProjectPanel");
            this.newProjectPanel.CaptionTextWidth = -1;
            this.newProjectPanel.CaptionVisible = true;
            this.newProjectPanel.Controls.Add(this.panelLayout);
            this.newProjectPanel.Exapandable = false;
            this.newProjectPanel.ExpanderShiftX = -10;
            this.newProjectPanel.ExpanderShiftY = 4;
            this.newProjectPanel.ExpanderVisibility = false;
            this.newProjectPanel.FixResize = true;
            this.newProjectPanel.IsExpanded = true;
            this.newProjectPanel.Name = "newProjectPanel";
            this.newProjectPanel.PanelGradientPaint = false;
            // 
            // panelLayout
            // 
            resources.ApplyResources(this.panelLayout, "panelLayout");
            this.panelLayout.Controls.Add(this.panelOptions, 0, 1);
            this.panelLayout.Controls.Add(this.contentPanel, 0, 3);
            this.panelLayout.Controls.Add(this.labelDivider, 0, 2);
            this.panelLayout.Controls.Add(this.panelHeader, 0, 0);
            this.panelLayout.Name = "panelLayout";
            // 
            // panelOptions
            // 
            resources.ApplyResources(this.panelOptions, "panelOptions");
            this.panelOptions.Controls.Add(this.rbtnCreate, 0, 0);
            this.panelOptions.Controls.Add(this.rbtnImport, 1, 0);
            this.panelOptions.Controls.Add(this.rbtnDownload, 2, 0);
            this.panelOptions.Controls.Add(this.chkLinkDownload, 3, 0);
            this.panelOptions.Controls.Add(this.rbtnFamilySearch, 4, 0);
            this.panelOptions.Name = "panelOptions";
            // 
            // rbtnCreate
            // 
            resources.ApplyResources(this.rbtnCreate, "rbtnCreate");
            this.rbtnCreate.Checked = true;
            this.rbtnCreate.Name = "rbtnCreate";
            this.rbtnCreate.TabStop = true;
            this.rbtnCreate.Tag = "1";
            this.rbtnCreate.UseVisualStyleBackColor = true;
            this.rbtnCreate.Click += new System.EventHandler(this.rbtnProjectType_Clicked);
            // 
            // rbtnImport
            // 
            resources.ApplyResources(this.rbtnImport, "rbtnImport");
            this.rbtnImport.Name = "rbtnImport";
            this.rbtnImport.Tag = "2";
            this.rbtnImport.UseVisualStyleBackColor = true;
            this.rbtnImport.Click += new System.EventHandler(this.rbtnProjectType_Clicked);
            // 
            // rbtnDownload
            // 
            resources.ApplyResources(this.rbtnDownload, "rbtnDownload");
            this.rbtnDownload.Name = "rbtnDownload";
            this.rbtnDownload.Tag = "3";
            this.rbtnDownload.UseVisualStyleBackColor = true;
            this.rbtnDownload.Click += new System.EventHandler(this.rbtnProjectType_Clicked);
            // 
            // chkLinkDownload
            // 
            resources.ApplyResources(this.chkLinkDownload, "chkLinkDownload");
            this.chkLinkDownload.Checked = true;
            this.chkLinkDownload.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkLinkDownload.Name = "chkLinkDownload";
            this.chkLinkDownload.UseVisualStyleBackColor = true;
            this.chkLinkDownload.CheckedChanged += new System.EventHandler(this.chkLinkDownload_CheckedChanged);
            // 
            // rbtnFamilySearch
            // 
            resources.ApplyResources(this.rbtnFamilySearch, "rbtnFamilySearch");
            this.rbtnFamilySearch.Name = "rbtnFamilySearch";
            this.rbtnFamilySearch.Tag = "4";
            this.rbtnFamilySearch.UseVisualStyleBackColor = true;
            this.rbtnFamilySearch.Click += new System.EventHandler(this.rbtnProjectType_Clicked);
            // 
            // contentPanel
            // 
            resources.ApplyResources(this.contentPanel, "contentPanel");
            this.contentPanel.Name = "contentPanel";
            // 
            // labelDivider
            // 
            this.labelDivider.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.labelDivider, "labelDivider");
            this.labelDivider.Name = "labelDivider";
            // 
            // panelHeader
            // 
            this.panelHeader.Controls.Add(this.elementHostInHeader);
            this.panelHeader.Controls.Add(this.labelGettingStarted);
            resources.ApplyResources(this.panelHeader, "panelHeader");
            this.panelHeader.Name = "panelHeader";
            // 
            // elementHostInHeader
            // 
            this.elementHostInHeader.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.elementHostInHeader, "elementHostInHeader");
            this.elementHostInHeader.Name = "elementHostInHeader";
            this.elementHostInHeader.Child = null;
            // 
            // labelGettingStarted
            // 
            this.labelGettingStarted.AutoEllipsis = true;
            resources.ApplyResources(this.labelGettingStarted, "labelGettingStarted");
            this.labelGettingStarted.Name = "labelGettingStarted";
            // 
            // PlanNewProjectPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.newProjectPanel);
            this.DoubleBuffered = true;
            this.Name = "PlanNewProjectPanel";
            this.newProjectPanel.ResumeLayout(false);
            this.panelLayout.ResumeLayout(false);
            this.panelOptions.ResumeLayout(false);
            this.panelOptions.PerformLayout();
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
