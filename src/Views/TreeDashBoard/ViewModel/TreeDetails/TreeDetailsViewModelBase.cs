/*
 * Common detail view model for a dashboard tree from any source. It exposes the name, dates,
 * location, home person sex and an icon read from the tree model, with virtual grouping members
 * that subclasses override. The icon loads on demand the first time Image is read, is decoded
 * according to the model's type, and is cached on the model itself, so a model that already has
 * its icon skips decoding. Update swaps in another model and raises a change with an empty
 * property name.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FTM.UI.PlanModule.SearchManager;
using FTM.UI.PlanModule.SearchManager.Interfaces;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeInfo;
using FTM.Services;
using FTM.Shared.ViewModels;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeDetails
{
    public class TreeDetailsViewModelBase : BaseViewModelWithDispatcher
    {
        private ITreeInfoModelBase _modelBase;
        private ImageSource _image;

        public TreeDetailsViewModelBase(ITreeInfoModelBase modelBase)
        {
            _modelBase = modelBase;
        }

        public virtual void Update(ITreeInfoModelBase modelBase)
        {
            _modelBase = modelBase;
            RaisePropertyChanged(string.Empty);
        }
        public SexType HomePersonSex
        {
            get { return _modelBase.HomePersonSex; }
        }

        /// <summary>
        /// Reading Image can trigger the load, which sets Image through the private setter and
        /// raises its change. After that, the getter returns the model's cached Icon directly.
        /// </summary>
        public ImageSource Image
        {
            get
            {
                if(!_modelBase.IsIconLoaded)
                    InitImage();
                else
                    _image = _modelBase.Icon;
                return _image;
            }
            private set
            {
                _image = value;
                RaisePropertyChanged("Image");
            }
        }

        #region Initials
        /// <summary>
        /// Chooses the source by model type. Local files that pass HasImage, and tree vault trees,
        /// decode IconBase64; Ancestry trees load from IconUri. An empty string or a null URI
        /// leaves Icon untouched.
        /// </summary>
        private void InitImage()
        {
            try
            {
                switch (_modelBase)
                {
                    case ILocalTreeInfoModel localTreeInfoModel when HasImage(localTreeInfoModel):
                    {
                        if (!string.IsNullOrEmpty(localTreeInfoModel.IconBase64))
                        {
                            localTreeInfoModel.Icon = Utils.ConvertBase64ToBitmapImage(localTreeInfoModel.IconBase64);
                        }

                        break;
                    }
                    case IAncestryTreeInfoModel ancestryTreeInfoModel:
                    {
                        if (ancestryTreeInfoModel.IconUri != null)
                        {
                            _modelBase.Icon = new BitmapImage(ancestryTreeInfoModel.IconUri);
                        }

                        break;
                    }
                    case ITreeVaultTreeInfoModel treeVaultTreeInfoModel:
                    {
                        if (!string.IsNullOrEmpty(treeVaultTreeInfoModel.IconBase64))
                        {
                            _modelBase.Icon = Utils.ConvertBase64ToBitmapImage(treeVaultTreeInfoModel.IconBase64);
                        }

                        break;
                    }
                }
                

            }
            catch
            {
                // Any failure while decoding or loading leaves the model with no icon instead of
                // throwing.
                _modelBase.Icon = null;
            }
            // A frozen image can no longer change and can be read from other threads. Images that
            // cannot be frozen are kept as they are.
            if (_modelBase.Icon?.CanFreeze == true)
                _modelBase.Icon.Freeze();
            // Set even when no icon was produced, so a missing or broken icon is tried only once
            // per model.
            _modelBase.IsIconLoaded = true;
            Image = _modelBase.Icon;
        }

        /// <summary>
        /// Excludes versions that are not given an icon: no version, the old SQLite format, non-FTM
        /// GEDCOM and both DDA values.
        /// </summary>
        private static bool HasImage(ILocalTreeInfoModel localTreeInfoModel)
        {
            return (localTreeInfoModel.FtmVersion != FTMFileVersion.None
                    && localTreeInfoModel.FtmVersion != FTMFileVersion.OLD_SQLITEVERSION
                    && localTreeInfoModel.FtmVersion != FTMFileVersion.NONFTM_GEDCOM
                    && localTreeInfoModel.FtmVersion != FTMFileVersion.DDA3
                    && localTreeInfoModel.FtmVersion != FTMFileVersion.DDA
                );
        }     

        #endregion
       
        public int EditDistance { get; set; }

        public string TreeName
        {
            get { return _modelBase.TreeName; }
        }
        /// <summary>
        /// Returns a new wrapper on each read. Sorting on it compares names numerically.
        /// </summary>
        public NumericSortedString TreeNameNumeric
        {
            get {return new NumericSortedString() {Str = TreeName};}
        }

        /// <summary>
        /// Both dates are converted with ToLocalTime, which treats a value of unspecified kind as
        /// UTC.
        /// </summary>
        public DateTime DateModification
        {
            get { return _modelBase.DateModification.ToLocalTime(); }
        }

        public DateTime DateCreation
        {
            get { return _modelBase.DateCreation.ToLocalTime(); }
        }

        public ViewModelBase TreeStatistic { get; set; }
        public ViewModelBase TreeInfo { get; set; }

        public virtual bool IsPasswordProtected
        {
            get{ return false; }
        }

     
        public TreeLocation TreeLocation
        {
            get { return _modelBase.TreeLocation; }
        }

        /// <summary>
        /// Upper-cased label for the location. It throws for any location that TreeLocationToString
        /// does not map.
        /// </summary>
        public string TreeLocationString
        {
            get { return TreeLocationToString(_modelBase.TreeLocation).ToUpper(); }
        }
        public virtual string GroupingLabel
        {
            get { return string.Empty; }
        }
        public virtual int GroupingSortNumber
        {
            get { return 0; }
        }

        /// <summary>
        /// FtmFolder and Local share one label. Any other unlisted value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string TreeLocationToString(TreeLocation location)
        {
            switch (location)
            {
                case TreeLocation.Recent:
                    return FTM.Shared.GlobalStrings.RecentTrees;
                case TreeLocation.FtmFolder:
                case TreeLocation.Local:
                    return FTM.Shared.GlobalStrings.FtmFolder;
                case TreeLocation.Ancestry:
                    return FTM.Shared.GlobalStrings.Ancestry;
                case TreeLocation.TreeVault:
                    return FTM.Shared.GlobalStrings.TreeVault;
                default: throw new ArgumentOutOfRangeException(nameof(location), location, null);
            }
        }
    }
}
