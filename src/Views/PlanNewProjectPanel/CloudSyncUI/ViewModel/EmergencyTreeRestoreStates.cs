/*
 * Lists emergency restore states; Default, being 0, is where an unset field starts.
 */
namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel
{
    public enum EmergencyTreeRestoreStates
    {
        Default,
        HardDiskCrashed,
        TreeView,
        TreeDownloading
    }

}
