/*
 * Has two members; CW is 0 and so the default value.
 */
namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel
{
    public enum RotateDirection
    {
        CW,CCW
    }
}
