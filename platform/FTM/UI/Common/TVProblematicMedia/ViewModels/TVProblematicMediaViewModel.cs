using System.Collections.Generic;
using System.Linq;
using FTM.Shared.ViewModels;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.TVProblematicMedia.ViewModels
{
    /// <summary>The media files of the open tree that its cloud backup lacks.</summary>
    public class TVProblematicMediaViewModel : ViewModelBase
    {
        private readonly WorkItem _workItem;

        public TVProblematicMediaViewModel(bool canBeUpgraded, IObjectManager<MediaID, IMedia, MediaData> media, IList<long> mediaIds, WorkItem workItem)
        {
            _workItem = workItem;
            CanBeUpgraded = canBeUpgraded;
            Items = (mediaIds ?? new List<long>()).Select(id => media.Get((int)id)).Where(m => m != null)
                .Select(m => string.IsNullOrEmpty(m.Caption) ? m.Filename : m.Caption + " (" + m.Filename + ")").ToList();
        }

        /// <summary>A larger plan would take the media.</summary>
        public bool CanBeUpgraded { get; }

        public IList<string> Items { get; }

        public RelayCommand UpgradeCommand => Get<RelayCommand>() ?? CreateCommand(() => _workItem.RootWorkItem.Commands["ManageTreeVaultSubscription"].Execute());
    }
}
