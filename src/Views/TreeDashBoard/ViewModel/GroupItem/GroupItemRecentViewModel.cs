/*
 * Group entry whose content is a RecentTreesViewModel, built from the work item only when
 * ContentModel.Value is first read.
 */
using System;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.Views;
using Microsoft.Practices.CompositeUI;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.GroupItem
{
    public class GroupItemRecentViewModel: GroupItemViewModel
    {
        public GroupItemRecentViewModel(WorkItem workItem)
        {
            ContentModel = new Lazy<UpdatableViewModel>(() => new RecentTreesViewModel(workItem));
        }
    }
}
