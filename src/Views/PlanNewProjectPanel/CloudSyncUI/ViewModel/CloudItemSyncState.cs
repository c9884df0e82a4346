/*
 * Tracks the download state of a cloud item; None is 0 and so is the default.
 */
namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel
{
    public enum CloudItemSyncState
    {
        None,
        Downloading,
        Downloaded
    }

}
