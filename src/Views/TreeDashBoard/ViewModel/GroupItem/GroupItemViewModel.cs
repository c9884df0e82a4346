/*
 * Group entry with a name and an image resource key. The static key strings are values that
 * subclasses put in ImageResource; for example, the tree vault entry uses TreeVaultKey.
 */
using FTM.Shared.Interfaces;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.GroupItem
{
    public class GroupItemViewModel: GroupItemBaseViewModel
    {
        public static string RecentKey = "RecentKey";
        public static string FtmFolderKey = "FtmFolderKey";
        public static string ImportKey = "ImportKey";
        public static string TreeVaultKey = "TreeVaultKey";
        public static string AncestryKey = "AncestryKey";
        public static string FamilySearchKey = "FamilySearchKey";

        public string Name { get; set; }
        public string ImageResource { get; set; }
        
        public GroupItemViewModel()
        {
        }
    }
}
