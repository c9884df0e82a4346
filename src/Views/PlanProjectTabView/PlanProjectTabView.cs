/*
 * Hosts one of two presenter-supplied views, tasks or change log, inside a panel, switched by two
 * tab buttons. The presenter is injected through the Presenter property, which also links the
 * presenter back to this view. The Display methods dereference the presenter, so it must be set
 * before they are called. Tab styling and the hosted control change together, and _activeTab
 * remembers the choice so InitializeTabView can restore it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using FTM.Shared;
using FTM.UI.Common;
using Microsoft.Practices.ObjectBuilder;

namespace FTM.UI.PlanModule.Views.PlanProjectTabView
{
    public partial class PlanProjectTabView : UserControl, IPlanProjectTabView
    {
        /// <summary>
        /// The tab that was last activated. It is null until the first Display call.
        /// </summary>
        private TabButton _activeTab;
        private PlanProjectTabViewPresenter _presenter;

        public PlanProjectTabView()
        {
            InitializeComponent();
            SetDisplayColors();
        }

        public void InitializeTabView()
        {
            // When no tab has been chosen yet, the Tasks tab is the default.
            if (_activeTab == null || _activeTab == _tabTasks)
            {
                DisplayTasksView();
            }
            else if (_activeTab == _tabChanges)
            {
                DisplayChangesView();
            }
        }

        public void DisplayChangesView()
        {
            ActivateTab(_tabChanges);
            ActivateView(_presenter.ChangesView);
            // The change log view is refreshed on every switch to it. The tasks view is not.
            _presenter.ChangesView.UpdateView(false);
        }
        
        public void DisplayTasksView()
        {
            ActivateTab(_tabTasks);
            ActivateView(_presenter.TaskView);
        }
        
        private IEnumerable<TabButton> GetAllTabButtons()
        {
            return new TabButton[] { _tabTasks, _tabChanges };
        }

        private void ActivateTab(TabButton tabButton)
        {
            // Inactive tabs go behind the others and sit one pixel lower, so the active tab,
            // raised to Top 1, looks in front.
            foreach (TabButton tabToDeactivate in GetAllTabButtons().Where(tb => tb != tabButton))
            {
                tabToDeactivate.SendToBack();
                tabToDeactivate.State = PushButtonState.Normal;
                tabToDeactivate.Top = 2;
            }

            tabButton.BringToFront();
            tabButton.State = PushButtonState.Pressed;
            tabButton.Top = 1;
            _activeTab = tabButton;
        }

        public void PreferencesChanged()
        {
            SetDisplayColors();
        }

        /// <summary>
        /// The ObjectBuilder attribute asks the container to create a new presenter and inject it
        /// here.
        /// </summary>
        [CreateNew]
        public PlanProjectTabViewPresenter Presenter
        {
            get
            {
                return _presenter;
            }
            set
            {
                _presenter = value;
                _presenter.View = this;
            }
        }

        private void ActivateView(Control view)
        {
            // Re-showing the view that is already hosted is skipped, which avoids clearing and
            // re-adding it.
            if (view != null && _panelTabArea.Controls.Cast<Control>().FirstOrDefault() == view)
            {
                return;
            }

            _panelTabArea.Controls.Clear();

            // Passing a null view leaves the panel empty.
            if (view == null) return;

            _panelTabArea.Controls.Add(view);
            // The view gets a 3-pixel inset on each side before docking. For example, a 707 by 370
            // panel gives a 701 by 364 view at (3,3).
            view.Size = new Size(_panelTabArea.Width - 6, _panelTabArea.Height - 6); 
            view.Dock = DockStyle.Fill;
            _panelTabArea.Controls[0].Location = new Point(3, 3);
        }

        private void _tabTasks_Click(object sender, EventArgs e)
        {
            DisplayTasksView();
        }

        private void _tabChanges_Click(object sender, EventArgs e)
        {
            DisplayChangesView();
        }

        private void SetDisplayColors()
        {
            // Colors come from the user settings, so PreferencesChanged reapplies them here.
            _panelTabPlanArea.BackColor = Settings.Default.ControlLightColor;
            _panelTabArea.BackColor = Settings.Default.ControlLightColor;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                if ( _presenter != null )
                    _presenter.Dispose();

                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
