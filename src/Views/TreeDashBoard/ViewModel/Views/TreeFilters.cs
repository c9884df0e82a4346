/*
 * Lists filter choices for the tree list; All, being 0, is the default.
 */
namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.Views
{
    public enum TreeFilters
    {
        All,
        Ftm,
        Gedcom,
        AncestryLinked,
        TreeVaultLinked,
        Backups
    }
}
