/*
 * Lists sort keys for the tree list; Name, being 0, is the default.
 */
namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel.ViewModel
{
    public enum AncestrySortByOptions
    {
        Name,
        CreationDate,
        ModificationDate,
        Status,
    }
}
