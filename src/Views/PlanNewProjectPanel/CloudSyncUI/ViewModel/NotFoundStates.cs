/*
 * Has three states; NotApplied is 0 and the default, followed by Step1 and Step2.
 */
namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel
{
    public enum NotFoundStates
    {
        NotApplied,
        Step1,
        Step2
    }

}
