/*
 * Turns a cloud document response into bindable summary values for one tree: counts, home person,
 * size, local created and modified times, a frozen thumbnail and a lazily built cloud path. The
 * constructor fills everything in once. With a null document the field initial values stay in
 * place and CloudPath returns null.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using FTM.Services;
using FTM.Shared.ViewModels;
using Sync.SMK.FTMCloud.Model;
using Sync.SMK.Utils;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel
{
    public class TreeInfo : ViewModelBase
    {
        private int _peopleCount = 120;
        private int _mediaCount = 250;
        private string _homePerson = "John Kennedy";
        private SexType _homePersonSex;
        private readonly Lazy<CloudPathViewModel> _cloudPathViewModel;
        private BitmapSource _thumbnail;

        public TreeInfo(DocumentGetResponse doc, Dispatcher dispatcher)
        {
            // With a null document the cloud path is never created, so CloudPath returns null.
            if (doc != null)
            {
                HomePerson = doc.HomePerson;

                MediaCount = doc.MediaCount;
                PeopleCount = doc.PersonsCount;

                // GetTreeSize multiplies the sum of DBSize and MediaSize by 1024, so 3 and 5 give
                // 8192.
                Size = doc.GetTreeSize();

                // Both dates are adjusted against the same client UTC instant and then converted
                // to local time for display.
                var utcNow = DateTime.UtcNow;
                Created = doc.GetCreateDateRelativeToClientTime(utcNow).ToLocalTime();
                Modified = doc.GetModifyDateRelativeToClientTime(utcNow).ToLocalTime();

                // The sex value is carried across enum types by its name, so a name that SexType
                // lacks makes Enum.Parse throw.
                var sex = doc.HomePersonSex.ToString();
                HomePersonSex = (SexType)Enum.Parse(typeof(SexType), sex);

                // The path view model is built only the first time CloudPath is read, and the same
                // instance is reused after that.
                _cloudPathViewModel = new Lazy<CloudPathViewModel>(() =>
                    new CloudPathViewModel(doc.LastMachine, doc.LastFileLocationURI));

                // A picture that is empty or fails to decode gives a null thumbnail. A decoded one
                // is frozen, so threads other than the one that created it can read it.
                var bitmapImage = Utils.ConvertByteArrayToBitmapImage(Base64Converter.ConvertToByteArray(doc.HomePersonPicture));
                bitmapImage?.Freeze();
                Thumbnail = bitmapImage;
            }
        }

        public int PeopleCount
        {
            get => _peopleCount;
            set
            {
                _peopleCount = value;
                RaisePropertyChanged(nameof(PeopleCount));
            }
        }

        public int MediaCount
        {
            get => _mediaCount;
            set
            {
                _mediaCount = value;
                RaisePropertyChanged(nameof(MediaCount));
            }
        }

        public string HomePerson
        {
            get => _homePerson;
            set
            {
                _homePerson = value;
                RaisePropertyChanged(nameof(HomePerson));
            }
        }

        public SexType HomePersonSex
        {
            get => _homePersonSex;
            set
            {
                _homePersonSex = value;
                RaisePropertyChanged(nameof(HomePersonSex));
            }
        }

        public BitmapSource Thumbnail
        {
            get => _thumbnail;
            set
            {
                _thumbnail = value;
                RaisePropertyChanged(nameof(Thumbnail));
            }
        }

        public DateTime Created { get; }

        public DateTime Modified { get; }

        public long Size { get; private set; }

        public CloudPathViewModel CloudPath => _cloudPathViewModel?.Value;

        public bool CompleteDownloadItem => true;
    }
}
