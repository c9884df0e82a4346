/*
 * Plain holder for the statistics panel values. Its auto-properties raise no change notification,
 * so LocalTreeDetailViewModel.Update replaces the whole object instead.
 */
using System.Windows;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeStatistic
{
    public class LocalTreeStatistic : FTM.Shared.ViewModels.ViewModelBase
    {
        public uint? PeopleInTree { get; set; }
        public uint? MediasInTree { get; set; }
        public long Size { get; set; }
        public Visibility TreeStatisticVisibility { get; set; }
    }
}
