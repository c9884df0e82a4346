/*
 * Holds the fields every tree summary shares: dates, counts, the home person, the name and the
 * icon. Each subclass passes its location to the protected constructor. The TreeLocation setter is
 * public, so the location can still be changed after construction.
 */
using System;
using System.Windows.Media;
using FTM.Services;
using FTM.UI.PlanModule.SearchManager.Interfaces;

namespace FTM.UI.PlanModule.SearchManager.Models
{
    /// <summary>
    /// What the summaries of local, online and backed-up trees share.
    /// </summary>
    public abstract class TreeInfoModelBase : ITreeInfoModelBase
    {
        protected TreeInfoModelBase(TreeLocation location)
        {
            TreeLocation = location;
        }

        public DateTime DateModification { get; set; }
        public DateTime DateCreation { get; set; }
        public uint MediaCount { get; set; }
        public uint PeopleCount { get; set; }
        public string PersonHome { get; set; }
        public SexType HomePersonSex { get; set; }
        public string TreeName { get; set; }
        public TreeLocation TreeLocation { get; set; }
        /// <summary>
        /// IsIconLoaded and Icon are set independently, and nothing here keeps the two in step.
        /// </summary>
        public bool IsIconLoaded { get; set; }
        public ImageSource Icon { get; set; }
    }
}
