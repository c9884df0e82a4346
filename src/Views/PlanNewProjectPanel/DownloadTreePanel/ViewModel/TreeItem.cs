/*
 * View model for one tree row in a download list, exposing summary values read straight from the
 * current Tree attributes. Setting StartDownloadItem to true starts a single background fetch that
 * takes the attributes from TreeInfoCache or, on a miss, from SyncService, and then applies them
 * through UpdateTreeInfo, which caches them and sets CompleteDownloadItem. CheckUpdateDetails
 * separately loads invitees and the root gid once and sets the detail flag. IsDetailInformation
 * becomes true only after both steps have run. SyncService must be assigned before either step
 * runs, and their change notifications are raised from pool threads.
 */
using System;
using System.Threading.Tasks;
using FTM.Services;
using FTM.Shared.ViewModels;
using FTM.Sync.Manager;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel.ViewModel
{
    public class TreeItem : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Set only inside the CheckUpdateDetails task and read through IsDetailInformation, which
        /// also requires CompleteDownloadItem.
        /// </summary>
        private bool _isDetailInformation;

        private bool _linked;
        private string _linkedTree;
        private bool _completeDownloadItem;
        private bool _startDownloadItem;

        /// <summary>
        /// A non-null value means the info fetch has already started, so later true values of
        /// StartDownloadItem never start a second fetch.
        /// </summary>
        private Task _downloadThumbnailTask;
        private System.Windows.Media.Imaging.BitmapSource _thumbnail;
        #endregion

        #region Properties

        public Task DetailInformationTask { get; private set; }
        public SyncManager SyncService { get; set; }
        public MemberTreeAttributes Tree { get; set;}

        public bool IsDetailInformation => CompleteDownloadItem && _isDetailInformation;

        public string Name => Tree?.Name;

        public DateTime Modified => Tree.DateModified.ToLocalTime();

        public DateTime Created => Tree.DateCreated.ToLocalTime();

        public int SharedCount => Tree.ShareCount;

        public bool Private => !Tree.IsPublic;

        public int PeopleCount => Tree.PeopleCount;

        public int MediaCount => Tree.MediaCount;

        public string HomePerson => Tree.HomePerson;

        public SexType HomePersonSex => Tree.HomePersonSex;

        public bool Linked
        {
            get { return _linked; }
            set
            {

                _linked = value;
                RaisePropertyChanged("Linked");
            }
        }

        public string LinkedTree
        {
            get { return _linkedTree; }
            set
            {
                _linkedTree = value;
                // Setting null or "" clears Linked, and any other text sets it, so the two
                // properties cannot disagree.
                Linked = !String.IsNullOrEmpty(value);
                RaisePropertyChanged("LinkedTree");
            }
        }

        public bool CompleteDownloadItem
        {
            get { return _completeDownloadItem; }
            set
            {
                _completeDownloadItem = value;
                RaisePropertyChanged("CompleteDownloadItem");
            }
        }

        public bool StartDownloadItem
        {
            get
            {
                return _startDownloadItem;
            }
            set
            {
                _startDownloadItem = value;
                // Only the first true value starts work, and setting false afterwards does not
                // stop a fetch that is already running.
                if (_startDownloadItem && _downloadThumbnailTask == null)
                {
                    _downloadThumbnailTask = TaskTreeInfo();
                }
                RaisePropertyChanged("StartDownloadItem");
            }
        }

        private Task TaskTreeInfo()
        {
            return Task.Run(() =>
            {
                // This local copy keeps the attributes read at the start and is the value handed
                // to the list update, even after Tree has been replaced by the invitee and
                // root-gid step.
                var tree = Tree;
                var cachedTree =  TreeInfoCache.Instance.GetTreeInfo(tree);
                // A cache hit skips both service calls and applies the cached attributes directly.
                if (cachedTree != null)
                {
                    UpdateTreeInfo(cachedTree);
                }
                else
                {
                    var oldTree = Tree;
                    SyncService.UpdateTreeInfoWithInviteesAndRootGid(ref oldTree);
                    Tree = oldTree;

                    // UpdateTreeInfo is passed as the callback through which the fetched
                    // attributes are applied to this item.
                    SyncService.UpdateTreeInfoForTreeListByTreeInfo(ref tree, UpdateTreeInfo);
                }
            });
        }
        public System.Windows.Media.Imaging.BitmapSource Thumbnail
        {
            get
            {
                // With no assigned thumbnail, each read builds a new BitmapImage from
                // HomePersonThumbnailUri without storing it, and the getter returns null when Tree
                // or the URI is missing.
                if (_thumbnail == null)
                {
                    if (Tree?.HomePersonThumbnailUri != null)
                    {
                        return new System.Windows.Media.Imaging.BitmapImage(Tree.HomePersonThumbnailUri);
                    }
                }
                return _thumbnail;
            }
            set
            {
                _thumbnail = value;
                RaisePropertyChanged("Thumbnail");
            }
        }

        /// <summary>
        /// Tree is replaced before any notification so bindings re-read the new values, and the
        /// attributes are cached so other items for the same tree can skip the service.
        /// </summary>
        private void UpdateTreeInfo(MemberTreeAttributes newTree)
        {
            Tree = newTree;
            TreeInfoCache.Instance.AddTreeInfo(newTree);
            RaisePersonInfo();
            CompleteDownloadItem = true;
            RaisePropertyChanged(nameof(IsDetailInformation));
        }

        private void RaisePersonInfo()
        {
            RaisePropertyChanged(nameof(Thumbnail));
            RaisePropertyChanged(nameof(SharedCount));
            RaisePropertyChanged(nameof(PeopleCount));
            RaisePropertyChanged(nameof(MediaCount));
            RaisePropertyChanged(nameof(HomePersonSex));
            RaisePropertyChanged(nameof(HomePerson));
            RaisePropertyChanged(nameof(IsDetailInformation));
        }

        #endregion

        #region Methods
        /// <summary>
        /// Runs at most once per instance because the first task is kept in DetailInformationTask.
        /// </summary>
        public void CheckUpdateDetails()
        {
            if (DetailInformationTask == null)
            {
                DetailInformationTask = Task.Run(() =>
                {
                    var oldTree = Tree;
                    SyncService.UpdateTreeInfoWithInviteesAndRootGid(ref oldTree);
                    Tree = oldTree;
                    // The flag is set only after Tree is updated, so handlers of the two
                    // notifications read the refreshed share count.
                    _isDetailInformation = true;
                    RaisePropertyChanged(nameof(IsDetailInformation));
                    RaisePropertyChanged(nameof(SharedCount));
                });
            }
        }

        #endregion

    }
}
