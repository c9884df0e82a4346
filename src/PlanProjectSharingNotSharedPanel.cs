namespace FTM.UI.PlanModule
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Forms.Integration;
    using System.Windows.Media;
    using FTM.Connectivity;
    using FTM.Shared;
    using FTM.Shared.Controls.WPFUtils;
    using FTM.UI.Common;
    using FTM.UI.Common.ProgramSettingsInfoChanged;
    using FTM.Services;
    using FTM.WNotifier;
    using FTM.WPFControls;
    using Microsoft.Practices.CompositeUI.EventBroker;
    using Microsoft.Practices.CompositeUI.SmartParts;
    using Microsoft.Practices.ObjectBuilder;
        
    /// <summary>
    /// Render plan details if the plan is not yet shared.
    /// </summary>
    [ToolboxItem(false)]
    [SmartPart]
    public partial class PlanProjectSharingNotSharedPanel : System.Windows.Forms.UserControl, IPlanProjectSharingPanel
    {
        
        /// <summary>
        /// Original Bounds
        /// </summary>
        private Rectangle _origBounds;

        /// <summary>
        /// Icon control, displays online/offline/conflict/sync/error icons with tooltip, plus controls context menus
        /// </summary>
        private SyncIconControl _syncIconControl;

        /// <summary>
        /// Stashed min height for shared panel
        /// </summary>
        private int _storedMinHeight;
        private PlanProjectSharingPresenter _presenter;

        /// <summary>
        /// Raised when the panel has been expanded or collapsed, with the height of the summary panel.
        /// </summary>
        public EventHandler<int> SharedPanelExapandedCollapsed;

        /// <summary>
        /// Raised when the panel begins to expand.
        /// </summary>
        public EventHandler SharedPanelBeginExpand;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlanProjectSharingNotSharedPanel"/> class.
        /// Create a new instance
        /// </summary>
        public PlanProjectSharingNotSharedPanel()
        {
            // Designer setup must run first: picTreeSyncedState and the labels used below do not
            // exist until it returns, and the ChildChanged handler it wires is in place before the
            // child is assigned here.
            InitializeComponent();
            
            // sync icon control
            _syncIconControl = new SyncIconControl(_presenter?.WorkItem);
            // Assigning the child raises ChildChanged, which switches the WPF icon to software
            // rendering at once or when it finishes loading.
            picTreeSyncedState.Child = _syncIconControl;

            SetDisplayColors();
            
            // This panel only appears for trees that are not shared, so the icon starts in the
            // not-linked state.
            _syncIconControl.SetImage(GlobalResources.link_notlinked);
            
            // The designer leaves the caption panel non-expandable; expanding and collapsing is
            // enabled only here, at run time.
            panelSummary.Exapandable = true;
            panelSummary.PanelExpandedCollapsed += PanelExpandedCollapsed;
            panelSummary.PanelBeginExpand += delegate 
            {
                // The event field is invoked without a null check, so the host must assign a
                // handler before the user first expands the panel.
                SharedPanelBeginExpand(this, EventArgs.Empty);
            };
            Load += PlanProjectSharingNotSharedPanel_Load;
        }

        private void PanelExpandedCollapsed(object sender, EventArgs eventArgs)
        {
            // Collapsed compares heights, so it must be read after the caption panel has finished
            // resizing, which is why this runs from the panel's expanded/collapsed event.
            if (Collapsed)
            {
                // The minimum height is stashed and cleared because a nonzero minimum would keep
                // the control from shrinking to the caption height; expanding restores it.
                _storedMinHeight = this.MinimumSize.Height;
                this.MinimumSize = new System.Drawing.Size(0, 0);
            }
            else
            {
                this.MinimumSize = new System.Drawing.Size(0, _storedMinHeight);
            }
            // Reports the caption panel's height, not this control's, so the host can size its
            // layout to match; this also has no null check.
            SharedPanelExapandedCollapsed(this, panelSummary.Height);
        }

        void IPlanProjectSharingPanel.PreferencesChanged(SettingsChanged info)
        {
            // Colors are reapplied only when the darker-control-colors flag is among the changed
            // settings; the other changes need no repaint.
            if ((info & SettingsChanged.DarkerControlColors) != 0)
            {
                SetDisplayColors();
			}
            // The presenter must be set before preferences change notifications arrive, since it
            // is dereferenced without a check.
            if (_presenter.IsReadOnly())
            {
                btnUpload.Enabled = false;
            }
            else
            {
                btnUpload.Enabled = true;                
            }
            UpdateUIComponentsState();
        }


        void IPlanProjectSharingPanel.ChangeCursor(Cursor cursor)
        {
            Cursor = cursor;
        }

        /// <summary>
        /// Update the media panel details.
        /// </summary>
        /// <param name="remainingItems">the remaining items to be uploaded</param>
        /// <param name="totalMediaItems">the original total items to be uploaded</param>
        public void UpdateMediaStatus(int remainingItems, int totalMediaItems)
        {
        }

        /// <summary>
        /// This method is used to update the Media details link text and style.
        /// </summary>
        /// <param name="linkText">text of the link</param>
        /// <param name="errorEncountered">if an error is encountered</param>
        public void UpdateMediaDetailsLink(string linkText, bool errorEncountered)
        {
        }
        
        /// <summary>
        /// Set the display colors for the various text boxes and labels
        /// </summary>
        private void SetDisplayColors()
        {
            panelSummary.BackColor = Shared.Settings.Default.ControlColor;
            panelSummary.BorderColor = Shared.Settings.Default.GrayTextColor;
            lblDivider.BackColor = Shared.Settings.Default.GrayTextColor; 
            
            panelSummary.CaptionForeColor = Shared.Settings.Default.ControlTextColor;
            panelSummary.CaptionGradientBegin = Shared.Settings.Default.ControlDarkColor;
            panelSummary.CaptionGradientEnd = Shared.Settings.Default.ControlDarkDarkColor;

            lblSyncState.ForeColor = Shared.Settings.Default.ControlTextAlert;
            lblSyncStateDetails.ForeColor = Shared.Settings.Default.ControlTextColor;
            lblEasy.ForeColor = Shared.Settings.Default.ControlTextSoft;
            lblAccess.ForeColor = Shared.Settings.Default.ControlTextSoft;
            lblChanges.ForeColor = Shared.Settings.Default.ControlTextSoft;
            lblBenefits.ForeColor = Shared.Settings.Default.ControlTextSoft;
        }
        
        public void UpdateUIComponentsState()
        {
        }

        /// <summary>
        /// Called when the connection has changed (VeldaniaOnline, InvitationsOnline, etc.)
        /// </summary>
        /// <param name="state"></param>
        public void OnlineStateChanged(SyncUIStates state)
        {
        }

        /// <summary>
        /// Refreshes control state each time the panel is shown or hidden.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            UpdateUIComponentsState();
        }

        /// <summary>
        /// The CAB builder creates a new presenter and injects it through this setter, which links
        /// the view and hands the work item to the icon control.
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
                // The presenter is dereferenced here, so assigning null throws.
                _presenter.View = this;
                _syncIconControl?.SetWorkItem(_presenter?.WorkItem);
                PostPresenterInit();
            }
        }
        
        /// <summary>
        /// Handle the WeatherStatusChanged event so we can update the sync log icon if needed
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">WeatherStateChangedEventArgs</param>
        [EventSubscription("WeatherStatusChanged", ThreadOption.UserInterface)]
        public void HandleWeatherStatusChanged(object sender, WeatherStateChangedEventArgs e)
        {
            _syncIconControl?.HandleWeatherStatusChanged(sender, e);
        }

        /// <summary>
        /// Update sync log icon if needed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [EventSubscription("ConnectivityChanged", ThreadOption.UserInterface)]
        public void OnConnectivityChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            _syncIconControl?.OnConnectivityChanged(sender, e);
        }

        /// <summary>
        /// Handle the ProgramSettingsChanged event
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">the event args</param>
        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, EventArgs<SettingsChanged> e)
        {
            _syncIconControl?.UpdateSettingsValues();
        }
        
        /// <summary>
        /// Call after the presenter has been set, to initialize what needs to be initialized
        /// </summary>
        private void PostPresenterInit()
        {
            // Records the bounds as they are at injection time.
            _origBounds = Bounds;
        }

        private void PlanProjectSharingNotSharedPanel_Load(object sender, EventArgs e)
        {
            // The work item is given to the icon again on Load, covering the case where the icon
            // was built before any presenter existed.
            _syncIconControl?.SetWorkItem(_presenter?.WorkItem);
        }

        /// <summary>
        /// Called when the plan panel is being activated.
        /// </summary>
        public void Activating()
        {
            _presenter.Activating();
        }

        /// <summary>
        /// Called when the plan panel is being deactivated.
        /// </summary>
        public void Deactivating()
        {
            _presenter.Deactivating();
        }

        private void label6_Click(object sender, EventArgs e)
        {

        }

        private void button1_Click(object sender, EventArgs e)
        {
            _presenter.DoInitialSyncToVeldania();
            
        }

        private void panelSummary_Resize(object sender, EventArgs e)
        {
            // Width thresholds at which longer benefit texts are appended; they are larger with
            // large fonts because the same text takes more room.
            var threshold1 = (Shared.Settings.Default.LargeFonts ? 675 : 550);
            var threshold2 = (Shared.Settings.Default.LargeFonts ? 850 : 700);

            // Change the text
            lblEasy.Text = GlobalStrings.ItsFreeAndEasyToSharWwithFamilyAndOthers;
            // Each resize starts again from the short texts, so appended sentences never pile up
            // across resizes.
            lblAccess.Text = GlobalStrings.YouCanAccessYourTreeFromAnyInternetConnection;
            lblChanges.Text = GlobalStrings.ChangesYouMakeToEitherTreeAppearInBothPlaces;

            // This control's width is compared, not the caption panel's. At 600 px with normal
            // fonts, the easy and access texts get their extra sentence, but the changes text
            // stays short until the width passes 700.
            if (this.Width > threshold1)
            {
                lblEasy.Text += GlobalStrings.YouCanShareYourTreePubliclyOrWithOnlyThoseYouInvite;
                lblAccess.Text += GlobalStrings.AndFromYouriPadOriPhone;
            }
            if (this.Width > threshold2)
            {
                lblChanges.Text += GlobalStrings.ChangesOfInvitedOnlineContributorsAreCopiedToYourTreeInFTM;
            }

        }

        /// <summary>
        /// Updates the panel with the latest invitees list.
        /// </summary>
        /// <param name="invitees"></param>
        public void UpdateInvitePanel(List<TreeInvitee> invitees)
        {
        }


        void IPlanProjectSharingPanel.DisableSyncButton(bool bDisable)
        {
            btnUpload.Enabled = !bDisable;
        }

        /// <summary>
        /// Determines if the control is collapsed.
        /// </summary>
        public bool Collapsed
        {
            get
            {
                // The control counts as collapsed when it is exactly as tall as the caption panel,
                // meaning nothing else takes up its height.
                return Size.Height == panelSummary.Height;
            }
        }

        /// <summary>
        /// Determines the height of the caption panel when the control is collapsed
        /// </summary>
        public int CaptionPanelHeight
        {
            get
            {
                return panelSummary.CaptionHeight;
            }
        }

        /// <summary>
        /// Gets the size of the panel.
        /// </summary>
        System.Drawing.Size IPlanProjectSharingPanel.Size
        {
            get
            {
                return this.Size;
            }
        }

        /// <summary>
        /// Syncs the state of the control.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="animationEnable"></param>
        public void Expand(bool state, bool animationEnable)
        {
            // Animation is switched only for this call and then put back, so one instant expand
            // does not turn animation off for later clicks by the user.
            bool bSavedAnimationEnabled = panelSummary.AnimationEnabled;
            panelSummary.AnimationEnabled = animationEnable;
            panelSummary.IsExpanded = state;
            panelSummary.AnimationEnabled = bSavedAnimationEnabled;
        }

        /// <summary>
        /// Real estate for subscribing to the ChildChanged event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PicTreeSyncedState_ChildChanged(object sender, ChildChangedEventArgs e)
        {
            // Detaches from the old child so a replaced element does not keep this handler or get
            // set up again when it loads.
            if (e.PreviousChild is FrameworkElement prevFrameworkElement)
            {
                prevFrameworkElement.Loaded -= Child_Loaded;
            }

            if (picTreeSyncedState.Child is FrameworkElement childFrameworkElement)
            {
                // A child that is already loaded will not raise Loaded again, so it is set up at
                // once; otherwise setup waits for Loaded.
                if (childFrameworkElement.IsLoaded)
                {
                    SetupChild(childFrameworkElement);
                }
                else
                {
                    childFrameworkElement.Loaded += Child_Loaded;
                }
            }
        }

        /// <summary>
        /// Wrapper method to subscribe to the loaded event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Child_Loaded(object sender, RoutedEventArgs e)
        {
            SetupChild((FrameworkElement)sender);
        }

        /// <summary>
        /// Sets the software render mode for the control.
        /// </summary>
        /// <param name="child"></param>
        private static void SetupChild(FrameworkElement child)
        {
            // The WPF icon hosted in the WinForms ElementHost is forced to software rendering.
            RenderUtils.SetSoftwareRenderMode(child);          
        }
    }
}
