using FTM.Services;
using System;
using System.Windows.Media;

namespace FTM.UI.PlanModule.SearchManager.Interfaces
{
    /// <summary>
    /// At the moment it's used by Local, Online and TreeVault tree models
    /// </summary>
    public interface ITreeInfoModelBase
    {
        DateTime DateModification { get; }
        DateTime DateCreation { get; }
        uint MediaCount { get; }
        uint PeopleCount { get; }
        string PersonHome { get; }
        SexType HomePersonSex { get; }
        string TreeName { get; }
        TreeLocation TreeLocation { get; }
        /// <summary>
        /// Icons can be loaded lazily; this flag tells whether Icon has already been filled in.
        /// </summary>
        bool IsIconLoaded { get; set; }
        /// <summary>
        /// A WPF ImageSource, so it is expected to be set on the UI thread.
        /// </summary>
        ImageSource Icon { get; set; }
    }
}
