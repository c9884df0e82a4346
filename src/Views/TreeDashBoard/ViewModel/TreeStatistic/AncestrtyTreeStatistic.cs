/*
 * Adds nothing to LocalTreeStatistic; the Ancestry detail model fills it with counts.
 */
namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeStatistic
{
    public class AncestrtyTreeStatistic : LocalTreeStatistic
    {
        public AncestrtyTreeStatistic()
        {
        }
    }
}
