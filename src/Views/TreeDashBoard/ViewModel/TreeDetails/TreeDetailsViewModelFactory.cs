/*
 * Creates the detail view model that matches a tree model's interface, and falls back to the base
 * class otherwise.
 */
using FTM.UI.PlanModule.SearchManager.Interfaces;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeDetails
{
    public static class TreeDetailsViewModelFactory
    {
        public static TreeDetailsViewModelBase Create(ITreeInfoModelBase treeDetail)
        {
            // Cases are tried in order, so a model implementing several interfaces becomes a tree
            // vault detail before Ancestry or local. A null model matches no type pattern and
            // reaches the default.
            switch (treeDetail)
            {
                case ITreeVaultTreeInfoModel treeVaultTreeInfo:
                {
                    return new TreeVaultTreeDetailViewModel(treeVaultTreeInfo);
                }                  
                case IAncestryTreeInfoModel ancestryTreeInfoModel:
                {
                    return new AncestryTreeDetailViewModel(ancestryTreeInfoModel);
                }
                case ILocalTreeInfoModel localTreeInfoModel:
                {
                    return new LocalTreeDetailViewModel(localTreeInfoModel);
                }
                default:
	                return new TreeDetailsViewModelBase(treeDetail);
            }
        }
    }
}
