/*
 * A presenter and view for a captioned panel that hosts a WPF TreeVault widget inside WinForms
 * through an ElementHost. When the object builder injects a new presenter through the Presenter
 * property, the view links itself back to it. It also binds the widget's DataContext to a view
 * model that the presenter fetches from the parent work item by a fixed key. A UI-thread event
 * subscription passes settings changes to the view, which reapplies the panel colors only when the
 * color flag is set. A hosted WPF child is switched to software rendering once it has loaded.
 */
using FTM.Shared;
using FTM.Shared.Controls.WPFUtils;
using FTM.UI.Common;
using FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.TreeVault;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.SmartClient.Library;
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace FTM.UI.PlanModule.Views.PlanProjectSummaryPanel
{
    /// <summary>
    /// Presenter class for PlanProjectTreeVaultPanel.
    /// </summary>
    public class PlanProjectTreeVaultPresenter : Presenter<IPlanProjectTreeVaultPanel>
    {
        /// <summary>
        /// The UserInterface thread option delivers the event on the UI thread, so the view can
        /// touch its controls directly.
        /// </summary>
        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(
            object sender,
            EventArgs<Common.ProgramSettingsInfoChanged.SettingsChanged> e)
        {
            View.PreferencesChanged(e.Data);
        }

        public TreeVaultWidgetViewModel GetModel()
        {
            // The `as` cast yields null if the key is absent or holds another type, leaving the
            // widget with a null DataContext.
            return this.WorkItem.Parent.Items.Get("TreeVaultWidgetViewModel_Instance") as TreeVaultWidgetViewModel;
        }

        /// <summary>
        /// Определяет возможность выполнить бэкап сейчас
        /// </summary>
        private bool CanBackupNow()
        {
            // True only when the connection manager reports Connected and the root command is
            // currently enabled.
            var canBackupNow = this.WorkItem.Services.Get<FTM.Connectivity.IConnectionManager>()
                               .ConnectionState == Connectivity.ConnectionState.Connected
                               && this.WorkItem.RootWorkItem.Commands["SmkCloudCreateBackup"].Status ==
                               Microsoft.Practices.CompositeUI.Commands.CommandStatus.Enabled;

            return canBackupNow;
        }
    }

    /// <summary>
    /// View class for PlanProjectTreeVaultPanel.
    /// </summary>
    public partial class PlanProjectTreeVaultPanel : UserControl, IPlanProjectTreeVaultPanel
    {

        #region Controls
        private PlanProjectTreeVaultPresenter _presenter = null;
        #endregion

        /// <summary>
        /// CreateNew makes the object builder construct a fresh presenter and assign it through
        /// this setter.
        /// </summary>
        [CreateNew]
        public PlanProjectTreeVaultPresenter Presenter
        {
            get
            {
                return this._presenter;
            }
            set
            {
                this._presenter = value;
                this._presenter.View = this;
                // GetModel reads WorkItem.Parent, so the presenter must already be attached to its
                // work item when it is assigned here.
                _treeVaultWidget.DataContext = _presenter.GetModel();
            }
        }

        #region Constructors

        public PlanProjectTreeVaultPanel()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it writes to panelSummary.
            SetDisplayColors();
            // Replaces the designer's caption and text with the shared string.
            panelSummary.CaptionText = GlobalStrings.TreeVaultWidgetCaptionWithR;
            panelSummary.Text = GlobalStrings.TreeVaultWidgetCaptionWithR;
        }

        #endregion

        #region IPlanProjectTreeVaultPanel

        void IPlanProjectTreeVaultPanel.PreferencesChanged(Common.ProgramSettingsInfoChanged.SettingsChanged info)
        {
            // Flags test: any settings change that lacks the Colors bit leaves the panel as it is.
            if ((info & Common.ProgramSettingsInfoChanged.SettingsChanged.Colors) != 0)
            {
                SetDisplayColors();
            }
        }

        #endregion

        private void SetDisplayColors()
        {
            panelSummary.BackColor = Shared.Settings.Default.ControlColor;
            panelSummary.BorderColor = Shared.Settings.Default.GrayTextColor;
            panelSummary.CaptionForeColor = Shared.Settings.Default.ControlTextColor;
            panelSummary.CaptionGradientBegin = Shared.Settings.Default.ControlDarkColor;
            panelSummary.CaptionGradientEnd = Shared.Settings.Default.ControlDarkDarkColor;
        }

        #region Events
        private void ElementHost_ChildChanged(object sender, ChildChangedEventArgs e)
        {
            // Unhooks a replaced child so that a later Loaded from it no longer triggers setup.
            if (e.PreviousChild is FrameworkElement prevChildElement)
            {
                prevChildElement.Loaded -= Child_Loaded;
            }

            if (((ElementHost)sender).Child is FrameworkElement childElement)
            {
                // A child that is already loaded will not raise Loaded again, so it is set up at
                // once; otherwise setup waits for the event.
                if (childElement.IsLoaded)
                {
                    SetupChild(childElement);
                }
                else
                {
                    childElement.Loaded += Child_Loaded;
                }
            }
        }

        private static void Child_Loaded(object sender, RoutedEventArgs e)
        {
            SetupChild((FrameworkElement)sender);
        }

        private static void SetupChild(FrameworkElement child)
        {
            // Applied to each hosted child as it loads, through the shared WPF render helper.
            RenderUtils.SetSoftwareRenderMode(child);
        }
        #endregion
    }
}
