/*
 * Base view model for a tree row in the cloud sync panel, holding its name, lock and expansion
 * state, tree info and created and last-backup times, each setter raising a change notification.
 * The constructor takes the sharing service from the backup manager's work item and listens for
 * guest count changes, which are passed on as InvitedGuestCount notifications. Setting a date also
 * rewrites its formatted text, and setting IsLocked also calls back into the backup manager. The
 * invite command fires a global event topic on the root work item.
 */
using System;
using System.Windows.Input;
using FTM.Services.Contracts;
using FTM.Shared;
using FTM.Shared.ViewModels;
using FTM.UI.Common;
using FTM.UI.Common.Services;
using FTM.UI.Common.TreeVaultAccountManagerDialog;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel
{
    public class BaseTreeItem : ViewModelBase
    {
        ITreeVaultSharingService _treeSharingManager;
        protected IBackupManager _backupManager;
        protected bool _isRendered;
        protected string _name;
        protected bool _isLocked;
        private bool _isExpanded;
        protected TreeInfo _treeInfo;
        private string _formatedLastBackup;
        protected DateTime _lastBackup;
        private string _formatedCreated;
        protected DateTime _created;
        private bool _isFtmOpenTree;

        public string DocumentID { get; protected set; }

        public string LastMergedToTreeVaultMachine { get; protected set; }

        /// <summary>
        /// The backup manager and its work item must supply an ITreeVaultSharingService, since the
        /// constructor subscribes to it at once.
        /// </summary>
        public BaseTreeItem(IBackupManager backupManager)
        {
            _backupManager = backupManager;
            _treeSharingManager = _backupManager.WorkItem.Services.Get<ITreeVaultSharingService>();
            _treeSharingManager.GuestCountChanged += _treeSharingManager_GuestCountChanged;
        }

        public virtual bool IsRendered
        {
            get { return _isRendered; }
            set
            {
                _isRendered = value;
                RaisePropertyChanged("IsRendered");
            }
        }

        public virtual string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public virtual bool IsLocked
        {
            get { return _isLocked; }
            set
            {
                _isLocked = value;
                RaisePropertyChanged("IsLocked");
                // Runs after the notification, so the backup manager is called on every lock
                // assignment, even when the value is unchanged.
                _backupManager.RaiseCommand();
            }
        }

        public virtual bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }
        public TreeInfo TreeInfo
        {
            get { return _treeInfo; }
            protected set
            {
                _treeInfo = value;
                RaisePropertyChanged("TreeInfo");
            }
        }

        public string FormatedLastBackUp
        {
            get { return _formatedLastBackup; }
            set
            {
                _formatedLastBackup = value;
                RaisePropertyChanged("FormatedLastBackUp");
            }
        }
        public DateTime LastBackup
        {
            get { return _lastBackup; }
            set
            {
                _lastBackup = value;
                // The formatted text is updated before LastBackup is announced, so handlers of
                // that notification already see the matching string.
                FormatedLastBackUp = ConvertToFormattedDateTime(value);
                RaisePropertyChanged("LastBackup");
            }
        }
        public string FormatedCreated
        {
            get { return _formatedCreated; }
            set
            {
                _formatedCreated = value;
                RaisePropertyChanged("FormatedCreated");
            }
        }
        public DateTime Created
        {
            get { return _created; }
            set
            {
                _created = value;
                FormatedCreated = ConvertToFormattedDateTime(value);
                RaisePropertyChanged("Created");
            }
        }

        public bool IsFtmOpenTree
        {
            get { return _isFtmOpenTree; }
            set
            {
                _isFtmOpenTree = value;
                RaisePropertyChanged("IsFtmOpenTree");
            }
        }

        /// <summary>
        /// Read live from the sharing service rather than stored; GuestCountChanged prompts
        /// bindings to read it again.
        /// </summary>
        public int InvitedGuestCount => _treeSharingManager.GuestCount;

        /// <summary>
        /// Each read builds a new RelayCommand.
        /// </summary>
        public ICommand OpenInviteGuestsCommand => new RelayCommand(CallSubscriptionTreeVaultManager);

        void CallSubscriptionTreeVaultManager()
        {
            // The null-conditional call means nothing is fired if the root work item returns no
            // such topic.
            _backupManager.WorkItem.RootWorkItem.EventTopics[ "ShowUrlOnManageTreeVaultWindow" ]
                ?.Fire(this, new EventArgs<TreeVaultManagerView>(TreeVaultManagerView.AccessEdit), _backupManager.WorkItem.RootWorkItem, PublicationScope.Global);
        }

        string ConvertToFormattedDateTime(DateTime dt)
        {
            // The date part is month-first whatever the culture, though each slash becomes the
            // current culture's date separator, and the time follows the culture's short time
            // pattern.
            return string.Format("{0}",
                        dt.ToString("MM/dd/yyyy " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern));
        }

        public virtual void RaisePropertyChanged()
        {
        }

        void _treeSharingManager_GuestCountChanged(object sender, EventArgs e)
        {
            // Only events whose sender is a sharing service cause a refresh.
            if (sender is ITreeVaultSharingService)
            {
                RaisePropertyChanged("InvitedGuestCount");
            }
        }
    }
}
