using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using FTM.Connectivity;
using FTM.Shared;
using FTM.UI.Common.ProgramSettingsInfoChanged;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel.ViewModel;
using WebServiceProxies;

namespace FTM.UI.PlanModule
{
    /// <summary>
    /// The "download an online tree" panel: the signed-in user's online trees (DownloadTreeControl with its
    /// DownloadTreeVM), from which one is downloaded into a new tree. Offline or signed out, it says so instead of
    /// the list. gedzDownload is the panel of the unlinked copy.
    /// </summary>
    public class AncestryTreePanelNew : UserControl, INewProjectPanel
    {
        private readonly DownloadTreeVM _viewModel;
        private readonly IAncestryPanelService _service;
        private readonly ElementHost _host;
        private readonly Label _lblState = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
        private readonly Label _lblHeader = new Label { Dock = DockStyle.Top, Height = 28, Font = new Font(SystemFonts.DefaultFont.FontFamily, 11f) };

        public AncestryTreePanelNew(PlanNewProjectPanelPresenter presenter, bool gedzDownload)
        {
            var services = presenter.WorkItem.Services;
            if (gedzDownload)
            {
                var unlinked = presenter.WorkItem.Items.AddNew<AncestryPanelService>();
                unlinked.LinkAction = LinkedUnlinkedAction.Unlinked;
                _service = unlinked;
            }
            else
            {
                _service = services.Get<IAncestryPanelService>() ?? services.AddNew<AncestryPanelService, IAncestryPanelService>();
            }
            _viewModel = new DownloadTreeVM(_service);
            _viewModel.OnlineTreesUpdated += (sender, e) => OnTreeInfoRefreshed();
            _viewModel.AncestryOnlineTreesNotAvailable += (sender, e) => OnTreeInfoRefreshed();
            _lblHeader.Text = gedzDownload ? "Download a copy of an online tree (not linked to it)" : "Download a tree from your online account";
            _host = new ElementHost { Dock = DockStyle.Fill, Child = new DownloadTreeControl { DataContext = _viewModel } };
            Controls.Add(_host);
            Controls.Add(_lblState);
            Controls.Add(_lblHeader);
            FTMSecurity.LoginChanged += OnLoginChanged;
        }

        /// <summary>Raised (on the UI thread) when the tree list has been read again.</summary>
        public event EventHandler TreeInfoRefreshed;

        /// <summary>Shows whether the list can be had, and reads it again when it can.</summary>
        public void RefreshDownload()
        {
            if (ShowOnlineState(_service.GetConnectionState()))
            {
                _viewModel.RefreshDownload();
            }
        }

        public void RefreshOnlineState()
        {
            RefreshDownload();
        }

        public void ConnectionStateChanged(ConnectionState state)
        {
            if (ShowOnlineState(state))
            {
                _viewModel.RefreshDownload();
            }
        }

        public void PreferencesChanged(SettingsChanged info)
        {
            if ((info & (SettingsChanged.Colors | SettingsChanged.DisplayColorsChanged)) != 0)
            {
                BackColor = Settings.Default.BackgroundPanel;
            }
        }

        /// <summary>The open tree changed: which online tree is open (and linked) is shown anew.</summary>
        public void FtmDatabaseChanged()
        {
            RefreshDownload();
        }

        /// <summary>A sync or download ended: the trees' link state may have changed.</summary>
        public void HandleSyncComplete(EventArgs<FtmSyncState> args)
        {
            RefreshDownload();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                FTMSecurity.LoginChanged -= OnLoginChanged;
                _viewModel.Shutdown();
            }

            base.Dispose(disposing);
        }

        /// <summary>Shows the list when online and signed in; otherwise says why there is none. True when the list is shown.</summary>
        private bool ShowOnlineState(ConnectionState? state)
        {
            string reason = state == ConnectionState.Offline ? GlobalStrings.OnlineTreesOffline
                : !FTMSecurity.IsLoggedIn ? GlobalStrings.OnlineTreesSignedOut : null;
            _lblState.Text = reason ?? string.Empty;
            _lblState.Visible = reason != null;
            _host.Visible = reason == null;
            return reason == null;
        }

        private void OnLoginChanged(object sender, EventArgs e)
        {
            if (IsHandleCreated)
            {
                BeginInvoke((MethodInvoker)RefreshDownload);
            }
        }

        private void OnTreeInfoRefreshed()
        {
            if (IsHandleCreated && InvokeRequired)
            {
                BeginInvoke((MethodInvoker)OnTreeInfoRefreshed);
                return;
            }

            TreeInfoRefreshed?.Invoke(this, EventArgs.Empty);
        }
    }
}
