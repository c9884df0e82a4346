/*
 * Adds nothing to LocalTreeStatistic; the tree vault detail model fills it.
 */
namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeStatistic
{
    public class TreeVaultTreeStatistic : LocalTreeStatistic
    {
        public TreeVaultTreeStatistic()
        {
        }
    }
}
