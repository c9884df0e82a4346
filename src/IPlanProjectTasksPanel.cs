using FTM.UI.Common.ProgramSettingsInfoChanged;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.PlanModule
{
    /// <summary>
    /// Summary description for IPlanProjectTasksPanel.
    /// </summary>
    public interface IPlanProjectTasksPanel
    {

        /// <summary>
        /// Called when program settings change so the task list can refresh.
        /// </summary>
        void PreferencesChanged(SettingsChanged info);

        /// <summary>
        /// Repopulates the list with the tasks in the memento.
        /// </summary>
        void RefreshTasks();

        /// <summary>
        /// Used by nav-fwd task command handlers to select the active task in the list view.
        /// </summary>
        /// <param name="task"></param>
        void SelectTask(ITask task);

        /// <summary>
        /// True puts the panel into a waiting state while tasks load; false ends it.
        /// </summary>
        void Wait(bool wait);
    }
}
