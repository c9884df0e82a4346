/*
 * Holds an online tree's summary on top of the shared fields. The constructor always sets the
 * location to TreeLocation.Ancestry, so readers of TreeLocation can tell it from local and backup
 * summaries.
 */
using System;
using FTM.UI.PlanModule.SearchManager.Interfaces;

namespace FTM.UI.PlanModule.SearchManager.Models
{
    /// <summary>
    /// Summary of an online tree, filled by AncestrySearchEngine.
    /// </summary>
    public class AncestryTreeInfoModel : TreeInfoModelBase, IAncestryTreeInfoModel
    {
        public AncestryTreeInfoModel()
            : base(TreeLocation.Ancestry)
        {
        }

        public long TreeId { get; set; }
        public Uri IconUri { get; set; }
        public int SharedCount { get; set; }
        public bool Private { get; set; }
        public bool Linked { get; set; }
        public string LinkedTree { get; set; }
    }
}
