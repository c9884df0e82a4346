using System;
using System.Windows.Media;
using FTM.Services;
using FTM.UI.PlanModule.SearchManager.Interfaces;

namespace FTM.UI.PlanModule.SearchManager.Models
{
    /// <summary>
    /// Summary of an online tree, filled by AncestrySearchEngine.
    /// </summary>
    public class AncestryTreeInfoModel : IAncestryTreeInfoModel
    {
        public DateTime DateModification { get; set; }
        public DateTime DateCreation { get; set; }
        public uint MediaCount { get; set; }
        public uint PeopleCount { get; set; }
        public string PersonHome { get; set; }
        public SexType HomePersonSex { get; set; }
        public string TreeName { get; set; }
        public TreeLocation TreeLocation { get; set; } = TreeLocation.Ancestry;
        public bool IsIconLoaded { get; set; }
        public ImageSource Icon { get; set; }

        public long TreeId { get; set; }
        public Uri IconUri { get; set; }
        public int SharedCount { get; set; }
        public bool Private { get; set; }
        public bool Linked { get; set; }
        public string LinkedTree { get; set; }
    }
}
