/*
 * Declares tab view calls to initialize, switch to the changes or tasks view, and reapply
 * preferences.
 */
namespace FTM.UI.PlanModule.Views.PlanProjectTabView
{
    public interface IPlanProjectTabView
    {
        void InitializeTabView();
        void DisplayChangesView();
        void DisplayTasksView();
        void PreferencesChanged();
    }
}
