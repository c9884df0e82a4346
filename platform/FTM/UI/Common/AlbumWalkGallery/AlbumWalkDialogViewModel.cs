using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using FTM.Shared.ViewModels;
using Microsoft.Practices.CompositeUI;
using Sync.SMK;

namespace FTM.UI.Common.AlbumWalkGallery
{
    /// <summary>The media of the signed-in user's online gallery, for the user to pick those to import.</summary>
    public class AlbumWalkDialogViewModel : ViewModelBase
    {
        private readonly WorkItem _workItem;

        public AlbumWalkDialogViewModel(WorkItem workItem)
        {
            _workItem = workItem;
        }

        public ObservableCollection<AlbumViewModel> Items { get; } = new ObservableCollection<AlbumViewModel>();

        public IList<AlbumViewModel> SelectedItems => Items.Where(item => item.IsSelected).ToList();

        /// <summary>Lists the gallery; nothing when no one is signed in to the cloud store.</summary>
        public void Load()
        {
            Items.Clear();
            var cloud = _workItem.RootWorkItem.Services.Get<ICloudSyncService>();
            if (cloud?.AlbumWalkGallery == null || !cloud.IsLoggedIn)
            {
                return;
            }
            foreach (var media in cloud.AlbumWalkGallery.GetAlbumWalkMediaAsync(CancellationToken.None).Result)
            {
                Items.Add(new AlbumViewModel { MediaId = media.MediaId, Filename = media.Filename, Caption = media.Caption, Description = media.Description });
            }
        }
    }
}
