/*
 * Group entry that cannot be selected and only spaces the list, using a settable Height.
 */
namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.GroupItem
{
    public class GroupItemSeparatorViewModel : GroupItemBaseViewModel
    {
        public GroupItemSeparatorViewModel()
        {
            IsSelectable = false;
        }
        public double Height { get; set; }
    }
}
