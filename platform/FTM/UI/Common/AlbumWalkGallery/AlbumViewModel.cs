using FTM.Shared.ViewModels;

namespace FTM.UI.Common.AlbumWalkGallery
{
    /// <summary>One media of the online gallery, which the user may tick for import.</summary>
    public class AlbumViewModel : ViewModelBase
    {
        public string MediaId { get; set; }

        public string Filename { get; set; }

        public string Caption { get; set; }

        public string Description { get; set; }

        public bool IsSelected
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }
    }
}
