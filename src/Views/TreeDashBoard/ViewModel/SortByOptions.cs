/*
 * Has three sort keys; Name is 0 and so the default.
 */
namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel
{
    public enum SortByOptions
    {
        Name,
        ModificationDate,
        CreationDate,
    }
}
