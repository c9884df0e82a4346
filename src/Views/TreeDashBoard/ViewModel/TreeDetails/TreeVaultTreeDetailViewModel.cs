/*
 * Detail view model for a tree vault tree. The constructor copies the people count, media count
 * and size into a statistic object, and builds the info panel that shows the tree's cloud
 * location.
 */
using System;
using FTM.UI.PlanModule.SearchManager.Interfaces;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeInfo;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeStatistic;
using FTM.Shared;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeDetails
{
    public class TreeVaultTreeDetailViewModel: TreeDetailsViewModelBase
    {
        private readonly ITreeVaultTreeInfoModel _modelBase;
        public TreeVaultTreeDetailViewModel(ITreeVaultTreeInfoModel modelBase)
            :base(modelBase)
        {
            _modelBase = modelBase;
            TreeStatistic = new TreeVaultTreeStatistic
            {
                PeopleInTree = modelBase.PeopleCount,
                MediasInTree = modelBase.MediaCount,
                Size = modelBase.Size,
            };

            TreeInfo = new TreeVaultTreeInfo(modelBase);
        }

        public string DocumentId
        {
            get { return _modelBase.DocumentId; }
        }

        public override string GroupingLabel
        {
            get { return GlobalStrings.TreeVault.ToUpper(); }
        }

        public override int GroupingSortNumber
        {
            // The highest fixed group number, so tree vault groups follow Ancestry at 4 and the
            // local groups.
            get { return 5; }
        }
    }
}
