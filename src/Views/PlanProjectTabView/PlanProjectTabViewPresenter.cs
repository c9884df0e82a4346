/*
 * Presenter for the plan project tab view. When its view is set, it creates the tasks panel and
 * the changes panel as items of its WorkItem. It re-initialises the tab view on each work-item
 * activation. Both program-settings changes and global refreshes lead to View.PreferencesChanged.
 * It handles the Plan_View_Current_Tasks command by showing the current plan and then switching
 * the view to tasks.
 */
using System;

using FTM.Shared;
using FTM.Shared.Commands;
using FTM.UI.Common.ProjectTabView;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.SmartClient.Library;

namespace FTM.UI.PlanModule.Views.PlanProjectTabView
{
    public class PlanProjectTabViewPresenter: Presenter<IPlanProjectTabView>
    {
        private PlanProjectTasksPanel _taskView;
        private FTM.UI.PlanModule.Views.PlanProjectChangesPanel.PlanProjectChangesPanel _changesView;

        public PlanProjectTasksPanel TaskView
        {
            get { return _taskView; }
        }

        public PlanProjectChangesPanel.PlanProjectChangesPanel ChangesView
        {
            get { return _changesView; }
        }

        /// <summary>
        /// The null checks mean repeated OnViewSet calls create each panel only once. Creating the
        /// panels through WorkItem.Items.AddNew lets the container build them, and that build is
        /// what fills the changes panel's [CreateNew] Presenter property.
        /// </summary>
        private void Initialize()
        {
            if (_taskView == null)
            {
                _taskView = WorkItem.Items.AddNew<PlanProjectTasksPanel>();
            }

            if (_changesView == null)
            {
                _changesView = WorkItem.Items.AddNew<FTM.UI.PlanModule.Views.PlanProjectChangesPanel.PlanProjectChangesPanel>();
            }
        }

        protected override void OnViewSet()
        {
            Initialize();
        }

        private void WorkItem_Activated(object sender, EventArgs e)
        {
            View?.InitializeTabView();
        }

        public override void OnBuiltUp(string id)
        {
            // This subscription is paired with the removal in OnTearingDown.
            WorkItem.Activated += WorkItem_Activated;
        }

        public override void OnTearingDown()
        {
            WorkItem.Activated -= WorkItem_Activated;
        }

        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void HandleProgramSettingsChanged(object sender, EventArgs<FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged> e)
        {
            View.PreferencesChanged();
        }

        [EventSubscription("GlobalRefresh", ThreadOption.UserInterface)]
        public void HandleGlobalRefresh(object sender, EventArgs e)
        {
            View.PreferencesChanged();
        }

        [CommandHandler("Plan_View_Current_Tasks")]
        public void OnPlanViewCurrentTasks(object sender, EventArgs e)
        {
            // Plan_View_Current executes before DisplayTasksView, so the current plan view is
            // active when the tasks view is selected.
            WorkItem.Commands["Plan_View_Current"].Execute();
            View.DisplayTasksView();
        }
    }
}
