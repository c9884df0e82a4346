/*
 * Shows the sync and sharing status of a tree that is linked to an online copy, inside a
 * collapsible caption panel, as the view half of a view/presenter pair. A
 * PlanProjectSharingPresenter is injected through the Presenter property, whose setter points the
 * presenter's View back at this control. From then on the panel asks the presenter for sync state,
 * invitees, privatization and read-only status, and forwards menu and button clicks to it. State
 * updates and media upload callbacks that arrive on other threads are marshalled onto the UI
 * thread with Invoke. Event-broker subscriptions keep the connection state, login state and icon
 * settings current, and the connection state gates the sync, options, unlink and login actions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FTM.Connectivity;
using FTM.Import;
using FTM.Services;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.Controls.WPFConverters;
using FTM.UI.Common;
using FTM.UI.Common.CustomMessageBoxes;
using FTM.UI.Common.Services;
using ProgramSettingsInfoChanged = FTM.UI.Common.ProgramSettingsInfoChanged;
using FTM.WNotifier;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using WebServiceProxies;
using FTM.WPFControls;
using WebServiceProxies.API3;


namespace FTM.UI.PlanModule
{
    /// <summary>
    /// ToolboxItem(false) keeps the control out of the designer toolbox, and SmartPart marks it as
    /// a CompositeUI smart part.
    /// </summary>
    [ToolboxItem(false)]
    [SmartPart]
    public class PlanProjectSharingSharedPanel : UserControl, IPlanProjectSharingPanel
    {
        /// <summary>
        /// WPF icon hosted in picArrow. It is created in the constructor before any presenter
        /// exists, so its work item is supplied later by the Presenter setter and the Load handler.
        /// </summary>
        private SyncIconControl _syncIconControl;
        /// <summary>
        /// Minimum height saved on collapse and restored on expand; it stays 0 until the first
        /// collapse.
        /// </summary>
        private int _storedMinHeight = 0;
        /// <summary>
        /// Cached login state, seeded from FTMSecurity in the constructor and updated by the
        /// UserLoggedIn event; it decides whether the sync and invite buttons are enabled.
        /// </summary>
        bool _isUserLoggedIn = false;
        /// <summary>
        /// Once an ErrorRestartNeeded state sets this, every later OnlineStateChanged call is
        /// forced into that state; nothing in this class clears it.
        /// </summary>
        private bool _restartNeeded = false;
        /// <summary>
        /// Last state received from ConnectivityChanged; treated as online until the first event
        /// arrives.
        /// </summary>
        private ConnectionState _connectionState = ConnectionState.Online;

        /// <summary>
        /// Raised after the caption panel expands or collapses, carrying the caption panel's new
        /// height.
        /// </summary>
        public EventHandler<int> SharedPanelExapandedCollapsed;
        /// <summary>
        /// Raised when the caption panel starts to expand, relayed from panelSummary's
        /// PanelBeginExpand.
        /// </summary>
        public EventHandler SharedPanelBeginExpand;

        #region Enums

        /// <summary>
        /// Permission bits of an invitee's role, cast from TreeInvitee.Role. Editor combines the
        /// three lower bits, so a role counts as editor only when Read, Contribute and Edit are all
        /// set. Viewliving is tested on its own by CanSeeLivingPeople.
        /// </summary>
        [Flags]
        private enum TreeRights
        {
            Read = 0x1,
            Contribute = 0x2,
            Edit = 0x4,
            Editor = Read | Contribute | Edit,
            Viewliving = 0x8000,
        };

        #endregion

        /// <summary>
        /// Builds the designer controls, hosts the sync icon, creates the invitee groups and
        /// subscribes to the shared media uploader. _presenter is still null at this point, so the
        /// null-conditional access hands the icon a null work item.
        /// </summary>
        public PlanProjectSharingSharedPanel()
        {
            InitializeComponent();

            _syncIconControl = new SyncIconControl(_presenter?.WorkItem);
            picArrow.Child = _syncIconControl;
            // The sync button starts with the enabled image; splitButtonSync_EnabledChanged swaps
            // it whenever Enabled changes.
            splitButtonSync.Image = GlobalResources.Sync_Arrows;

            this.SetDisplayColors();

            // These group keys are looked up later by GetGroup and UpdateInvitePanel, so the key
            // strings must match those lookups.
            lstInvitees.Groups.Add("guest", GlobalStrings.Guest);
            lstInvitees.Groups.Add("editor", GlobalStrings.Editor);
            lstInvitees.Groups.Add("contributor", GlobalStrings.Contributor);
            lstInvitees.Groups.Add("invited", GlobalStrings.Invited);
            lstInvitees.Groups.Add("unknown", GlobalStrings.RoleUnknown);

            // The list stays hidden until UpdateInvitePanel finds at least one invitee entry to
            // show.
            lstInvitees.Visible = false;

            // The designer adds three columns. The last-visit column is dropped here, and its
            // width is folded into the name column so the list keeps the same total width.
            lstInvitees.Columns.Clear();
            columnHeaderName.Width += columnHeaderLastVisit.Width;

            lstInvitees.Columns.AddRange(new ColumnHeader[] { columnHeaderName, columnHeaderSeeLiving});

            // Initialize login status.
            _isUserLoggedIn = FTMSecurity.IsLoggedIn;

            // The uploader is a shared singleton, so this subscription holds a reference to the
            // panel; the Disposed handler removes it.
            API3MediaFilesUploader.Instance.MediaFileProcessed += UploadingMediaFileProcessed;
            // Expandable is switched on here, overriding the designer value of false.
            this.panelSummary.Exapandable = true;
            this.panelSummary.PanelExpandedCollapsed += PanelExpandedCollapsed;
            // Re-raises the caption panel's begin-expand notification as SharedPanelBeginExpand,
            // with this control as the sender.
            this.panelSummary.PanelBeginExpand += (a, b) => SharedPanelBeginExpand.Invoke(this, EventArgs.Empty);

            this.Load += PlanProjectSharingSharedPanel_Load;
            this.Disposed += PlanProjectSharingSharedPanel_Disposed;
        }

        /// <summary>
        /// Lets the control shrink to just the caption when collapsed by zeroing MinimumSize, and
        /// restores the saved minimum on expand. For example, a minimum of 180 becomes 0 on
        /// collapse and returns to 180 on expand. The height must be saved before MinimumSize is
        /// cleared, or the stored value would be 0.
        /// </summary>
        private void PanelExpandedCollapsed(object sender, EventArgs eventArgs)
        {
            if (Collapsed)
            {
                _storedMinHeight = MinimumSize.Height;
                MinimumSize = new Size(0, 0);
            }
            else
            {
                MinimumSize = new Size(0, _storedMinHeight);
            }

            // Listeners receive panelSummary's height, which equals its caption height when
            // collapsed.
            SharedPanelExapandedCollapsed(this, this.panelSummary.Height);
        }

        /// <summary>
        /// Detaches from the singleton uploader when the control is disposed.
        /// </summary>
        private void PlanProjectSharingSharedPanel_Disposed(object sender, EventArgs e)
        {
            API3MediaFilesUploader.Instance.MediaFileProcessed -= UploadingMediaFileProcessed;
        }

        /// <summary>
        /// Uploader callback carrying the running count of processed files. Only the final
        /// callback, where the processed count reaches the uploader's MediaToUploadCout, updates
        /// the display. It passes zero remaining, which UpdateMediaStatus shows as complete;
        /// intermediate counts are ignored.
        /// </summary>
        private void UploadingMediaFileProcessed(int processedCount)
        {
            int totalCount = API3MediaFilesUploader.Instance.MediaToUploadCout;

            if (processedCount == totalCount)
            {
                UpdateMediaStatus(totalCount - processedCount, totalCount);
            }
        }

        /// <summary>
        /// Colors are reapplied only when the ImageColorsChanged flag is among the combined
        /// settings flags. The sync button, the date and tree labels and the privatization icon are
        /// refreshed on every settings change.
        /// </summary>
        void IPlanProjectSharingPanel.PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info)
        {
            if ((info & ProgramSettingsInfoChanged.SettingsChanged.ImageColorsChanged) == ProgramSettingsInfoChanged.SettingsChanged.ImageColorsChanged)
            {
                SetDisplayColors();
            }

            this.DisableSyncButton(_presenter.IsReadOnly());
            UpdateUIComponentsState();
            ShowPrivatizedPic();
        }

        void IPlanProjectSharingPanel.ChangeCursor(Cursor cursor)
        {
            this.Cursor = cursor;
        }

        /// <summary>
        /// Applies the color theme from Settings.Default to the caption panel, the divider labels
        /// and the status text. It is called from the constructor and again on color changes.
        /// </summary>
        private void SetDisplayColors()
        {
            this.panelSummary.BackColor = Settings.Default.ControlColor;
            this.panelSummary.BorderColor = Settings.Default.GrayTextColor;
            this.panelSummary.CaptionForeColor = Settings.Default.ControlTextColor;
            this.panelSummary.CaptionGradientBegin = Settings.Default.ControlDarkColor;
            this.panelSummary.CaptionGradientEnd = Settings.Default.ControlDarkDarkColor;

            // These three labels are colored through BackColor, matching the Silver background the
            // designer gives them, rather than through a text color.
            label1.BackColor = Settings.Default.GrayTextColor;
            label2.BackColor = Settings.Default.GrayTextColor;
            label3.BackColor = Settings.Default.GrayTextColor;

            this.lblSyncStatusDetail.ForeColor = Settings.Default.ControlDarkDarkColor;
            this.lblShareStatus.ForeColor = Settings.Default.ControlTextSoft;
            this.lblShareDetail.ForeColor = Settings.Default.ControlDarkDarkColor;
            this.lnkTreeName.ActiveLinkColor = Settings.Default.ControlTextSoft;
            this.lblSync.ForeColor = Settings.Default.ControlTextSoft;
            this.lblOnlineTreeChanged.ForeColor = Settings.Default.ControlTextSoft;
            this.lblLocalTreeChanged.ForeColor = Settings.Default.ControlTextSoft;
            this.linkLabelMediaStatus.ForeColor = Settings.Default.ControlTextAlert;
            this.linkLabelMediaStatus.LinkColor = Settings.Default.ControlTextAlert;
            this.labelNoInvitees.ForeColor = Settings.Default.ControlTextSoft;
            this.lstInvitees.BackColor = Settings.Default.ControlLightColor;
        }

        /// <summary>
        /// Refreshes the last-sync date and the tree link text from the presenter's current sync
        /// state. It does nothing while the control is hidden, while a sync runs, or before any
        /// sync state exists. OnVisibleChanged calls it again when the control becomes visible,
        /// which catches up on updates skipped while hidden.
        /// </summary>
        public async void UpdateUIComponentsState()
        {
            if (!this.Visible || _presenter.SyncIsInProgress)
            {
                return;
            }

            FtmSyncState currentState = _presenter.CurrentSyncState;

            if (currentState == null)
            {
                return;
            }

            // LastSync goes through TimeZone.CurrentTimeZone.ToLocalTime before formatting; every
            // date label in this class is converted the same way.
            this.lblSyncDate.Text = GlobalDateTimeFormatConverter.ConvertToString(TimeZone.CurrentTimeZone.ToLocalTime(currentState.LastSync), null);
            // The tree name is appended directly after the AncestryTree prefix text; no separator
            // is added here.
            lnkTreeName.Text = GlobalStrings.AncestryTree + string.Format("{0}", currentState.TreeName);
        }

        /// <summary>
        /// The parameter is inverted: passing true disables the button.
        /// </summary>
        public void DisableSyncButton(bool bDisable)
        {
            splitButtonSync.Enabled = !bDisable;
        }

        /// <summary>
        /// Sets the expanded state with animation on or off just for this one change, then puts
        /// back the panel's previous animation setting.
        /// </summary>
        public void Expand(bool state, bool animationEnable)
        {
            bool animStatus = panelSummary.AnimationEnabled;
            panelSummary.AnimationEnabled = animationEnable;
            this.panelSummary.IsExpanded = state;
            panelSummary.AnimationEnabled = animStatus;
        }

        /// <summary>
        /// True when the caption panel has shrunk to its caption height alone (27 pixels in the
        /// designer).
        /// </summary>
        public bool Collapsed
        {
            get
            {
                return panelSummary.Size.Height == panelSummary.CaptionHeight;
            }
        }

        public int CaptionPanelHeight
        {
            get
            {
                return panelSummary.CaptionHeight;
            }
        }

        /// <summary>
        /// One of two ConnectivityChanged subscribers in this class. This one records the state
        /// used by UpdateMediaStatus and the menu handlers; OnConnectivityChanged forwards the same
        /// event to the sync icon.
        /// </summary>
        [EventSubscription("ConnectivityChanged", Microsoft.Practices.CompositeUI.EventBroker.ThreadOption.UserInterface)]
        public void HandleConnectivityChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            _connectionState = e.CurrentState;
        }

        /// <summary>
        /// Updates the sync and invite buttons when the user logs in or out.
        /// </summary>
        [EventSubscription("UserLoggedIn", Microsoft.Practices.CompositeUI.EventBroker.ThreadOption.UserInterface)]
        public void HandleUserLoggedIn(object sender, EventArgs<bool> e)
        {
            // The sync button stays disabled while logged out or while the presenter reports
            // read-only; the invite button depends on login alone.
            _isUserLoggedIn = e.Data;
            DisableSyncButton(!_isUserLoggedIn || _presenter.IsReadOnly());
            btnInvite.Enabled = _isUserLoggedIn;
        }

        /// <summary>
        /// Shows media upload progress as a percentage, and its body runs only through the Invoke
        /// branch. When offline, the label and bar are hidden. Zero remaining, or more remaining
        /// than the total, counts as complete. Otherwise the bar shows the floored share done: with
        /// 8 files and 3 remaining, 5 / 8 * 100 = 62.5, shown as 62.
        /// </summary>
        public void UpdateMediaStatus(int remainingItems, int totalMediaItems)
        {
            if (InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    linkLabelMediaStatus.Visible = true;
                    progressBar1.Visible = true;

                    if (this._connectionState == ConnectionState.Offline)
                    {
                        linkLabelMediaStatus.Text = GlobalStrings.MediaLabel + ": " + GlobalStrings.Offline;
                        linkLabelMediaStatus.Visible = false;
                        progressBar1.Visible = false;
                    }
                    else
                    {
                        // This test also catches a zero total whenever remaining is zero or
                        // positive, so the division below does not run on a zero total in those
                        // cases.
                        if (remainingItems == 0 || remainingItems > totalMediaItems)
                        {
                            linkLabelMediaStatus.Text = GlobalStrings.MediaLabel + ": " + GlobalStrings.TaskStatusComplete;
                            progressBar1.Visible = false;
                        }
                        else
                        {
                            linkLabelMediaStatus.Text = GlobalStrings.MediaLabel + ": " + GlobalStrings.Processing;
                            double percentageProcessed = Math.Floor(System.Convert.ToDouble(totalMediaItems - remainingItems) / totalMediaItems * 100);
                            progressBar1.Value = System.Convert.ToInt32(percentageProcessed);
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Sets the media label to linkText after the media prefix. The link is enabled, and its
        /// click goes to the presenter's media error handling, only when an error was encountered;
        /// otherwise it is disabled and never underlined. Like UpdateMediaStatus, the body runs
        /// only through the Invoke branch.
        /// </summary>
        public void UpdateMediaDetailsLink(string linkText, bool errorEncountered)
        {
            if (InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    if (errorEncountered)
                    {
                        linkLabelMediaStatus.Enabled = true;
                        linkLabelMediaStatus.LinkBehavior = LinkBehavior.SystemDefault;
                    }
                    else
                    {
                        linkLabelMediaStatus.Enabled = false;
                        linkLabelMediaStatus.LinkBehavior = LinkBehavior.NeverUnderline;
                    }
                    linkLabelMediaStatus.Text = GlobalStrings.MediaLabel + ": " + linkText;

                }));
            }
        }

        /// <summary>
        /// This is called after a change in the tree sync status to update invitees.
        /// </summary>
        /// <param name="invitees"></param>
        public void UpdateInvitePanel(List<TreeInvitee> invitees)
        {
            // Epoch used to spot placeholder invitees: an entry with no email, no nickname and a
            // request date equal to this value carries no data.
            DateTime unixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // For some reason, we get a blank invitee when only the owner is on an unshared tree
            if (invitees.Count == 0 || (invitees.Count == 1 && string.IsNullOrEmpty(invitees[0].Email) && string.IsNullOrEmpty(invitees[0].Nickname) && invitees[0].RequestDate == unixStart))
            {
                // Unshared layout: not-shared status text, a hidden list, and a visible invite
                // button that is enabled only when logged in.
                this.lblShareStatus.Text = GlobalStrings.NotShared;
                this.lblShareDetail.Text = GlobalStrings.NoOneIsInvitedOnline;
                lstInvitees.Visible = false;

                btnInvite.Enabled = _isUserLoggedIn;
                btnInvite.Visible = true;
                labelNoInvitees.Visible = true;
                return;
            }

            // The list is rebuilt from scratch on each call. The invite button and the empty-state
            // label are hidden whenever the input is non-empty, even if every entry is later
            // skipped as a placeholder.
            lstInvitees.Items.Clear();
            btnInvite.Visible = false;
            labelNoInvitees.Visible = false;

            foreach (TreeInvitee invitee in invitees)
            {
                // skip invitee info elements that don't have invitee data
                if (string.IsNullOrEmpty(invitee.Email) && string.IsNullOrEmpty(invitee.Nickname) && invitee.RequestDate == unixStart)
                    continue;

                // Role text and group come from the rights bits. A pending status overrides both,
                // so invitees who have not yet accepted sit in the Invited group whatever their
                // rights.
                string role = GetRole((TreeRights)invitee.Role);
                ListViewGroup group = GetGroup((TreeRights)invitee.Role);

                if (invitee.Status == "pending")
                {
                    role = GlobalStrings.Invited;
                    group = lstInvitees.Groups["invited"];
                }

                // The second column shows Yes only when the Viewliving bit is set and is blank
                // otherwise; the designer sorts the list in ascending order.
                ListViewItem lvitem = new ListViewItem(new string[] { invitee.Nickname, CanSeeLivingPeople((TreeRights)invitee.Role)});
                lvitem.Group = group;

                lstInvitees.Items.Add(lvitem);
            }

            // Show the invitees.
            lstInvitees.Visible = true;

            // Counts come from the list after placeholders were skipped, not from the input size.
            // Three entries that include one placeholder show 2, and a count of 1 picks the
            // singular Invitee text.
            lblShareStatus.Text = GlobalStrings.SharedWith + lstInvitees.Items.Count.ToString();
            lblShareDetail.Text = GlobalStrings.OnlineTreeHas + lstInvitees.Items.Count.ToString() + (lstInvitees.Items.Count == 1 ? GlobalStrings.Invitee : GlobalStrings.Invitees);
        }

        /// <summary>
        /// Hides the media label and progress bar, either directly on the UI thread or through
        /// Invoke from another thread.
        /// </summary>
        public void HideMediaStatus()
        {
            if (InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    linkLabelMediaStatus.Visible = false;
                    progressBar1.Visible = false;
                }));
            }
            else
            {
                linkLabelMediaStatus.Visible = false;
                progressBar1.Visible = false;
            }
        }

        /// <summary>
        /// Picks the strongest role whose bits are all present, checking Editor, then Contribute,
        /// then Read. For example, 0x3 (Read and Contribute) fails the Editor test because 0x3
        /// &amp; 0x7 is 0x3, so it returns Contributor. Viewliving plus Read returns Guest, and 0
        /// returns RoleUnknown.
        /// </summary>
        private static string GetRole(TreeRights rights)
        {
            if ((rights & TreeRights.Editor) == TreeRights.Editor)
                return GlobalStrings.Editor;

            if ((rights & TreeRights.Contribute) == TreeRights.Contribute)
                return GlobalStrings.Contributor;

            if ((rights & TreeRights.Read) == TreeRights.Read)
                return GlobalStrings.Guest;

            return GlobalStrings.RoleUnknown;
        }

        /// <summary>
        /// Follows the same order as GetRole, so an invitee's group always matches its role text;
        /// the keys are the ones added in the constructor.
        /// </summary>
        private ListViewGroup GetGroup(TreeRights rights)
        {
            if ((rights & TreeRights.Editor) == TreeRights.Editor)
                return lstInvitees.Groups["editor"];

            if ((rights & TreeRights.Contribute) == TreeRights.Contribute)
                return lstInvitees.Groups["contributor"];

            if ((rights & TreeRights.Read) == TreeRights.Read)
                return lstInvitees.Groups["guest"];

            return lstInvitees.Groups["unknown"];
        }

        /// <summary>
        /// Returns Yes when the Viewliving bit is set and an empty cell otherwise.
        /// </summary>
        private static string CanSeeLivingPeople(TreeRights treeRights)
        {
            return ((treeRights & TreeRights.Viewliving) == TreeRights.Viewliving ? GlobalStrings.Yes : string.Empty);
        }

        /// <summary>
        /// Update the status message and the banner images based on the current sync state
        /// </summary>
        /// <param name="syncUiState"></param>
        public void OnlineStateChanged(SyncUIStates syncUiState)
        {
            // Does the actual work on the UI thread; the outer method only decides whether to
            // marshal. The sync date and tree name are refreshed first, then the state picks the
            // icon, tooltip and texts.
            void OnlineStateChangedInternal(SyncUIStates state)
            {
                UpdateUIComponentsState();

                // When sync is unavailable, only the icon and tooltip change and the requested
                // state is ignored; the labels keep their previous text.
                if (!Presenter.IsSyncAvailable)
                {
                    _syncIconControl.SetImage(GlobalResources.link_error);
                    _syncIconControl.SetToolTip(Settings.Default.SyncNotAvailableMessage);

                    return;
                }

                // The restart flag is sticky: after one ErrorRestartNeeded, every later state,
                // even InSync, is shown as the restart error.
                if (_restartNeeded)
                {
                    state = SyncUIStates.ErrorRestartNeeded;
                }

                switch (state)
                {
                    case SyncUIStates.ErrorRestartNeeded:
                        _restartNeeded = true;
                        _syncIconControl.SetImage(GlobalResources.link_error);

                        lblMainStatus.Text = GlobalStrings.SyncError;
                        lblSyncStatusDetail.Text = GlobalStrings.RestartFTMAndTryAgain;
                        _syncIconControl.SetToolTip(GlobalStrings.AncestryLinkedTreeSyncError);
                        lblOnlineTreeChangedDate.Text = GlobalStrings.Unknown;

                        // The sync and invite buttons are hidden, and since later calls land in
                        // this branch again, nothing in this method shows them afterwards.
                        this.splitButtonSync.Enabled = false;
                        this.splitButtonSync.Visible = false;
                        this.btnInvite.Visible = false;

                        break;

                    // Plain Error changes only the icon and tooltip; the status labels and buttons
                    // keep their earlier state.
                    case SyncUIStates.Error:
                        _syncIconControl.SetImage(GlobalResources.link_error);
                        _syncIconControl.SetToolTip(GlobalStrings.SyncError);

                        break;

                    // While validating, the online change date is shown as unknown because no
                    // result exists yet.
                    case SyncUIStates.IsValidating:
                        _syncIconControl.SetImage(GlobalResources.link_validating);

                        lblMainStatus.Text = GlobalStrings.ValidatingSync;
                        lblSyncStatusDetail.Text = GlobalStrings.ValidatingSyncDetail;
                        _syncIconControl.SetToolTip(GlobalStrings.AncestryLinkedTreeValidating);
                        lblOnlineTreeChangedDate.Text = GlobalStrings.Unknown;
                        break;

                    // Error occurred during validate
                    case SyncUIStates.ValidateError:
                        _syncIconControl.SetImage(GlobalResources.link_error);

                        lblMainStatus.Text = GlobalStrings.SyncError;
                        lblSyncStatusDetail.Text = GlobalStrings.ValidateSyncErrorDetail;
                        _syncIconControl.SetToolTip(GlobalStrings.AncestryLinkedTreeValidateFail);
                        lblOnlineTreeChangedDate.Text = GlobalStrings.Unknown;

                        // NB: these only apply when the validation succeeds
                        lblOnlineTreeChangedDate.Visible = false;
                        lblLocalTreeChangedDate.Visible = false;
                        btnInvite.Visible = false;

                        break;

                    // InSync and the three change states fill in the dates only when a sync state
                    // exists, but they rebuild the invitee list either way.
                    case SyncUIStates.InSync:
                        if (_presenter.CurrentSyncState != null)
                        {
                            InSyncUIUpdate(_presenter.CurrentSyncState);
                        }
                        UpdateInvitePanel(_presenter.GetInvitees());

                        break;

                    case SyncUIStates.Syncing:
                        _syncIconControl.SetImage(GlobalResources.link_syncing);
                        _syncIconControl.SetToolTip(GlobalStrings.TreesAreSynchronizing);
                        break;

                    // All three change states go to OutOfSyncUIUpdate, which works out for itself
                    // which side changed, so the specific state value does not pick the message.
                    case SyncUIStates.AMTChanges:
                    case SyncUIStates.FTMChanges:
                    case SyncUIStates.BothChanges:
                        if (_presenter.CurrentSyncState != null)
                        {
                            OutOfSyncUIUpdate(_presenter.CurrentSyncState);
                        }
                        UpdateInvitePanel(_presenter.GetInvitees());

                        break;

                    case SyncUIStates.NetworkOffline:
                        _syncIconControl.SetImage(GlobalResources.link_noconnection);

                        lblMainStatus.Text = GlobalStrings.NoConnection;
                        lblSyncStatusDetail.Text = GlobalStrings.NoInternetConnection;
                        _syncIconControl.SetToolTip(GlobalStrings.AncestryLinkedTreeNoInternetConnection);
                        lblOnlineTreeChangedDate.Text = GlobalStrings.Unknown;
                        break;

                    case SyncUIStates.FtmOffline:
                        _syncIconControl.SetImage(GlobalResources.link_noconnection);

                        lblMainStatus.Text = GlobalStrings.NoConnection;
                        lblSyncStatusDetail.Text = GlobalStrings.FTMIsOffline;
                        _syncIconControl.SetToolTip(GlobalStrings.AncestryLinkedTreeFTMIsOffline);
                        lblOnlineTreeChangedDate.Text = GlobalStrings.Unknown;
                        break;

                    // Logged-out disables the sync button but leaves it visible, unlike the
                    // restart error, which hides it.
                    case SyncUIStates.LoggedOut:
                        _syncIconControl.SetImage(GlobalResources.link_noconnection);

                        lblMainStatus.Text = GlobalStrings.NoConnection;
                        this.splitButtonSync.Enabled = false;
                        lblSyncStatusDetail.Text = GlobalStrings.NotCurrentlyLoggedIn;
                        _syncIconControl.SetToolTip(GlobalStrings.AncestryLinkedTreeNotCurrentlyLoggedIn);
                        lblOnlineTreeChangedDate.Text = GlobalStrings.Unknown;
                        break;
                }

                // If strip is already privatize, and user change the sync status to synced.
                if (_presenter.IsPrivatized())
                {
                    // Applied after the switch, so a privatized tree's disabled icon and tooltip
                    // win over whatever the state chose, while the state's labels remain.
                    _syncIconControl.SetImage(GlobalResources.link_noconnection_disabled);
                    _syncIconControl.SetToolTip(GlobalStrings.AncestryLinkedTreePrivatizeFileSelected);
                }
            }

            // Off the UI thread, the update is marshalled with Invoke, which waits until it has
            // run.
            if (InvokeRequired)
            {
                this.Invoke(new Action<SyncUIStates>(OnlineStateChangedInternal), syncUiState);
            }
            else
            {
                OnlineStateChangedInternal(syncUiState);
            }
        }

        /// <summary>
        /// Sync state is in sync.  Update UI accordingly.
        /// </summary>
        /// <param name="syncState"></param>
        private void InSyncUIUpdate(FtmSyncState syncState)
        {
            lblMainStatus.Text = GlobalStrings.InSync;
            lblMainStatus.ForeColor = Settings.Default.ControlDarkDarkColor;
            _syncIconControl.SetImage(GlobalResources.link_syncd);
            _syncIconControl.SetToolTip(GlobalStrings.TreesAreInSync);
            lblSyncStatusDetail.Text = GlobalStrings.OnlineAndLocalTreesAreInSync;

            lblSyncDate.Text = GlobalDateTimeFormatConverter.ConvertToString(TimeZone.CurrentTimeZone.ToLocalTime(syncState.LastSync), null);
            // In sync means nothing changed since the last sync, so both change dates show the
            // last sync time.
            lblOnlineTreeChangedDate.Text = lblLocalTreeChangedDate.Text = lblSyncDate.Text;

            lblOnlineTreeChangedDate.Visible = true;
            lblLocalTreeChangedDate.Visible = true;
        }

        /// <summary>
        /// Sync state is out of sync.  Update UI accordingly.
        /// </summary>
        /// <param name="syncState"></param>
        private void OutOfSyncUIUpdate(FtmSyncState syncState)
        {
            lblMainStatus.Text = GlobalStrings.SyncNeeded;
            lblMainStatus.ForeColor = Settings.Default.ControlTextAlert;
            // A neutral linked icon is set first. It stays if neither side turns out to have
            // changes, and in that case the detail text also keeps its previous value.
            _syncIconControl.SetImage(GlobalResources.link_syncd);

            DateTime onlineModifiedDateTime = syncState.TreeModified;
            DateTime lastSync = syncState.LastSync;
            // The local side is judged here by comparing dates, while the online side is judged by
            // the presenter from the sync state.
            DateTime localModifiedDateTime = _presenter.GetLastFtmChange();
            bool atmChange = _presenter.GetLastAtmChange(syncState);

            bool ftmChange = false;

            // If the last ftm change was since the last sync, we need to sync.
            if (localModifiedDateTime.Ticks > lastSync.Ticks)
            {
                // Only a strictly later time counts, so a local change stamped exactly at the last
                // sync does not. For example, a local change at 10:05 after a sync at 10:00 sets
                // this flag.
                ftmChange = true;
            }

            if (ftmChange && atmChange)
            {
                lblSyncStatusDetail.Text = GlobalStrings.OnlineAndLocalTreeChanges;
                _syncIconControl.SetImage(GlobalResources.link_updownavail);
                _syncIconControl.SetToolTip(GlobalStrings.ThereAreChangesInFTMAndOnAncestryToSync);
            }
            else if (ftmChange)
            {
                lblSyncStatusDetail.Text = GlobalStrings.LocalTreeHasChanged;
                _syncIconControl.SetImage(GlobalResources.link_upavail);
                _syncIconControl.SetToolTip(GlobalStrings.FTMHasChangesToSync);
            }
            else if (atmChange)
            {
                lblSyncStatusDetail.Text = GlobalStrings.OnlineTreeHasChanged;
                _syncIconControl.SetImage(GlobalResources.link_downavail);
                _syncIconControl.SetToolTip(GlobalStrings.AncestryHasChangesToSync);
            }

            lblSyncDate.Text = GlobalDateTimeFormatConverter.ConvertToString(TimeZone.CurrentTimeZone.ToLocalTime(syncState.LastSync), null);
            lblOnlineTreeChangedDate.Visible = true;
            lblLocalTreeChangedDate.Visible = true;

            // The online change date defaults to the tree's TreeModified value. It is replaced by
            // the presenter's date only when the online side has changes and the presenter returns
            // a non-null value.
            if (atmChange)
            {
                var onlineModDate = _presenter.GetOnlineTreeModificationDate(syncState);
                if (onlineModDate != null)
                {
                    onlineModifiedDateTime = (DateTime)onlineModDate;
                }
            }

            lblOnlineTreeChangedDate.Text = GlobalDateTimeFormatConverter.ConvertToString(TimeZone.CurrentTimeZone.ToLocalTime(onlineModifiedDateTime), null);
            lblLocalTreeChangedDate.Text = GlobalDateTimeFormatConverter.ConvertToString(TimeZone.CurrentTimeZone.ToLocalTime(localModifiedDateTime), null);
        }

        /// <summary>
        /// Update the images to let the user know that the tree has been privatized.
        /// </summary>
        private void ShowPrivatizedPic()
        {
            // When the tree is not privatized, the icon is not set here; the presenter is asked to
            // check the online state instead.
            if (_presenter.IsPrivatized())
            {
                _syncIconControl.SetImage(GlobalResources.link_noconnection_disabled);
                _syncIconControl.SetToolTip(GlobalStrings.AncestryLinkedTreePrivatizeFileSelected);
            }
            else
            {
                _presenter.CheckOnlieStateChanged();
            }
        }

        /// <summary>
        /// Becoming visible catches up on updates that UpdateUIComponentsState skipped while
        /// hidden, and reapplies the same sync button rule used by HandleUserLoggedIn.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (Visible)
            {
                UpdateUIComponentsState();
                DisableSyncButton(!_isUserLoggedIn || _presenter.IsReadOnly());
            }
        }

        /// <summary>
        /// Backing field for the presenter; null until the property is injected.
        /// </summary>
        private PlanProjectSharingPresenter _presenter;
        /// <summary>
        /// CreateNew makes the CompositeUI builder create a new presenter and assign it here. The
        /// setter wires the presenter's View back to this control and hands its work item to the
        /// sync icon, which was created without one.
        /// </summary>
        [CreateNew]
        public PlanProjectSharingPresenter Presenter
        {
            get
            {
                return _presenter;
            }
            set
            {
                _presenter = value;
                _presenter.View = this;

                _syncIconControl?.SetWorkItem(_presenter?.WorkItem);
            }
        }

        /// <summary>
        /// The weather, connectivity and settings handlers here only forward their events to the
        /// sync icon.
        /// </summary>
        [EventSubscription("WeatherStatusChanged", Microsoft.Practices.CompositeUI.EventBroker.ThreadOption.UserInterface)]
        public void HandleWeatherStatusChanged(object sender, WeatherStateChangedEventArgs e)
        {
            _syncIconControl?.HandleWeatherStatusChanged(sender, e);
        }

        [EventSubscription("ConnectivityChanged", Microsoft.Practices.CompositeUI.EventBroker.ThreadOption.UserInterface)]
        public void OnConnectivityChanged(object sender, Connectivity.ConnectionStateChangedEventArgs e)
        {
            _syncIconControl?.OnConnectivityChanged(sender, e);
        }

        /// <summary>
        /// Any settings change refreshes the icon's values; reapplying the panel's own colors
        /// happens in PreferencesChanged.
        /// </summary>
        [EventSubscription("ProgramSettingsChanged", Microsoft.Practices.CompositeUI.EventBroker.ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, EventArgs<ProgramSettingsInfoChanged.SettingsChanged> e)
        {
            _syncIconControl?.UpdateSettingsValues();
        }

        /// <summary>
        /// Repeats the Presenter setter's work-item hand-off when the control loads, so the icon
        /// receives it whichever of the two happens first.
        /// </summary>
        private void PlanProjectSharingSharedPanel_Load(object sender, EventArgs e)
        {
            _syncIconControl?.SetWorkItem(_presenter?.WorkItem);
        }

        /// <summary>
        /// Activation and deactivation are passed straight to the presenter.
        /// </summary>
        public void Activating()
        {
            _presenter.Activating();
        }

        public void Deactivating()
        {
            _presenter.Deactivating();
        }

        /// <summary>
        /// Explicit interface member that returns the control's own size.
        /// </summary>
        Size IPlanProjectSharingPanel.Size => this.Size;

        #region Event Handlers

        private void lnkTreeName_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            _presenter.NavigateToOnlineTree();
        }

        private void addMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void linkMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void typeANewStoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void scanMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Used by both the Sync Now menu item and the split button's main click. The checks run in
        /// order. Sync unavailable shows a warning and the error state. An invalid sync setting
        /// goes to the presenter's invalid-sync message. Only an online connection starts the
        /// incremental download, and otherwise the no-network alert appears.
        /// </summary>
        private void syncNowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!Presenter.IsSyncAvailable)
            {
                MessageBox.Show(Settings.Default.SyncNotAvailableMessage, GlobalStrings.TreeSyncNotAvailable, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                OnlineStateChanged(SyncUIStates.Error);
            }
            else if (!Settings.Default.SyncIsValid)
            {
                _presenter.ShowSyncIsInvalid();
            }
            else if (_connectionState == ConnectionState.Online)
            {
                _presenter.DoIncrementalSyncDownload();
            }
            else
            {
                AncestryCustomMessageBoxHelper.ShowNoNetworkAlert(_presenter.WorkItem.Services.Get<IFTMMessageBoxService>());
            }
        }

        /// <summary>
        /// Options and unlink both need an online connection and show the no-network alert
        /// otherwise.
        /// </summary>
        private void syncOptionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_connectionState == ConnectionState.Online)
            {
                _presenter.ShowSyncOptions();
            }
            else
            {
                AncestryCustomMessageBoxHelper.ShowNoNetworkAlert(_presenter.WorkItem.Services.Get<IFTMMessageBoxService>());
            }
        }

        private void unlinkTreeOptionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_connectionState == ConnectionState.Online)
            {
                _presenter.ShowUnlinkTreeDialog();
            }
            else
            {
                AncestryCustomMessageBoxHelper.ShowNoNetworkAlert(_presenter.WorkItem.Services.Get<IFTMMessageBoxService>());
            }
        }

        private void buttonInvite_Click(object sender, EventArgs e)
        {
            _presenter.ShowInviteManager();
        }

        private void aboutSynchronizingTreesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _presenter.NavigateToAboutSyncPage();
        }

        private void viewOnlineTreeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _presenter.NavigateToOnlineTree();
        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            _presenter.NavigateToTreePrivacy();
        }

        private void lnkTreeName_MouseEnter(object sender, EventArgs e)
        {
            lnkTreeName.LinkColor = Settings.Default.ControlDarkDarkColor;
        }

        private void lnkTreeName_MouseLeave(object sender, EventArgs e)
        {
            lnkTreeName.LinkColor = SystemColors.ControlText;
        }

        private void linkLabelMediaStatus_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            _presenter.HandleSyncMediaErrors();
        }

        /// <summary>
        /// A single menu item toggles. Online and logged in, it logs out. Online and logged out, it
        /// enables and opens the login dialog. Offline, it only shows the alert.
        /// </summary>
        private void logInToAncestryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this._connectionState == ConnectionState.Online && _presenter.IsLoggedIn)
            {
                _presenter.Logout();
            }
            else if (this._connectionState == ConnectionState.Online)
            {
                FTMSecurity.EnableLoginDialog();
                FTMSecurity.Login(false);
            }
            else
            {
                AncestryCustomMessageBoxHelper.ShowNoNetworkAlert(_presenter.WorkItem.Services.Get<IFTMMessageBoxService>());
            }
        }

        /// <summary>
        /// The toggle's text is set each time the menu opens, so it matches the presenter's current
        /// login state.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            logInToAncestryToolStripMenuItem.Text = _presenter.IsLoggedIn ? GlobalStrings.LogOutOfAncestry : GlobalStrings.LogInToAncestry;
        }

        /// <summary>
        /// Shows the grey image whenever the sync button is disabled, so every Enabled change from
        /// DisableSyncButton or the state handlers is reflected.
        /// </summary>
        private void splitButtonSync_EnabledChanged(object sender, EventArgs e)
        {
            splitButtonSync.Image = splitButtonSync.Enabled ? GlobalResources.Sync_Arrows : GlobalResources.Sync_Arrows_disabled;
        }

        /// <summary>
        /// Keeps panelLayout stretched to the control's bottom edge minus a 2-pixel margin. The
        /// height is written only when it differs, which avoids extra layout on each resize. For
        /// example, a 300-pixel control with the layout at top 27 gives 271.
        /// </summary>
        private void panelSummary_Resize(object sender, EventArgs e)
        {
            int newHeight = this.Height - this.panelLayout.Top - 2;   // bottom 2 pixels of clearance.

            if (this.panelLayout.Height != newHeight)
            {
                this.panelLayout.Height = newHeight;
            }
        }

        /// <summary>
        /// The name column fills the width left after the see-living column, the vertical
        /// scrollbar's width and 4 pixels. For example, a 250-pixel list with a 60-pixel column and
        /// a 17-pixel scrollbar gives 169.
        /// </summary>
        private void lstInvitees_SizeChanged(object sender, EventArgs e)
        {
            columnHeaderName.Width = lstInvitees.Width - columnHeaderSeeLiving.Width - SystemInformation.VerticalScrollBarWidth - 4;
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup disposes the injected presenter and then the designer container; the
            // uploader subscription is released separately by the Disposed handler.
            if (disposing)
            {
                if (_presenter != null)
                {
                    _presenter.Dispose();
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer container holding the context menu and tooltip so they are disposed with the
        /// control.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Public, unlike the other designer fields.
        /// </summary>
        public FTM.UI.Common.CaptionPanel panelSummary;
        private System.Windows.Forms.Label lblLocalTreeChanged;
        private System.Windows.Forms.Label lblOnlineTreeChanged;
        private System.Windows.Forms.Label lblSyncDate;
        /// <summary>
        /// WinForms host for the WPF sync icon assigned in the constructor.
        /// </summary>
        private System.Windows.Forms.Integration.ElementHost picArrow;
        private System.Windows.Forms.Label lblLocalTreeChangedDate;
        private System.Windows.Forms.Label lblOnlineTreeChangedDate;
        private System.Windows.Forms.LinkLabel lnkTreeName;
        private FTM.UI.Common.SplitButton splitButtonSync;
        private System.Windows.Forms.ToolStripMenuItem syncNowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem syncOptionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        /// <summary>
        /// Its click opens the tree privacy page through the presenter.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem manageOnlineTreeInviteesToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem viewOnlineTreeToolStripMenuItem;
        private System.Windows.Forms.TableLayoutPanel panelLayout;
        private System.Windows.Forms.ListView lstInvitees;
        private System.Windows.Forms.ColumnHeader columnHeaderName;
        private System.Windows.Forms.ColumnHeader columnHeaderSeeLiving;
        /// <summary>
        /// Created and added by the designer but removed from the list at runtime; only its width
        /// is used, to widen the name column.
        /// </summary>
        private System.Windows.Forms.ColumnHeader columnHeaderLastVisit;
        private System.Windows.Forms.Panel panelSharedDetails;
        private System.Windows.Forms.Button btnInvite;
        private System.Windows.Forms.Label labelNoInvitees;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label lblSyncStatusDetail;
        private System.Windows.Forms.Label lblMainStatus;
        private System.Windows.Forms.Label lblShareStatus;
        private System.Windows.Forms.Label lblShareDetail;
        private System.Windows.Forms.Label lblSync;
        private System.Windows.Forms.TableLayoutPanel panelSyncDetails;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem logInToAncestryToolStripMenuItem;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.LinkLabel linkLabelMediaStatus;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel panelSyncStatus;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TableLayoutPanel panelSharedStatus;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ToolStripMenuItem unlinkTreeOptionsToolStripMenuItem;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlanProjectSharingSharedPanel));
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.syncNowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.syncOptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unlinkTreeOptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.manageOnlineTreeInviteesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.viewOnlineTreeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.logInToAncestryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.panelSummary = new FTM.UI.Common.CaptionPanel();
            this.panelLayout = new System.Windows.Forms.TableLayoutPanel();
            this.panelSyncStatus = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.picArrow = new System.Windows.Forms.Integration.ElementHost();
            this.lblMainStatus = new System.Windows.Forms.Label();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.splitButtonSync = new FTM.UI.Common.SplitButton();
            this.lblSyncStatusDetail = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.panelSyncDetails = new System.Windows.Forms.TableLayoutPanel();
            this.lnkTreeName = new System.Windows.Forms.LinkLabel();
            this.lblSync = new System.Windows.Forms.Label();
            this.lblSyncDate = new System.Windows.Forms.Label();
            this.lblOnlineTreeChanged = new System.Windows.Forms.Label();
            this.lblOnlineTreeChangedDate = new System.Windows.Forms.Label();
            this.lblLocalTreeChanged = new System.Windows.Forms.Label();
            this.lblLocalTreeChangedDate = new System.Windows.Forms.Label();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.linkLabelMediaStatus = new System.Windows.Forms.LinkLabel();
            this.label2 = new System.Windows.Forms.Label();
            this.panelSharedStatus = new System.Windows.Forms.TableLayoutPanel();
            this.label3 = new System.Windows.Forms.Label();
            this.lblShareDetail = new System.Windows.Forms.Label();
            this.lblShareStatus = new System.Windows.Forms.Label();
            this.panelSharedDetails = new System.Windows.Forms.Panel();
            this.labelNoInvitees = new System.Windows.Forms.Label();
            this.btnInvite = new System.Windows.Forms.Button();
            this.lstInvitees = new System.Windows.Forms.ListView();
            this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderSeeLiving = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderLastVisit = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1.SuspendLayout();
            this.panelSummary.SuspendLayout();
            this.panelLayout.SuspendLayout();
            this.panelSyncStatus.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.panelSyncDetails.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.panelSharedStatus.SuspendLayout();
            this.panelSharedDetails.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.syncNowToolStripMenuItem,
            this.syncOptionsToolStripMenuItem,
            this.unlinkTreeOptionsToolStripMenuItem,
            this.toolStripSeparator1,
            this.toolStripMenuItem1,
            this.manageOnlineTreeInviteesToolStripMenuItem,
            this.toolStripSeparator2,
            this.viewOnlineTreeToolStripMenuItem,
            this.toolStripMenuItem2,
            this.logInToAncestryToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // syncNowToolStripMenuItem
            // 
            this.syncNowToolStripMenuItem.Name = "syncNowToolStripMenuItem";
            resources.ApplyResources(this.syncNowToolStripMenuItem, "syncNowToolStripMenuItem");
            this.syncNowToolStripMenuItem.Click += new System.EventHandler(this.syncNowToolStripMenuItem_Click);
            // 
            // syncOptionsToolStripMenuItem
            // 
            this.syncOptionsToolStripMenuItem.Name = "syncOptionsToolStripMenuItem";
            resources.ApplyResources(this.syncOptionsToolStripMenuItem, "syncOptionsToolStripMenuItem");
            this.syncOptionsToolStripMenuItem.Click += new System.EventHandler(this.syncOptionsToolStripMenuItem_Click);
            // 
            // unlinkTreeOptionsToolStripMenuItem
            // 
            this.unlinkTreeOptionsToolStripMenuItem.Name = "unlinkTreeOptionsToolStripMenuItem";
            resources.ApplyResources(this.unlinkTreeOptionsToolStripMenuItem, "unlinkTreeOptionsToolStripMenuItem");
            this.unlinkTreeOptionsToolStripMenuItem.Click += new System.EventHandler(this.unlinkTreeOptionsToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // manageOnlineTreeInviteesToolStripMenuItem
            // 
            this.manageOnlineTreeInviteesToolStripMenuItem.Name = "manageOnlineTreeInviteesToolStripMenuItem";
            resources.ApplyResources(this.manageOnlineTreeInviteesToolStripMenuItem, "manageOnlineTreeInviteesToolStripMenuItem");
            this.manageOnlineTreeInviteesToolStripMenuItem.Click += new System.EventHandler(this.buttonInvite_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // viewOnlineTreeToolStripMenuItem
            // 
            this.viewOnlineTreeToolStripMenuItem.Name = "viewOnlineTreeToolStripMenuItem";
            resources.ApplyResources(this.viewOnlineTreeToolStripMenuItem, "viewOnlineTreeToolStripMenuItem");
            this.viewOnlineTreeToolStripMenuItem.Click += new System.EventHandler(this.viewOnlineTreeToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // logInToAncestryToolStripMenuItem
            // 
            this.logInToAncestryToolStripMenuItem.Name = "logInToAncestryToolStripMenuItem";
            resources.ApplyResources(this.logInToAncestryToolStripMenuItem, "logInToAncestryToolStripMenuItem");
            this.logInToAncestryToolStripMenuItem.Click += new System.EventHandler(this.logInToAncestryToolStripMenuItem_Click);
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            this.toolTip1.SetToolTip(this.progressBar1, resources.GetString("progressBar1.ToolTip"));
            // 
            // panelSummary
            // 
            this.panelSummary.AnimationEnabled = true;
            this.panelSummary.AnimationHeightStep = 30;
            this.panelSummary.AnimationInterval = 10;
            resources.ApplyResources(this.panelSummary, "panelSummary");
            this.panelSummary.BackColor = System.Drawing.Color.FromArgb(242, 245, 249);
            this.panelSummary.BorderColor = System.Drawing.Color.FromArgb(158, 178, 201);
            this.panelSummary.BorderRoundedBottom = true;
            this.panelSummary.BorderRoundedTop = true;
            this.panelSummary.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelSummary.CaptionFont = null;
            this.panelSummary.CaptionForeColor = System.Drawing.Color.FromArgb(32, 64, 96);
            this.panelSummary.CaptionGradientBegin = System.Drawing.Color.FromArgb(158, 178, 201);
            this.panelSummary.CaptionGradientEnd = System.Drawing.Color.FromArgb(96, 116, 160);
            this.panelSummary.CaptionGradientPaint = false;
            this.panelSummary.CaptionHeight = 27;
            this.panelSummary.CaptionTextWidth = -1;
            this.panelSummary.CaptionVisible = true;
            this.panelSummary.Controls.Add(this.panelLayout);
            this.panelSummary.Exapandable = false;
            this.panelSummary.ExpanderShiftX = -10;
            this.panelSummary.ExpanderShiftY = 4;
            this.panelSummary.ExpanderVisibility = false;
            this.panelSummary.FixResize = true;
            this.panelSummary.IsExpanded = true;
            this.panelSummary.Name = "panelSummary";
            this.panelSummary.PanelGradientPaint = false;
            this.panelSummary.Resize += new System.EventHandler(this.panelSummary_Resize);
            // 
            // panelLayout
            // 
            resources.ApplyResources(this.panelLayout, "panelLayout");
            this.panelLayout.Controls.Add(this.panelSyncStatus, 0, 1);
            this.panelLayout.Controls.Add(this.panelSyncDetails, 0, 2);
            this.panelLayout.Controls.Add(this.panelSharedStatus, 0, 3);
            this.panelLayout.Controls.Add(this.panelSharedDetails, 0, 4);
            this.panelLayout.Name = "panelLayout";
            // 
            // panelSyncStatus
            // 
            resources.ApplyResources(this.panelSyncStatus, "panelSyncStatus");
            this.panelSyncStatus.Controls.Add(this.tableLayoutPanel3, 0, 0);
            this.panelSyncStatus.Controls.Add(this.tableLayoutPanel4, 0, 1);
            this.panelSyncStatus.Controls.Add(this.label1, 0, 2);
            this.panelSyncStatus.Name = "panelSyncStatus";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.picArrow, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.lblMainStatus, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // picArrow
            // 
            resources.ApplyResources(this.picArrow, "picArrow");
            this.picArrow.Name = "picArrow";
            this.picArrow.TabStop = false;
            this.picArrow.Child = null;
            // 
            // lblMainStatus
            // 
            this.lblMainStatus.AutoEllipsis = true;
            resources.ApplyResources(this.lblMainStatus, "lblMainStatus");
            this.lblMainStatus.Name = "lblMainStatus";
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.splitButtonSync, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.lblSyncStatusDetail, 0, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // splitButtonSync
            // 
            resources.ApplyResources(this.splitButtonSync, "splitButtonSync");
            this.splitButtonSync.BackColor = System.Drawing.Color.Transparent;
            this.splitButtonSync.ContextMenuStrip = this.contextMenuStrip1;
            this.splitButtonSync.Name = "splitButtonSync";
            this.splitButtonSync.UseVisualStyleBackColor = false;
            this.splitButtonSync.EnabledChanged += new System.EventHandler(this.splitButtonSync_EnabledChanged);
            this.splitButtonSync.Click += new System.EventHandler(this.syncNowToolStripMenuItem_Click);
            // 
            // lblSyncStatusDetail
            // 
            this.lblSyncStatusDetail.AutoEllipsis = true;
            resources.ApplyResources(this.lblSyncStatusDetail, "lblSyncStatusDetail");
            this.lblSyncStatusDetail.Name = "lblSyncStatusDetail";
            this.lblSyncStatusDetail.UseMnemonic = false;
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Silver;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // panelSyncDetails
            // 
            resources.ApplyResources(this.panelSyncDetails, "panelSyncDetails");
            this.panelSyncDetails.Controls.Add(this.lnkTreeName, 0, 0);
            this.panelSyncDetails.Controls.Add(this.lblSync, 0, 1);
            this.panelSyncDetails.Controls.Add(this.lblSyncDate, 1, 1);
            this.panelSyncDetails.Controls.Add(this.lblOnlineTreeChanged, 0, 2);
            this.panelSyncDetails.Controls.Add(this.lblOnlineTreeChangedDate, 1, 2);
            this.panelSyncDetails.Controls.Add(this.lblLocalTreeChanged, 0, 3);
            this.panelSyncDetails.Controls.Add(this.lblLocalTreeChangedDate, 1, 3);
            this.panelSyncDetails.Controls.Add(this.flowLayoutPanel1, 0, 4);
            this.panelSyncDetails.Controls.Add(this.label2, 0, 5);
            this.panelSyncDetails.Name = "panelSyncDetails";
            // 
            // lnkTreeName
            // 
            this.lnkTreeName.AutoEllipsis = true;
            resources.ApplyResources(this.lnkTreeName, "lnkTreeName");
            this.panelSyncDetails.SetColumnSpan(this.lnkTreeName, 2);
            this.lnkTreeName.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.lnkTreeName.LinkColor = System.Drawing.SystemColors.ControlText;
            this.lnkTreeName.Name = "lnkTreeName";
            this.lnkTreeName.UseCompatibleTextRendering = true;
            this.lnkTreeName.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkTreeName_LinkClicked);
            this.lnkTreeName.MouseEnter += new System.EventHandler(this.lnkTreeName_MouseEnter);
            this.lnkTreeName.MouseLeave += new System.EventHandler(this.lnkTreeName_MouseLeave);
            // 
            // lblSync
            // 
            this.lblSync.AutoEllipsis = true;
            resources.ApplyResources(this.lblSync, "lblSync");
            this.lblSync.Name = "lblSync";
            // 
            // lblSyncDate
            // 
            this.lblSyncDate.AutoEllipsis = true;
            resources.ApplyResources(this.lblSyncDate, "lblSyncDate");
            this.lblSyncDate.Name = "lblSyncDate";
            // 
            // lblOnlineTreeChanged
            // 
            this.lblOnlineTreeChanged.AutoEllipsis = true;
            resources.ApplyResources(this.lblOnlineTreeChanged, "lblOnlineTreeChanged");
            this.lblOnlineTreeChanged.Name = "lblOnlineTreeChanged";
            // 
            // lblOnlineTreeChangedDate
            // 
            this.lblOnlineTreeChangedDate.AutoEllipsis = true;
            resources.ApplyResources(this.lblOnlineTreeChangedDate, "lblOnlineTreeChangedDate");
            this.lblOnlineTreeChangedDate.Name = "lblOnlineTreeChangedDate";
            // 
            // lblLocalTreeChanged
            // 
            this.lblLocalTreeChanged.AutoEllipsis = true;
            resources.ApplyResources(this.lblLocalTreeChanged, "lblLocalTreeChanged");
            this.lblLocalTreeChanged.Name = "lblLocalTreeChanged";
            // 
            // lblLocalTreeChangedDate
            // 
            this.lblLocalTreeChangedDate.AutoEllipsis = true;
            resources.ApplyResources(this.lblLocalTreeChangedDate, "lblLocalTreeChangedDate");
            this.lblLocalTreeChangedDate.Name = "lblLocalTreeChangedDate";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.panelSyncDetails.SetColumnSpan(this.flowLayoutPanel1, 2);
            this.flowLayoutPanel1.Controls.Add(this.linkLabelMediaStatus);
            this.flowLayoutPanel1.Controls.Add(this.progressBar1);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // linkLabelMediaStatus
            // 
            resources.ApplyResources(this.linkLabelMediaStatus, "linkLabelMediaStatus");
            this.linkLabelMediaStatus.AutoEllipsis = true;
            this.linkLabelMediaStatus.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.linkLabelMediaStatus.LinkColor = System.Drawing.Color.Black;
            this.linkLabelMediaStatus.Name = "linkLabelMediaStatus";
            this.linkLabelMediaStatus.TabStop = true;
            this.linkLabelMediaStatus.Tag = "processing {0} of {1} files";
            this.linkLabelMediaStatus.UseCompatibleTextRendering = true;
            this.linkLabelMediaStatus.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelMediaStatus_LinkClicked);
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Silver;
            this.panelSyncDetails.SetColumnSpan(this.label2, 2);
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // panelSharedStatus
            // 
            resources.ApplyResources(this.panelSharedStatus, "panelSharedStatus");
            this.panelSharedStatus.Controls.Add(this.label3, 0, 2);
            this.panelSharedStatus.Controls.Add(this.lblShareDetail, 0, 1);
            this.panelSharedStatus.Controls.Add(this.lblShareStatus, 0, 0);
            this.panelSharedStatus.Name = "panelSharedStatus";
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Silver;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // lblShareDetail
            // 
            this.lblShareDetail.AutoEllipsis = true;
            resources.ApplyResources(this.lblShareDetail, "lblShareDetail");
            this.lblShareDetail.Name = "lblShareDetail";
            // 
            // lblShareStatus
            // 
            this.lblShareStatus.AutoEllipsis = true;
            resources.ApplyResources(this.lblShareStatus, "lblShareStatus");
            this.lblShareStatus.Name = "lblShareStatus";
            // 
            // panelSharedDetails
            // 
            resources.ApplyResources(this.panelSharedDetails, "panelSharedDetails");
            this.panelSharedDetails.Controls.Add(this.labelNoInvitees);
            this.panelSharedDetails.Controls.Add(this.btnInvite);
            this.panelSharedDetails.Controls.Add(this.lstInvitees);
            this.panelSharedDetails.Name = "panelSharedDetails";
            // 
            // labelNoInvitees
            // 
            resources.ApplyResources(this.labelNoInvitees, "labelNoInvitees");
            this.labelNoInvitees.AutoEllipsis = true;
            this.labelNoInvitees.Name = "labelNoInvitees";
            // 
            // btnInvite
            // 
            resources.ApplyResources(this.btnInvite, "btnInvite");
            this.btnInvite.Name = "btnInvite";
            this.btnInvite.UseVisualStyleBackColor = true;
            this.btnInvite.Click += new System.EventHandler(this.buttonInvite_Click);
            // 
            // lstInvitees
            // 
            this.lstInvitees.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lstInvitees.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName,
            this.columnHeaderSeeLiving,
            this.columnHeaderLastVisit});
            resources.ApplyResources(this.lstInvitees, "lstInvitees");
            this.lstInvitees.FullRowSelect = true;
            this.lstInvitees.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstInvitees.MultiSelect = false;
            this.lstInvitees.Name = "lstInvitees";
            this.lstInvitees.ShowItemToolTips = true;
            this.lstInvitees.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lstInvitees.TabStop = false;
            this.lstInvitees.UseCompatibleStateImageBehavior = false;
            this.lstInvitees.View = System.Windows.Forms.View.Details;
            this.lstInvitees.SizeChanged += new System.EventHandler(this.lstInvitees_SizeChanged);
            this.lstInvitees.DoubleClick += new System.EventHandler(this.buttonInvite_Click);
            // 
            // columnHeaderName
            // 
            resources.ApplyResources(this.columnHeaderName, "columnHeaderName");
            // 
            // columnHeaderSeeLiving
            // 
            resources.ApplyResources(this.columnHeaderSeeLiving, "columnHeaderSeeLiving");
            // 
            // columnHeaderLastVisit
            // 
            resources.ApplyResources(this.columnHeaderLastVisit, "columnHeaderLastVisit");
            // 
            // PlanProjectSharingSharedPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panelSummary);
            this.Name = "PlanProjectSharingSharedPanel";
            this.contextMenuStrip1.ResumeLayout(false);
            this.panelSummary.ResumeLayout(false);
            this.panelLayout.ResumeLayout(false);
            this.panelLayout.PerformLayout();
            this.panelSyncStatus.ResumeLayout(false);
            this.panelSyncStatus.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.panelSyncDetails.ResumeLayout(false);
            this.panelSyncDetails.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.panelSharedStatus.ResumeLayout(false);
            this.panelSharedDetails.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
