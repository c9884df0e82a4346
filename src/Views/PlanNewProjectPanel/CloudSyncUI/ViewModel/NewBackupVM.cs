/*
 * Drives the cloud backup panel. It lists the trees stored in the cloud account, keeps the
 * account, subscription and connection flags current, and runs the delete, restore (download),
 * open, show-in-folder and emergency-restore flows for the selected tree. Login, document, upload,
 * sync and connection events, the one-minute timer and RefreshCommand all lead into Load or
 * OnRefreshViewImpl, and these call LoadDataAsync. LoadDataAsync fetches the document list, turns
 * each entry into a TreeItem2 through CreateSnapshotTask and swaps the results into Items on the
 * UI dispatcher; a second call is skipped while _loadTreeCancellationToken is non-null. Restores
 * go through the instance RestoreExecute, which checks subscription and client state and asks for
 * confirmation before the Task-returning RestoreExecute downloads into temporary files and copies
 * them to a path the user picks. Shutdown must be called to unhook the settings, timer and service
 * events that the constructor wires up.
 */
using FTM.Connectivity;
using FTM.Data;
using FTM.Data.DF.DataObjectProvider.Journal;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.Helpers;
using FTM.Shared.Services;
using FTM.Shared.ViewModels;
using FTM.UI.Common;
using FTM.UI.Common.CustomMessageBoxes;
using FTM.UI.Common.Services;
using FTM.UI.PlanModule.Properties;
using FTM.UI.PlanModule.Services;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel.ViewModel;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault.ViewModels;
using MyFamily.Shared.Interfaces;
using MyFamily.Shared.LocationConfiguration;
using Sync.SMK;
using Sync.SMK.CloudServices;
using FtmSyncCloud.SmkClient.FileDownloadSystem;
using FTM.UI.Common.TreeVault;
using Sync.SMK.FTMCloud.Model;
using Sync.SMK.Services;
using Sync.SMK.Services.GeneralClient;
using Sync.SMK.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Utility;
using System.ComponentModel;
using System.Windows.Forms;
using FTM.UI.Common.TreeVaultAccountManagerDialog;
using ListSortDirection = System.ComponentModel.ListSortDirection;
using MessageBox = System.Windows.MessageBox;
using Application = System.Windows.Forms.Application;
using Settings = FTM.Shared.Settings;
using Utils = FTM.Shared.Utils;
using ErrorCode = Sync.SMK.FTMCloud.Model.Error.CodeEnum;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel
{
	/// <summary>
	/// Each TreeItem2 created in CreateSnapshotTask receives this instance. The download path finds
	/// it again through TreeItem2.BackupManager and uses it to refresh RestoreCommand and
	/// CancelDownloadCommand when a download starts.
	/// </summary>
	public class NewBackupVM : ViewModelBase, IBackupManager
	{
		#region Private vars

		/// <summary>
		/// Resolved in InitializeServices. The constructor, LoadDataAsync and the restore path
		/// dereference it without a null check.
		/// </summary>
		private ICloudSyncService _cloudService;

		/// <summary>
		/// Only its UploadFinished and UploadFailed events are used here; a successful upload
		/// triggers a view refresh.
		/// </summary>
		private ISmkCloudTreeUploadService _smkCloudTreeUploadService;

		/// <summary>
		/// The file-sync service can be registered or removed on the root work item at runtime.
		/// OnAddedService and OnRemovedService move the SyncFinished handler so this field follows
		/// the current instance.
		/// </summary>
		private IFileSyncSmkCloudService _fileSyncSmkCloudService;

		/// <summary>
		/// Shared tracker of running downloads, looked up by document id. Its DownloadStarted and
		/// DownloadFinished events reattach the matching download to the item in Items.
		/// </summary>
		private ITreeDownloadAggregatorService _treeDownloadAggregatorService;

		/// <summary>
		/// Re-read from the root work item on every OnRefreshViewImpl; when it is null, the panel
		/// treats the connection as Offline.
		/// </summary>
		private IConnectionManager _connectionManager;

		/// <summary>
		/// Non-null while LoadDataAsync is loading: it is created at the start of a load and set
		/// back to null in the finally block, so it doubles as the guard against a second load.
		/// Cancelling it stops the list fetch and the creation of tree items when the connection
		/// drops.
		/// </summary>
		private CancellationTokenSource _loadTreeCancellationToken;

		/// <summary>
		/// Set during a delete and during a restore that was confirmed in the dialog.
		/// RemoveCanExecute returns false while it is set, which disables DeleteCommand.
		/// </summary>
		private bool _processingExecute;

		private Dispatcher _dispatcher;

		/// <summary>
		/// Cache age handed to GetListOfDocuments. It is passed to TimeSpan.FromSeconds, so the
		/// default of 30 means 30 seconds. OnDocumentsCountChanged sets it to 0 after a document
		/// change, and GenerateTreeItems puts the default back after each fetch that returns.
		/// </summary>
		private double _docsListCacheTimeIntervalMs = DocsListCacheTimeIntervalMs;

		private const double DocsListCacheTimeIntervalMs = 30;

		/// <summary>
		/// Backing store bound by the view. ApplyItems, Clear and DeleteExecute change it through
		/// Dispatcher.Invoke, so the bound collection changes on the UI thread.
		/// </summary>
		public readonly ObservableCollection<BaseTreeItem> _items;

		private bool _isLoggedIn;

		/// <summary>
		/// default(DateTime) means no end time is known; MaintenanceDescription then uses the text
		/// without a time.
		/// </summary>
		private DateTime _cancelServerMaintenanceTime;

		private BaseTreeItem _selectedItem;

		private IList _selectedItems;

		private DataManager _dataManager;

		private FilterItem _selectedFilter;

		/// <summary>
		/// Query-string key read from the maintenance explanation URL to obtain the time
		/// maintenance is expected to end.
		/// </summary>
		private const string QueryKeyCancelTime = "cancelTime";

        /// <summary>
        /// An empty value stands for the default title, which the TVHeader getter substitutes.
        /// </summary>
        private string _tVHeader = string.Empty;

        private RelayCommand _subscribeCommand;

		private RelayCommand _deleteCommand;

		private RelayCommand _cancelDownload;

		private RelayCommand _restoreCommand;

		/// <summary>
		/// AddSortDescriptions uses the second argument of each FilterItem as the property name of
		/// a SortDescription. It must therefore match a property on the tree items: Name,
		/// LastBackup or Created.
		/// </summary>
		public List<FilterItem> TreeFilterItems { get; } = new List<FilterItem>();

        /// <summary>
        /// InitRefreshTimer sets a one-minute interval and leaves the timer stopped.
        /// OnRefreshViewImpl starts it while online and stops it otherwise.
        /// </summary>
        private DispatcherTimer _timer = new DispatcherTimer();
		#endregion Private vars

		#region Enums

		public enum ErrorReasonType
		{
			None,
			NoTree,
			ConnectionError,
			ServerError,
			TreeVaultError,
			Offline
		}

		#endregion

		#region Initialize , Deinitialize

		/// <summary>
		/// Order matters here. InitializeServices must run first because IsLoggedIn reads
		/// _cloudService. IsLoggedIn is assigned before WelcomeCloudVM exists, so its setter skips
		/// the welcome model, and the object initializer copies the value in instead. Assigning
		/// SelectedFilter applies the first sort (Name) through AddSortDescriptions. The timer is
		/// only initialised here; it starts in OnRefreshViewImpl.
		/// </summary>
		public NewBackupVM(WorkItem workItem)
		{
			WorkItem = workItem;
			InitializeServices();
			_items = new ObservableCollection<BaseTreeItem>();
			IsLoggedIn = _cloudService.IsLoggedIn;
			TreeFilterItems.Add(new FilterItem(NewTreeVaultResources.NameSortOption, "Name"));
			TreeFilterItems.Add(new FilterItem(NewTreeVaultResources.LastUpdatedSortOption, "LastBackup"));
			TreeFilterItems.Add(new FilterItem(NewTreeVaultResources.CreatedSortOption, "Created"));
			WelcomeCloudVM = new WelcomeCloudVM(delegate
			{
				WorkItem.Commands["LoginWindowTreeVault"].Execute();
			})
			{
				IsLoggedIn = IsLoggedIn
			};
			SelectedFilter = TreeFilterItems.First();
			Settings.Default.PropertyChanged += Default_PropertyChanged;
			InitRefreshTimer();
			StorageIndicator = new TreeVaultStorageIndicatorViewModel(WorkItem);
			InitialLoading = true;
		}

		/// <summary>
		/// When the aggregator reports a finished download, the TreeItem2 with that document id
		/// gets whatever download the aggregator still returns for the id. Items that are not
		/// TreeItem2 are left alone.
		/// </summary>
		private void TreeDownloadAggregatorServiceOnDownloadFinished(object sender, Shared.EventArgs<string> e)
		{
			if (Items.FirstOrDefault((BaseTreeItem x) => x.DocumentID == e.Data) is TreeItem2 treeItem2)
			{
				treeItem2.DownloadService = _treeDownloadAggregatorService.GetDownloadingDocument(e.Data);
			}
		}

		/// <summary>
		/// Attaches a newly started download to the matching TreeItem2 so the item can show
		/// progress. The lookup is the same as in the finish handler.
		/// </summary>
		private void TreeDownloadAggregatorServiceOnDownloadStarted(object sender, Shared.EventArgs<string> e)
		{
			if (Items.FirstOrDefault((BaseTreeItem x) => x.DocumentID == e.Data) is TreeItem2 treeItem2)
			{
				treeItem2.DownloadService = _treeDownloadAggregatorService.GetDownloadingDocument(e.Data);
			}
		}

		/// <summary>
		/// Keeps DoNotAlertMissingTree bindings current when the setting changes anywhere, not only
		/// through this view model's setter.
		/// </summary>
		private void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "DoNotAlertAboutMissingTVLinkedTree")
			{
				RaisePropertyChanged("DoNotAlertMissingTree");
			}
		}
		#endregion Initialize , Deinitialize

		#region [R] - -

		#region ConnectionState

		/// <summary>
		/// Copied from the connection manager by Load, OnRefreshViewImpl and
		/// OnConnectionStateChanged.
		/// </summary>
		public ConnectionState ConnectionState
		{
			get
			{
				return Get<ConnectionState>("ConnectionState");
			}
			set
			{
				Set(value, "ConnectionState");
			}
		}

		#endregion

        public WorkItem WorkItem { get; }

        public event Action<Tuple<ListSortDirection, FilterItem>> SortFilterEvent;

		#region IsBusy

		/// <summary>
		/// Every change re-evaluates the Delete, Refresh and Restore commands through RaiseCommand.
		/// </summary>
		public bool IsBusy
		{
			get
			{
				return Get<bool>("IsBusy");
			}
			set
			{
				Set(value, "IsBusy");
				RaiseCommand();
			}
		}

		/// <summary>
		/// Non-null while the find-original-tree panel is open. FindFtmTreeExecute creates it;
		/// FindFtmTreeCallback or going offline clears it.
		/// </summary>
		public TreeVaultTreeLinkViewModel TreeVaultTreeLink
		{
			get
			{
				return Get<TreeVaultTreeLinkViewModel>("TreeVaultTreeLink");
			}
			private set
			{
				Set(value, "TreeVaultTreeLink");
			}
		}

		#endregion

		#region Items

		public ObservableCollection<BaseTreeItem> Items => _items;

		#endregion

		#region IsLoggedIn

		/// <summary>
		/// Besides storing the flag, the setter copies it to WelcomeCloudVM when that exists. On
		/// login it refreshes BasicPlanPrice from the subscription service, using "-" when no price
		/// is available. On logout it resets the emergency-restore flow to Default.
		/// </summary>
		public bool IsLoggedIn
		{
			get
			{
				return _isLoggedIn;
			}
			set
			{
				_isLoggedIn = value;
				RaisePropertyChanged("IsLoggedIn");
				if (WelcomeCloudVM != null)
				{
					WelcomeCloudVM.IsLoggedIn = value;
				}
				if (value)
				{
					BasicPlanPrice = UserProfileService?.SubscriptionService?.BasicPlanPrice ?? "-";
				}
				else
				{
					EmergencyTreeRestoreState = EmergencyTreeRestoreStates.Default;
				}
			}
		}

		#endregion

		#region IsGuestAccount

		public bool IsGuestAccount
		{
			get
			{
				return Get<bool>("IsGuestAccount");
			}
			private set
			{
				Set(value, "IsGuestAccount");
			}
		}

		#endregion

		#region IsTrialSubscription

		public bool IsTrialSubscription
		{
			get
			{
				return Get<bool>("IsTrialSubscription");
			}
			private set
			{
				Set(value, "IsTrialSubscription");
			}
		}

		#endregion

		#region LoadingTrees

		/// <summary>
		/// True while LoadDataAsync is loading. RefreshCommand can execute only while it is false.
		/// </summary>
		public bool LoadingTrees
		{
			get
			{
				return Get<bool>("LoadingTrees");
			}
			set
			{
				Set(value, "LoadingTrees");
			}
		}

		#endregion

		#region InitialLoading

		/// <summary>
		/// Set to true whenever the panel needs a fresh load: at start-up, when logged out, on
		/// reconnect and when leaving maintenance. Only the finally block of LoadDataAsync sets it
		/// back to false.
		/// </summary>
		public bool InitialLoading
		{
			get
			{
				return Get<bool>("InitialLoading");
			}
			set
			{
				Set(value, "InitialLoading");
			}
		}

		#endregion

		#region HasConnectionError

		/// <summary>
		/// LoadDataAsync sets this when fetching the list failed for a reason other than an
		/// unsupported media type, and copies the same value to the file-sync service.
		/// OnRefreshView clears it when called with Item1 false.
		/// </summary>
		public bool HasConnectionError
		{
			get
			{
				return Get<bool>("HasConnectionError");
			}
			set
			{
				Set(value, "HasConnectionError");
			}
		}

		#endregion

		/// <summary>
		/// Set when the list request ends in UnsupportedMediaTypeException or the server is
		/// reported unavailable. A successful load clears it.
		/// </summary>
		public bool HasTreeVaultConnectionError
		{
			get { return Get<bool>("HasTreeVaultConnectionError"); }
			set { Set(value, "HasTreeVaultConnectionError"); }
		}

		/// <summary>
		/// RefreshCommand's CanExecute reads LoadingTrees, so the change is announced on the UI
		/// thread. From another thread this marshals synchronously; before a Dispatcher is set it
		/// does nothing.
		/// </summary>
		private void RaiseRefreshCommandCanExecuteChanged()
		{
			if (Dispatcher == null)
			{
				return;
			}
			if (Dispatcher.CheckAccess())
			{
				RefreshCommand.RaiseCanExecuteChanged();
				return;
			}
			Dispatcher.Invoke(delegate
			{
				RefreshCommand.RaiseCanExecuteChanged();
			});
		}

		#region ServerMaintenance

		/// <summary>
		/// Turning maintenance off also forgets the explanation URL and the end time. For that
		/// reason LoadDataAsync sets ServerMaintenance to true before it stores them.
		/// </summary>
		public bool ServerMaintenance
		{
			get
			{
				return Get<bool>("ServerMaintenance");
			}
			private set
			{
				Set(value, "ServerMaintenance");
				if (!value)
				{
					ServerMaintenanceExplanationUrl = null;
					CancelServerMaintenanceTime = default(DateTime);
				}
			}
		}

		#endregion

		#region SubscriptionExpired

		public bool SubscriptionExpired
		{
			get
			{
				return Get<bool>("SubscriptionExpired");
			}
			private set
			{
				Set(value, "SubscriptionExpired");
			}
		}

		#endregion

		private string ServerMaintenanceExplanationUrl { get; set; }

		#region Client out or update

		/// <summary>
		/// Turning the flag off also forgets the explanation URL.
		/// </summary>
		public bool ClientOutOfDate
		{
			get
			{
				return Get<bool>("ClientOutOfDate");
			}
			private set
			{
				Set(value, "ClientOutOfDate");
				if (!value)
				{
					ClientOutOfDateExplanationUrl = null;
				}
			}
		}

		#endregion

		#region CancelServerMaintenanceTime

		/// <summary>
		/// Also raises MaintenanceDescription, whose text depends on this value.
		/// </summary>
		public DateTime CancelServerMaintenanceTime
		{
			get
			{
				return _cancelServerMaintenanceTime;
			}
			set
			{
				_cancelServerMaintenanceTime = value;
				RaisePropertyChanged("CancelServerMaintenanceTime");
				RaisePropertyChanged("MaintenanceDescription");
			}
		}

		/// <summary>
		/// Formats the end time in UTC as h:mm with "a.m." and "p.m." designators. Example: a
		/// cancelTime of 14:05 with a trailing Z is parsed by DateTime.TryParse into local time,
		/// ToUniversalTime brings it back to 14:05, and the text shows 2:05 p.m. A value of
		/// unspecified kind is treated as local and shifted by the machine's offset.
		/// </summary>
		public string MaintenanceDescription
		{
			get
			{
				if (CancelServerMaintenanceTime != default(DateTime))
				{
					DateTimeFormatInfo dateTimeFormat = new DateTimeFormatInfo
					{
						AMDesignator = "a.m.",
						PMDesignator = "p.m."
					};
					DateTime dateTime = CancelServerMaintenanceTime;
					dateTime = dateTime.ToUniversalTime();
					return string.Format(GlobalStrings.MaintainceWork_Description, dateTime.ToString("h:mm tt", dateTimeFormat));
				}
				return GlobalStrings.MaintainceWorkWithoutTime_Description;
			}
		}

		private string ClientOutOfDateExplanationUrl { get; set; }

		#endregion

		#region SelectedItem

		/// <summary>
		/// Moves the PropertyChanged subscription from the old item to the new one. It then
		/// re-evaluates the commands and the visibility bindings that depend on the selection.
		/// </summary>
		public BaseTreeItem SelectedItem
		{
			get
			{
				return _selectedItem;
			}
			set
			{
				if (_selectedItem != null)
				{
					_selectedItem.PropertyChanged -= SelectedItemPropertyChanged;
				}
				// Computed before _selectedItem changes, because it compares against the previous
				// item. Reselecting the same missing tree, as ApplyItems does after a reload,
				// keeps Step1 or Step2. A different missing tree starts at Step1, and any other
				// selection gives None.
				NotFoundState = ((value is TreeItem2 { IsExistOnLocalMachine: false }) ? ((value.DocumentID == _selectedItem?.DocumentID && NotFoundState != NotFoundStates.None) ? NotFoundState : NotFoundStates.Step1) : NotFoundStates.None);
				_selectedItem = value;
				if (_selectedItem != null)
				{
					_selectedItem.PropertyChanged += SelectedItemPropertyChanged;
				}
				RaisePropertyChanged("SelectedItem");
				RaisePropertyChanged("OpenTreeButtonVisible");
				RaisePropertyChanged("IsTreeHasMedia");
				RaiseCommand();
			}
		}

		/// <summary>
		/// Keeps the not-found prompt in step with the selected item. When the item's local file
		/// appears, the prompt goes to None; when the file disappears, the prompt restarts at
		/// Step1.
		/// </summary>
		private void SelectedItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsExistOnLocalMachine")
			{
				NotFoundState = (SelectedItem is TreeItem2 treeItem2 && !treeItem2.IsExistOnLocalMachine) ? NotFoundStates.Step1 : NotFoundStates.None;
			}
		}

		/// <summary>
		/// True only when the list has entries and one of them is selected.
		/// </summary>
		public bool HasTree
		{
			get
			{
				ObservableCollection<BaseTreeItem> items = Items;
				return (items != null && items.Any()) && SelectedItem != null;
			}
		}

		#endregion

		#region WelcomeCloudVM

		public WelcomeCloudVM WelcomeCloudVM { get; }

		#endregion

		/// <summary>
		/// Multi-selection from the view. OpenTreeButtonVisible and RestoreCanExecute treat more
		/// than one selected entry as a reason to disable opening and restoring.
		/// </summary>
		public IList SelectedItems
		{
			get
			{
				return _selectedItems;
			}
			set
			{
				_selectedItems = value;
				RaisePropertyChanged("SelectedItems");
				RaisePropertyChanged("OpenTreeButtonVisible");
				RaiseCommand();
			}
		}

		#region IsAscending

		/// <summary>
		/// Changing the direction re-applies the sort immediately; false means descending.
		/// </summary>
		public bool IsAscending
		{
			get
			{
				return Get<bool>("IsAscending");
			}
			set
			{
				Set(value, "IsAscending");
				AddSortDescriptions();
			}
		}

		#endregion

		#region DataManager , UsingDataManager

		/// <summary>
		/// Moves the TreeVaultChanged subscription to the new manager and skips the unhook when the
		/// old manager is already disposed. It then re-marks which item is the open tree and
		/// refreshes every item's bindings.
		/// </summary>
		public DataManager DataManager
		{
			get
			{
				return _dataManager;
			}
			set
			{
				if (_dataManager != null && !_dataManager.IsDisposed)
				{
					_dataManager.Settings.TreeVaultChanged -= OnTreeVaultChanged;
				}
				_dataManager = value;
				if (_dataManager != null)
				{
					_dataManager.Settings.TreeVaultChanged += OnTreeVaultChanged;
				}
				CheckIsOpenDocument();
				RaiseTreePropertyChanged();
			}
		}

		#endregion

		#region Dispatcher

		/// <summary>
		/// OnRefreshViewImpl returns early while this is null, so the first refresh of connection,
		/// login and account state runs when the view assigns it.
		/// </summary>
		public Dispatcher Dispatcher
		{
			get
			{
				return _dispatcher;
			}
			set
			{
				_dispatcher = value;
				OnRefreshViewImpl();
			}
		}

		#endregion

		/// <summary>
		/// The sort is re-applied before the change is announced, so SortFilterEvent listeners
		/// already receive the new filter.
		/// </summary>
		public FilterItem SelectedFilter
		{
			get
			{
				return _selectedFilter;
			}
			set
			{
				_selectedFilter = value;
				AddSortDescriptions();
				RaisePropertyChanged("SelectedFilter");
			}
		}

		#region IsTreeBrowser

		public bool IsTreeBrowser
		{
			get
			{
				return Get<bool>("IsTreeBrowser");
			}
			set
			{
				Set(value, "IsTreeBrowser");
			}
		}

		/// <summary>
		/// False when nothing is selected or TreeInfo is null, because a lifted comparison of a
		/// null count with 0 is false.
		/// </summary>
		public bool IsTreeHasMedia => SelectedItem?.TreeInfo?.MediaCount > 0;

		/// <summary>
		/// False whenever there is no profile service or the service does not report true.
		/// </summary>
		public bool IsMediaAllowed => UserProfileService?.IsMediaAllowed == true;

        #endregion

        #region UserSubscriptionTitle

        public string UserSubscriptionTitle
		{
			get
			{
				return Get<string>("UserSubscriptionTitle");
			}
			set
			{
				Set(value, "UserSubscriptionTitle");
			}
		}

		#endregion

		/// <summary>
		/// Shows a custom heading while the find-original-tree panel is open; setting it to empty
		/// restores the default title.
		/// </summary>
		public string TVHeader
		{
			get
			{
				if (string.IsNullOrEmpty(_tVHeader))
				{
					return GlobalStrings.TreeVault;
				}
				return _tVHeader;
			}
			set
			{
				_tVHeader = value;
				RaisePropertyChanged("TVHeader");
			}
		}

		/// <summary>
		/// Set from the subscription service on each login, or to "-" when no price can be read.
		/// </summary>
		public string BasicPlanPrice
		{
			get
			{
				return Get<string>("BasicPlanPrice");
			}
			private set
			{
				Set(value, "BasicPlanPrice");
			}
		}

		#endregion

		#region Converters

		public TreeVaultStorageIndicatorViewModel StorageIndicator { get; }

		#endregion

		#region UserProfileService

		/// <summary>
		/// Replaced on every login and cleared on logout by CloudServiceOnLoginStateChanged, which
		/// also moves the IsMediaAllowedChanged handler. When it is null, OnRefreshViewImpl falls
		/// back to false for the account flags and to the free title.
		/// </summary>
		private IUserProfileService UserProfileService { get; set; }

		#endregion

		/// <summary>
		/// The first tuple element is the new login state; the second is ignored. After swapping
		/// the profile service, the event is passed on to OnRefreshView, so a logout also clears
		/// the error and maintenance flags.
		/// </summary>
		private void CloudServiceOnLoginStateChanged(object sender, Tuple<bool, string> e)
		{
            e.Deconstruct(out var login, out var _);
            if (login)
            {
                UserProfileService = _cloudService?.GetUserProfileService();
                if (UserProfileService != null)
                {
                    UserProfileService.IsMediaAllowedChanged += UserProfileServiceOnIsMediaAllowedChanged;
                }
            }
            else
            {
                if (UserProfileService != null)
                {
                    UserProfileService.IsMediaAllowedChanged -= UserProfileServiceOnIsMediaAllowedChanged;
                }
                UserProfileService = null;
            }

            RaisePropertyChanged("IsMediaAllowed");

            OnRefreshView(sender, e);
        }

		/// <summary>
		/// Runs after a document is added, changed or removed in the cloud. It requests a
		/// zero-second cache age for the next list fetch, then calls Load, which re-reads the
		/// connection state and reloads if online.
		/// </summary>
		private void CloudServiceOnDocumentsChanged(object sender, (string DocumentId, CloudDocumentOperation Operation) e)
		{
			OnDocumentsCountChanged();

			Load();
        }

		private void _smkCloudTreeUploadService_UploadFailed(Exception obj)
		{}

        /// <summary>
        /// Runs the subscription management command registered on the work item.
        /// </summary>
        public RelayCommand SubscribeCommand => _subscribeCommand ?? (_subscribeCommand = new RelayCommand(SubscribeCommandExecuted));

        private void SubscribeCommandExecuted()
        {
            WorkItem.Commands["ManageTreeVaultSubscription"].Execute();
        }

        #region State

        #region NotFoundState

        /// <summary>
        /// Also raises SelectedItem, so bindings that depend on both the item and the prompt step
        /// are re-evaluated.
        /// </summary>
        public NotFoundStates NotFoundState
		{
			get { return Get<NotFoundStates>("NotFoundState"); }
			private set
			{
				Set(value, "NotFoundState");
				RaisePropertyChanged("SelectedItem");
			}
		}

		/// <summary>
		/// Advances the not-found prompt only from Step1; in any other state it does nothing.
		/// </summary>
		public RelayCommand NotFoundStep1Next => Get<RelayCommand>("NotFoundStep1Next") ?? CreateCommand(() =>
         {
             if (NotFoundState == NotFoundStates.Step1)
             {
                 NotFoundState = NotFoundStates.Step2;
             }
         }, "NotFoundStep1Next");
		
		/// <summary>
		/// Goes back only from Step2; in any other state it does nothing.
		/// </summary>
		public RelayCommand NotFoundStep2Back => Get<RelayCommand>("NotFoundStep2Back") ?? CreateCommand(() =>
         {
             if (NotFoundState == NotFoundStates.Step2)
             {
                 NotFoundState = NotFoundStates.Step1;
             }
         }, "NotFoundStep2Back");

        public RelayCommand NotFoundStep1LiveChat => Get<RelayCommand>("NotFoundStep1LiveChat") ?? CreateCommand(() =>
        {
            FTM.Shared.Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultAssistanceLiveChatFindSourceURL.AbsoluteUri);
        }, "NotFoundStep1LiveChat");

        public RelayCommand NotFoundNoResultLiveChat => Get<RelayCommand>("NotFoundNoResultLiveChat") ?? CreateCommand(() =>
        {
            FTM.Shared.Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultAssistanceLiveChatSourceNotFoundURL.AbsoluteUri);
        }, "NotFoundNoResultLiveChat");
		#endregion

		#region EmergencyTreeRestoreState

		/// <summary>
		/// Also raises ContinueDownloadButtonContext, because the button text depends on the state.
		/// </summary>
		public EmergencyTreeRestoreStates EmergencyTreeRestoreState
		{
			get { return Get<EmergencyTreeRestoreStates>("EmergencyTreeRestoreState"); }
			private set
			{
				Set(value, "EmergencyTreeRestoreState");
				RaisePropertyChanged("ContinueDownloadButtonContext");
			}
		}

		/// <summary>
		/// In TreeView the button reads as a download; in every other state it reads Continue.
		/// </summary>
		public string ContinueDownloadButtonContext => 
			EmergencyTreeRestoreState == EmergencyTreeRestoreStates.TreeView ? GlobalStrings.DownloadTree : GlobalStrings.Continue;

		/// <summary>
		/// With trees in the list, the flow moves to HardDiskCrashed inside the panel. With an
		/// empty list, it opens the help page instead.
		/// </summary>
		public RelayCommand GoToHardDiskCrashed => Get<RelayCommand>("GoToHardDiskCrashed") ?? CreateCommand(() =>
         {
             if (Items?.Count > 0)
             {
                 EmergencyTreeRestoreState = EmergencyTreeRestoreStates.HardDiskCrashed;
             }
             else
             {
                 FTM.Shared.Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultAssistanceMyHardDriveCrashedURL.AbsoluteUri);
             }

         }, "GoToHardDiskCrashed");

		public RelayCommand GoToDeletedByAccident => Get<RelayCommand>("GoToDeletedByAccident") ?? CreateCommand(() =>
        {
	        FTM.Shared.Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultAssistanceDeleteMyTreeByAccidentURL.AbsoluteUri);
        }, "GoToDeletedByAccident");
		
		public RelayCommand GoToOtherRestoreReason => Get<RelayCommand>("GoToOtherRestoreReason") ?? CreateCommand(() =>
        {
	        FTM.Shared.Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultAssistanceOtherReasonURL.AbsoluteUri);
		}, "GoToOtherRestoreReason");

		public RelayCommand StartLiveChat => Get<RelayCommand>("StartLiveChat") ?? CreateCommand(() =>
		{
			FTM.Shared.Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultAssistanceLiveChatTreeRecoveryURL.AbsoluteUri);
		}, "StartLiveChat");
		
		public RelayCommand RestoreMediaSuggestionsCommand => Get<RelayCommand>("RestoreMediaSuggestionsCommand") ?? CreateCommand(() =>
		{
			FTM.Shared.Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultAssistanceLostMediaFolderURL.AbsoluteUri);
		}, "RestoreMediaSuggestionsCommand");

		/// <summary>
		/// Steps back one level: TreeView returns to HardDiskCrashed, and any other state returns
		/// to Default.
		/// </summary>
		public RelayCommand BackToDefaultViewCommand => Get<RelayCommand>("BackToDefaultViewCommand") ?? CreateCommand(() =>
         {
             if (EmergencyTreeRestoreState == EmergencyTreeRestoreStates.TreeView)
             {
                 EmergencyTreeRestoreState = EmergencyTreeRestoreStates.HardDiskCrashed;
             }
             else
             {
                 EmergencyTreeRestoreState = EmergencyTreeRestoreStates.Default;
             }

         }, "BackToDefaultViewCommand");

		/// <summary>
		/// From HardDiskCrashed it moves to TreeView, where the user picks a tree. From any other
		/// state it marks TreeDownloading and starts the restore of the selected tree without the
		/// confirmation dialog, passing the media choice through. RestoreExecute then sets Default
		/// on success or TreeView when no file results.
		/// </summary>
		public RelayCommand<bool> EmergencyTreeRestoreCommand => Get<RelayCommand<bool>>("EmergencyTreeRestoreCommand") ?? CreateCommand<bool>(withMedias =>
         {
             if (EmergencyTreeRestoreState == EmergencyTreeRestoreStates.HardDiskCrashed)
             {
                 EmergencyTreeRestoreState = EmergencyTreeRestoreStates.TreeView;
             }
             else
             {
                 EmergencyTreeRestoreState = EmergencyTreeRestoreStates.TreeDownloading;
                 RestoreExecute(needAskRestoreDialog: false, withMedias);
             }

         }, "EmergencyTreeRestoreCommand");

		public RelayCommand EmergencyTreeRestoreLearnMore => Get<RelayCommand>("EmergencyTreeRestoreLearnMore") ?? CreateCommand(() =>
         {
             FTM.Shared.Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultAssistanceLearnMoreURL.AbsoluteUri);
         }, "EmergencyTreeRestoreLearnMore");

		public RelayCommand EmergencyTreeRestoreNotFoundLearnMore => Get<RelayCommand>("EmergencyTreeRestoreNotFoundLearnMore") ?? CreateCommand(() =>
         {
             FTM.Shared.Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultLearnMoreAboutUploadTreeURL.AbsoluteUri);
         }, "EmergencyTreeRestoreNotFoundLearnMore");

		#endregion

		#region Tree

		/// <summary>
		/// Runs Load and is disabled while LoadingTrees is true.
		/// </summary>
		public RelayCommand RefreshCommand
		{
			get
			{
				RelayCommand relayCommand = Get<RelayCommand>("RefreshCommand");
				if (relayCommand != null)
				{
					return relayCommand;
				}
				return CreateCommand(Load, () => !LoadingTrees, "RefreshCommand");
			}
		}
        

        /// <summary>
        /// Enabled when a tree is selected and no delete or confirmed restore is in progress (see
        /// RemoveCanExecute).
        /// </summary>
        public RelayCommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new RelayCommand(DeleteExecute, RemoveCanExecute));

		/// <summary>
		/// Sets IsBusy and _processingExecute once a tree is selected; the finally block clears both.
		/// </summary>
		private async void DeleteExecute()
		{
            TreeItem2 treeItem2 = SelectedItem as TreeItem2;
			if (treeItem2 == null)
				return;
			IsBusy = true;
			_processingExecute = true;

            try
			{
				// On success the entry is removed through the dispatcher, and the first remaining
				// entry, or null, becomes the selection. When the user declines or the deletion
				// fails, the list is left unchanged.
				if (await DeleteFromTreeVault(WorkItem, treeItem2.DocumentID))
				{
                    Dispatcher.Invoke(new Action(() =>
					{
						Items.Remove(SelectedItem);
					}));
					SelectedItem = Items.FirstOrDefault();
				}
			}
			finally
			{
				IsBusy = false;
				_processingExecute = false;
				RaiseCommand();
			}
		}

		/// <summary>
		/// Deletes a cloud document by id without needing an instance. If the id matches the sync
		/// id of the tree open in this program (compared ignoring case), the file-sync service is
		/// passed down so its sync is cancelled first. After a successful delete, the UnlinkTree
		/// command detaches the open tree. Returns false when the user declines or the deletion
		/// fails.
		/// </summary>
		public static async Task<bool> DeleteFromTreeVault(WorkItem workItem, string documentId, bool needAskDeleteDialog = true, string documentName = null)
		{
			var journalProvider = (workItem.Services.Get<MyFamily.Shared.Interfaces.IDataService>() as DataManager)?.NextDB?.TreeVaultJournalJournalProvider;
			string openDocumentId = journalProvider?.SyncId.ToString();

			IFileSyncSmkCloudService fileSyncSmkCloudService = null;
			if (string.Equals(openDocumentId, documentId, StringComparison.OrdinalIgnoreCase))
			{
				fileSyncSmkCloudService = workItem.Services.Get<IFileSyncSmkCloudService>();
			}

			ICloudSyncService cloudService = workItem.Services.Get<ICloudSyncService>();
			bool success = await DeleteDocument(workItem, cloudService, documentId, needAskDeleteDialog, fileSyncSmkCloudService, documentName);
			if (success && fileSyncSmkCloudService != null)
			{
				workItem.RootWorkItem.Commands["UnlinkTree"].Execute();
			}

			return success;
		}
        #endregion

        #region CancelDownloadCommand

        /// <summary>
        /// Resets the item's sync state first, then cancels the aggregator's download for that item
        /// if one is running.
        /// </summary>
        public RelayCommand CancelDownloadCommand => _cancelDownload ?? (_cancelDownload = new RelayCommand(CancelDownloadExecute));

		private void CancelDownloadExecute()
		{
			TreeItem2 treeItem2 = SelectedItem as TreeItem2;
			if (treeItem2 == null)
				return;

			treeItem2.CloudSyncState = CloudItemSyncState.None;
			_treeDownloadAggregatorService.GetDownloadingDocument(treeItem2.DocumentID)?.Cancel();
        }
        #endregion

		#region RestoreCommand

        public RelayCommand RestoreCommand => _restoreCommand ?? (_restoreCommand = new RelayCommand(() => RestoreExecute(), RestoreCanExecute));

		/// <summary>
		/// Disabled when more than one entry is selected or while the selected tree is downloading;
		/// otherwise enabled whenever something is selected.
		/// </summary>
		private bool RestoreCanExecute()
        {
            if (SelectedItems?.Count > 1)
                return false;
            if ((SelectedItem as TreeItem2)?.CloudSyncState == CloudItemSyncState.Downloading)
                return false;

            return HasItemCanExecute();
        }

		/// <summary>
		/// Restores the selected tree. An expired subscription opens subscription management, and
		/// an out-of-date client shows the explanation page when a valid URL exists; both end in
		/// the TreeView state. Otherwise it asks for confirmation unless called from the emergency
		/// flow, then downloads. On success it opens and links the file and returns to Default; a
		/// download that yields no file ends in TreeView. An exception resets the state to Default
		/// and is rethrown.
		/// </summary>
		private async void RestoreExecute(bool needAskRestoreDialog = true, bool withMedias = false)
		{
			if (!IsLoggedIn || !(SelectedItem is TreeItem2 treeItem2) || _cloudService.Documents == null)
            {
				return;
            }


			if (SubscriptionExpired)
			{
				WorkItem.Commands["ManageTreeVaultSubscription"].Execute();
				EmergencyTreeRestoreState = EmergencyTreeRestoreStates.TreeView;
				RaisePropertyChanged("OpenTreeButtonVisible");
				treeItem2.RaisePropertyChanged();
				return;
			}
			if (ClientOutOfDate)
			{
				if (Uri.TryCreate(UserProfileService?.ClientOutOfDateDetailsUrl, UriKind.Absolute, out var explanationUrl))
				{
					// The WPF window is given the main form as owner through WindowInteropHelper.
					// EnsureHandle creates the window handle before Owner is set.
					Window window = new TreeVaultAccountManager(explanationUrl, WorkItem.Services.Get<IConnectionManager>());
					WindowInteropHelper helper = new WindowInteropHelper(window);
					helper.EnsureHandle();
					helper.Owner = FTMApplicationContext.Instance.MainForm.Handle;
					window.ShowDialog();
				}
				EmergencyTreeRestoreState = EmergencyTreeRestoreStates.TreeView;
				RaisePropertyChanged("OpenTreeButtonVisible");
				treeItem2.RaisePropertyChanged();
				return;
			}
			if (needAskRestoreDialog)
			{
				if (!ShowRestoreDialog())
				{
					return;
				}
				// _processingExecute is set only after the dialog confirms and the login is
				// re-checked, because the state may have changed while the dialog was open.
				if (!IsLoggedIn || _cloudService.Documents == null)
				{
					return;
				}
				_processingExecute = true;
			}
			try
			{
				IDocumentCloudService documents = _cloudService.Documents.GetDocument(treeItem2.DocumentID);
				// The size from TreeInfo feeds the free-space check. CancellationToken.None means
				// no token from this method stops the download; CancelDownloadCommand cancels it
				// through the aggregator instead.
				string text = await RestoreExecute(treeItem2.DocumentID, treeItem2.Name, WorkItem, documents, treeItem2, CancellationToken.None, treeItem2.TreeInfo.Size, withMedias);
				// The path is checked on disk because the download method returns the chosen path
				// even when the download failed, and an empty string when it stopped early.
				if (!string.IsNullOrEmpty(text) && File.Exists(text))
				{
					treeItem2.LocalPath = text;
					OpenAndLink(text);
					EmergencyTreeRestoreState = EmergencyTreeRestoreStates.Default;
				}
				else
				{
					EmergencyTreeRestoreState = EmergencyTreeRestoreStates.TreeView;
				}
				RaisePropertyChanged("OpenTreeButtonVisible");
				treeItem2.RaisePropertyChanged();
			}
			catch (Exception)
			{
				EmergencyTreeRestoreState = EmergencyTreeRestoreStates.Default;
				throw;
			}
			finally
			{
				_processingExecute = false;
				RestoreCommand.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// Returns true only when the dialog result equals the index of the restore button, which
		/// is 0 here; any other result gives false. Cancel is also passed on its own as a separate
		/// argument.
		/// </summary>
		public bool ShowRestoreDialog()
		{
			MessageBoxService.ButtonInfo restore = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.RestoreTreeButton);
			MessageBoxService.ButtonInfo cancel = MessageBoxPredefinedButtonInfoFactory.CreateCancel();
			MessageBoxService.ButtonInfo[] source = new[]
			{
				restore,
				cancel,
				FTMMessageBoxPredefinedButtonInfoFactory.CreateHelp(
					"c_Plan/To_download_a_tree_from_TreeVault.htm")
			};
			var defaultValue = Array.IndexOf(source, restore);

			return (Common.CustomMessageBoxes.CustomMessageBoxHelper.CreateMessageBoxBoldHeader(
				WorkItem.Services.Get<IFTMMessageBoxService>(),
				GlobalStrings.ProductName,
				GlobalStrings.TVRestoreTreeAlertText,
				GlobalStrings.TVRestoreTreeAlertDesc,
				MessageBoxService.Image.Tree,
				source,
				cancel)
			.ShowDialog() == defaultValue);
		}
		#endregion

        #region ShowInFolderCommand

        public RelayCommand ShowInFolderCommand => Get<RelayCommand>("ShowInFolderCommand") ?? CreateCommand(ShowInFolderExecute, "ShowInFolderCommand");

		/// <summary>
		/// LastLocalFile is stored as a URI and converted to a local path, and explorer then opens
		/// with the file selected. A missing file, a null value (new Uri throws on null) or a
		/// malformed URI all fall through to the not-found dialog. That dialog shows the converted
		/// path if one was obtained, and the raw value otherwise.
		/// </summary>
		private void ShowInFolderExecute()
		{
			string text = string.Empty;
			try
			{
				text = new Uri((SelectedItem as TreeItem2)?.LastLocalFile).LocalPath;
				if (File.Exists(text))
				{
					Process.Start("explorer.exe", "/select, \"" + text + "\"");
					return;
				}
			}
			catch
			{
			}
			CustomMessageBoxHelper.CreateSimpleDialog(WorkItem.Services.Get<IFTMMessageBoxService>(), GlobalStrings.PlanOpenDB_FileDoesNotExistTitle, string.Format(GlobalStrings.PlanOpenDB_FileDoesNotExist, (!string.IsNullOrEmpty(text)) ? text : (SelectedItem as TreeItem2)?.LastLocalFile)).ShowDialog();
		}
        #endregion

        #region OpenTreeCommand

        public RelayCommand<TreeItem2> OpenTreeCommand => Get<RelayCommand<TreeItem2>>("OpenTreeCommand") ?? CreateCommand<TreeItem2>(OpenTreeExecute, "OpenTreeCommand");

		/// <summary>
		/// Uses the item's own LocalPath first and falls back to the selected item's last known
		/// file location; with neither, nothing happens. The file is opened by firing OpenFtmFile
		/// with the flag false, and the item's sync state is then reset.
		/// </summary>
		private void OpenTreeExecute(TreeItem2 treeItem)
		{
			RaisePropertyChanged("OpenTreeButtonVisible");

            string filePath = treeItem?.LocalPath;

            if (string.IsNullOrEmpty(filePath))
            {
                filePath = SelectedItem?.TreeInfo.CloudPath?.LastFileLocationPath;
            }

            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

			WorkItem.EventTopics["OpenFtmFile"].Fire(null, new Shared.EventArgs<Tuple<string, bool>>(new Tuple<string, bool>(filePath, false)), WorkItem);
			if (treeItem != null)
			{
				treeItem.CloudSyncState = CloudItemSyncState.None;
			}
		}

		/// <summary>
		/// False when more than one entry is selected or nothing is selected. Otherwise it follows
		/// whether the cloud path reports the selected tree's local file as present.
		/// </summary>
		public bool OpenTreeButtonVisible => (SelectedItems == null || SelectedItems.Count == 1) ? (SelectedItem?.TreeInfo.CloudPath?.LocalFilePresent ?? false) : false;
        #endregion

        #region AlertMissingTree

        /// <summary>
        /// A null value from the view is saved as false, and the setting is persisted immediately.
        /// </summary>
        public bool? DoNotAlertMissingTree
		{
			get
			{
				return Settings.Default.DoNotAlertAboutMissingTVLinkedTree;
			}
			set
			{
				Settings.Default.DoNotAlertAboutMissingTVLinkedTree = value == true;
				Settings.Default.Save();
				RaisePropertyChanged("DoNotAlertMissingTree");
			}
		}

		#endregion

		#region OpenMaintenanceLinkCommand

		public RelayCommand OpenMaintenanceLinkCommand => Get<RelayCommand>("OpenMaintenanceLinkCommand") ?? CreateCommand(OpenMaintenanceLinkExecute, "OpenMaintenanceLinkCommand");

        /// <summary>
        /// A valid absolute explanation URL from the maintenance error opens in the account-manager
        /// window owned by the main form. Otherwise the general assistance page opens in the
        /// browser.
        /// </summary>
        private void OpenMaintenanceLinkExecute()
		{
			if (string.IsNullOrEmpty(ServerMaintenanceExplanationUrl) || !Uri.TryCreate(ServerMaintenanceExplanationUrl,
				UriKind.Absolute, out var result))
			{
				FTM.Shared.Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultAssistanceURL.AbsoluteUri);
				return;
			}

			Window window = new TreeVaultAccountManager(result, WorkItem.Services.Get<IConnectionManager>());
			WindowInteropHelper helper = new WindowInteropHelper(window);
			helper.EnsureHandle();
			helper.Owner = FTMApplicationContext.Instance.MainForm.Handle;
			window.ShowDialog();
        }

		#endregion

		#region OpenClientOutOfDateLinkCommand

		public RelayCommand OpenClientOutOfDateLinkCommand => Get<RelayCommand>("OpenClientOutOfDateLinkCommand") ?? CreateCommand(OpenClientOutOfDateLinkExecute, "OpenClientOutOfDateLinkCommand");

		/// <summary>
		/// Does nothing unless the client is marked out of date.
		/// </summary>
		private void OpenClientOutOfDateLinkExecute()
		{
			if (!ClientOutOfDate)
			{
				return;
			}
			FTM.Shared.Utils.OpenUrlInBrowser(LocationProvider.Current.TVClientOutOfDateURL.AbsoluteUri);
		}
        #endregion

        #region OpenFamilyTreeMakerSupport

        public RelayCommand OpenFamilyTreeMakerSupport => Get<RelayCommand>("OpenFamilyTreeMakerSupport") ?? CreateCommand(OpenFamilyTreeMakerSupportExecute, "OpenFamilyTreeMakerSupport");

        private static void OpenFamilyTreeMakerSupportExecute()
		{
			FTM.Shared.Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultAssistanceURL.AbsoluteUri);
        }
		#endregion

		#region LearnMoreCommand

		public RelayCommand LearnMoreCommand => Get<RelayCommand>("LearnMoreCommand") ?? CreateCommand(LearnMoreCommandExecute, "LearnMoreCommand");

        private static void LearnMoreCommandExecute()
        {
	        FTM.Shared.Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultLearnMoreAboutUploadTreeURL.AbsoluteUri);
        }
        #endregion

        #region LearnMoreAboutSubscriptionsCommand

        public RelayCommand LearnMoreAboutSubscriptionsCommand => Get<RelayCommand>("LearnMoreAboutSubscriptionsCommand") ?? CreateCommand(() =>
        {
	        FTM.Shared.Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultLearnMoreAboutSubscription.AbsoluteUri);
		}, "LearnMoreAboutSubscriptionsCommand");
        #endregion

        #region FindFtmTreeCommand

        public RelayCommand FindFtmTreeCommand => Get<RelayCommand>("FindFtmTreeCommand") ?? CreateCommand(FindFtmTreeExecute, "FindFtmTreeCommand");

        /// <summary>
        /// Replaces the header, opens a TreeVaultTreeLinkViewModel and starts its search with the
        /// selected document id, which is null when nothing is selected. FindFtmTreeCallback closes
        /// the panel again.
        /// </summary>
        private void FindFtmTreeExecute()
        {
            TVHeader = GlobalStrings.ResultsForOriginalFTMTrees;
            TreeVaultTreeLink = new TreeVaultTreeLinkViewModel(WorkItem, FindFtmTreeCallback, IsTreeBrowser)
            {
	            IsOpened = true
            };
            TreeVaultTreeLink.LoadData(SelectedItem?.DocumentID);
		}

        /// <summary>
        /// Called when the link panel closes, with an empty value when nothing was chosen. If a
        /// chosen file exists and a tree is open, the open database is closed first.
        /// CommandExecutionResult is preset to true, the close command may set it otherwise, and
        /// any value other than true stops the open-and-link step.
        /// </summary>
        private void FindFtmTreeCallback(string linkAndOpenFilename)
        {
            TVHeader = string.Empty;
            TreeVaultTreeLink = null;
            if (!string.IsNullOrEmpty(linkAndOpenFilename) && File.Exists(linkAndOpenFilename))
            {
                if (WorkItem.Services.Get<MyFamily.Shared.Interfaces.IDataService>() is DataManager)
                {
                    WorkItem.RootWorkItem.State["CommandExecutionResult"] = true;
                    WorkItem.RootWorkItem.Commands["CloseFtmDatabase"].Execute();
                    if ((bool?)WorkItem.RootWorkItem.State["CommandExecutionResult"] != true)
                    {
                        return;
                    }
                }
                OpenAndLink(linkAndOpenFilename);
            }
        }

        #endregion

        /// <summary>
        /// True only when the selected tree was last merged from a machine whose name equals this
        /// computer's name; an empty or missing name gives false.
        /// </summary>
        private bool IsTreeOnMyMachine()
        {
            if (string.IsNullOrEmpty(SelectedItem?.LastMergedToTreeVaultMachine))
            {
                return false;
            }
            return FTM.Shared.Utils.GetComputerName() == SelectedItem.LastMergedToTreeVaultMachine;
        }

        /// <summary>
        /// When a tree is already open in this process, the file starts in a new process with its
        /// path passed twice. Otherwise OpenFtmFile is fired on the root work item.
        /// </summary>
        private void OpenAndLink(string filePath)
        {
            if ((WorkItem.Services.Get<MyFamily.Shared.Interfaces.IDataService>() as DataManager)?.NextDB != null)
            {
                FTM.Shared.Utils.StartFTMFileInNewProcess(filePath, filePath);
                return;
            }
            WorkItem.RootWorkItem.EventTopics["OpenFtmFile"].Fire(this, new OpenFtmFileEventArgs(filePath, false, filePath), WorkItem);
        }

        /// <summary>
        /// With Item1 false (logout, a successful upload or a reconnect), the connection and
        /// maintenance flags are cleared before the refresh; leaving maintenance also brings back
        /// the initial-loading view. With Item1 true, it goes straight to OnRefreshViewImpl.
        /// </summary>
        public void OnRefreshView(object sender, Tuple<bool, string> e)
        {
            if (!e.Item1)
            {
                if (ServerMaintenance)
                {
                    InitialLoading = true;
                }

                HasConnectionError = false;
                ServerMaintenance = false;
            }

            OnRefreshViewImpl();
        }

        /// <summary>
        /// Recomputes IsLoggedIn as logged in and online, and copies the profile service's account
        /// and subscription flags. On logout it clears the selection and cancels downloads. Online
        /// starts the refresh timer; otherwise the running load is cancelled, the timer stopped and
        /// the find-original-tree panel closed. Every pass ends with LoadDataAsync, which makes its
        /// own login and connection check.
        /// </summary>
        public void OnRefreshViewImpl()
        {
            if (Dispatcher == null)
            {
                return;
            }

            _connectionManager = WorkItem.RootWorkItem.Services.Get<IConnectionManager>();
            // With no connection manager registered, the panel is treated as Offline.
            var isNetworkConnected = (_connectionManager != null ? _connectionManager.ConnectionState : ConnectionState.Offline);
            ConnectionState = isNetworkConnected;

            // Checked before IsLoggedIn is recomputed, so a panel that was logged out goes back to
            // the loading view for this pass.
            if (!IsLoggedIn)
            {
                InitialLoading = true;
            }

            IsLoggedIn = _cloudService.IsLoggedIn && isNetworkConnected == ConnectionState.Online;

            SubscriptionExpired = UserProfileService?.IsExpired ?? false;
            ClientOutOfDate = UserProfileService?.IsClientOutOfDate ?? false;
            ClientOutOfDateExplanationUrl = UserProfileService?.ClientOutOfDateDetailsUrl;
            IsGuestAccount = UserProfileService?.IsGuestAccount ?? false;
            IsTrialSubscription = UserProfileService?.IsTrialAccount ?? false;
            UserSubscriptionTitle = UserProfileService?.UserSubscriptionTitle ?? GlobalStrings.TreeVault_FreeUpperCase;

            if (!IsLoggedIn)
            {
                SelectedItem = null;

                if (_treeDownloadAggregatorService?.HasAnyDownloads ?? false)
                {
                    _treeDownloadAggregatorService.CancelAllDownloads();
                }
            }
            
            if (ConnectionState == ConnectionState.Online)
            {
	            StartRefreshTimerIfNeed();
            }
            else
            {
	            // Going offline cancels any running load and closes the find-original-tree panel
	            // after cancelling its loading.
	            _loadTreeCancellationToken?.Cancel();
	            StopRefreshTimerIfNeed();
	            if (TreeVaultTreeLink != null)
	            {
		            TreeVaultTreeLink.CancelLoading();
		            TreeVaultTreeLink.IsOpened = false;
		            TreeVaultTreeLink = null;
	            }

	            TVHeader = string.Empty;
			}
            LoadDataAsync();
        }

        /// <summary>
        /// Re-raises CanExecuteChanged for the Delete, Refresh and Restore commands. Off the UI
        /// thread it posts itself to the dispatcher and returns without waiting.
        /// </summary>
        public void RaiseCommand()
        {
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke((Action)RaiseCommand);
                return;
            }

            DeleteCommand.RaiseCanExecuteChanged();
            RefreshCommand.RaiseCanExecuteChanged();
            RestoreCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The confirmation window uses the first open form as owner, and declining returns false
        /// before any work is done. Each attempt cancels the open tree's file sync when that
        /// service is given, then deletes. An in-progress task shows a try-again dialog without
        /// Cancel, an HTTP client error counts as success with no dialog, and any other error shows
        /// the generic try-again dialog. The dialog's answer, read on the UI thread, decides
        /// whether to loop.
        /// </summary>
        private static async Task<bool> DeleteDocument(WorkItem workItem, ICloudSyncService cloudService, string documentId, bool needAskDeleteDialog, IFileSyncSmkCloudService fileSyncSmkCloudService, string documentName = null)
        {
            if (needAskDeleteDialog && new DeleteOnlineSnapshotWindow(Application.OpenForms[0].Handle, GlobalStrings.RemoveBackupTitle, GlobalStrings.RemoveBackupDescription).ShowDialog() != true)
            {
	            return false;
            }

            bool success = false;
            bool needRepeat;
            do
            {
                needRepeat = false;
                try
                {
                    if (fileSyncSmkCloudService != null)
                    {
                        await fileSyncSmkCloudService.Cancel();
                    }

                    await cloudService.Documents.DeleteDocument(documentId);
                    success = true;
                }
                catch (Exception ex)
                {
                    Func<bool> showErrorDialogFunc = () => workItem.Services.Get<IFTMMessageBoxService>().ShowWarningWithTryAgainDialog(
	                    GlobalStrings.TreeVaultOperationFailedTitle, 
	                    GlobalStrings.TreeVaultOperationFailedMessage);
                    if (ex.HasErrorCode(ErrorCode.SMK_TASK_IS_IN_PROGRESS_EXIT_EXCEPTION))
                    {
	                    showErrorDialogFunc = () => workItem.Services.Get<IFTMMessageBoxService>().ShowWarningWithTryAgainDialog(
		                    GlobalStrings.CannotDownloadFromTreeVault,
		                    GlobalStrings.DownloadFromTreeVaultFailedMessageReasonOtherProccess, 
		                    needCancelButton: false);
                    }
                    else if (ex is HttpApiException httpApiException && httpApiException.IsClientError())
                    {
                        success = true;
                        needRepeat = false;
                    }

                    if (!success)
                        needRepeat = UIInvoke(showErrorDialogFunc);
                }
            } while (needRepeat);

            return success;
        }

        /// <summary>
        /// Downloads a cloud document to a file the user chooses and returns that path. It returns
        /// an empty string when it stops early: download already running, dialog cancelled, not
        /// enough space, or an existing file not removed. File sync is suspended for the whole call
        /// and resumed in the outer finally, including on early returns.
        /// </summary>
        public async Task<string> RestoreExecute(string documentId, string documentName, WorkItem workItem, IDocumentCloudService docService, IDownloadProgress downloadProgress,
         CancellationToken cancellationToken, long documentSize = 0, bool withMedias = false)
		{
			IFileSyncSmkCloudService fileSyncSmkCloudService = workItem.RootWorkItem.Services.Get<IFileSyncSmkCloudService>();

            try
			{
                if(fileSyncSmkCloudService != null)
                    fileSyncSmkCloudService.SuspendSync();

                var downloadingService = workItem.RootWorkItem.Services.Get<ITreeDownloadAggregatorService>() ;

				if (downloadingService.IsDownloadingDocument(documentId))
				{
					return string.Empty;
				}

                (bool success, string filePath) = GetTreePath(documentName);

                if (!success)
                {
                    return string.Empty;
                }

				ulong availableDiskSpace = FTM.Shared.Utils.AvailableDiskSpace(Path.GetDirectoryName(filePath));
                // Example: a 500 MB tree on a disk with 400 MB free stops here. The default size
                // of 0 passes unless free space is also 0.
                if ((ulong)documentSize >= availableDiskSpace)
                {
                    CustomMessageBoxHelper
                        .CreateSimpleDialog(workItem.Services.Get<IFTMMessageBoxService>(),
                            GlobalStrings.ProductName, GlobalStrings.NotEnoughSpace)
                        .ShowDialog();

                    return string.Empty;
                }

				// An existing file at the target path is handed to the DeleteFtmFile topic along
				// with the media choice. If the file is still there afterwards, the restore stops
				// instead of overwriting it.
				if (File.Exists(filePath))
				{
					workItem.RootWorkItem.EventTopics["DeleteFtmFile"]?.Fire(fileSyncSmkCloudService, new Shared.EventArgs<(string FilePath, bool WithMedias)>((filePath, WithMedias: withMedias)), workItem.RootWorkItem);
				}
				if (File.Exists(filePath))
				{
                    return string.Empty;
				}
                // Only items owned by a NewBackupVM get the Downloading state and the command
                // refresh; other progress receivers are left untouched.
                if (downloadProgress is TreeItem2 { BackupManager: NewBackupVM backupManager } treeItem)
                {
                    treeItem.CloudSyncState = CloudItemSyncState.Downloading;
                    backupManager.RestoreCommand.RaiseCanExecuteChanged();
                    backupManager.CancelDownloadCommand.RaiseCanExecuteChanged();
                }

                bool restartDownload;
                // Each pass counts as one active download in the shared counter, and the finally
                // block undoes it even on failure. The download goes to a temporary file and media
                // folder and is then copied over the chosen path and media folder. Temporary
                // leftovers are deleted where possible, and errors while deleting them are
                // ignored.
                do
                {
                    restartDownload = false;
                    IncrementDownloadingCount(workItem);
                    try
                    {
                        
                        var tempSyncFilePath = FileUtils.CreateTempFile(Path.GetFileNameWithoutExtension(filePath), Path.GetExtension(filePath));
                        var tempSyncMediaDir = FileUtils.GetNextTempDir(true);

                        await downloadingService.CreateDownloadService(docService, tempSyncFilePath, tempSyncMediaDir,
                            downloadProgress, withMedias).DownloadAsync(true);

                        string newMediaDir = FileUtils.GetMediaDirectory(filePath);

                        File.Copy(tempSyncFilePath, filePath, true);

                        if (!string.IsNullOrEmpty(tempSyncMediaDir))
                            FTM.Shared.Utils.CopyFolder(tempSyncMediaDir, newMediaDir);
                        try
                        {
                            File.Delete(tempSyncFilePath);
                            if (!string.IsNullOrEmpty(tempSyncMediaDir))
                                Directory.Delete(tempSyncMediaDir, true);
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                    catch (Exception exception)
                    {
                        var messageBoxService = workItem.Services.Get<IFTMMessageBoxService>();

                        // Cancellation, whether direct or inside an AggregateException, ends
                        // without a dialog. Other errors pick one handler: size limit, a full
                        // SQLite disk, a SQLite database error sent as a report, a job already
                        // running, server unavailable with an optional explanation page, or a
                        // generic try-again. restartDownload becomes true only when the user
                        // chooses try again in the job-running or generic dialog.
                        if (!(exception is OperationCanceledException) &&
                            !(exception is AggregateException ae && ae.Flatten().InnerExceptions.Any(ie => ie is OperationCanceledException)))
                        {
                            if (exception.HasErrorCodeRecursive(ErrorCode.SMK_DATABASE_SIZE_EXCEEDS_LIMIT))
                            {
	                            UIInvoke(() =>
	                            {
		                            messageBoxService
			                            .ShowCannotRestoreTreeMediaNotSupportedDialog();
	                            });
                            }
                            else if (TryGetSqliteExceptionCode(exception, out SQLiteErrorCode errorCode) &&
								      errorCode == SQLiteErrorCode.Full)
                            {
	                            CustomMessageBoxHelper
		                            .CreateSimpleDialog(messageBoxService,
			                            GlobalStrings.ProductName, GlobalStrings.NotEnoughSpace)
		                            .ShowDialog();
                                restartDownload = false;
                            }
                            else if (exception is DownloadDatabaseException downloadDatabaseException && TryGetSqliteExceptionCode(downloadDatabaseException.InnerException, out SQLiteErrorCode sqliteErrorCode))
                            {
                                var jobId = downloadDatabaseException.JobId;
                                var cloudService = workItem.Services.Get<ICloudSyncService>();
                                TreeVaultDbExceptionHelper.HandleDownloadSendErrorReport(messageBoxService, cloudService,
                                    jobId, (int)sqliteErrorCode, downloadDatabaseException.InnerException.Message, null);
                            }
                            else if (exception is HttpApiException httpApiException && httpApiException.ErrorContent is Error error && error.Code == ErrorCode.SMK_SERVER_NOT_ALLOWED_EXCEPTION && error._Error?.Contains("JOB_IN_PROGRESS_ALREADY_EXISTS") == true)
                            {
                                restartDownload = UIInvoke(()
	                                =>
                                    messageBoxService.ShowWarningWithTryAgainDialog(GlobalStrings.CannotDownloadFromTreeVault,
			                            GlobalStrings.DownloadFromTreeVaultFailedMessageReasonOtherProccess));
                                
                            }
                            else if (exception is HttpApiException httpApiException2 && httpApiException2.IsServerUnavailableFromException())
                            {
                                if (Uri.TryCreate(
                                        (httpApiException2.ErrorContent as Error)
                                        ?.ExplanationURL, UriKind.Absolute, out Uri explanationUrl))
                                {
                                    httpApiException2.Process((msbox, btnIndex) =>
                                        {
                                            new TreeVaultAccountManager(explanationUrl, workItem.Services.Get<IConnectionManager>()).ShowDialog();
                                        }
                                    );
                                }
                                else
                                {
                                    httpApiException2.Process((msbox, btnIndex) => FTM.Shared.Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultAssistanceURL.AbsoluteUri));
                                }

                                restartDownload = false;
                            }
                            else
                            {
                                restartDownload =
                                    UIInvoke(() => messageBoxService.ShowWarningWithTryAgainDialog(
                                        GlobalStrings.CannotDownloadFromTreeVault,
                                        GlobalStrings.DownloadToTreeVaultFailedMessage,
                                        needCancelButton: false));
                            }
                        }
                    }
                    finally
                    {
	                    DecrementDownloadingCount(workItem);
                    }
                } while (restartDownload);

                // Returned even when the download failed or was cancelled; callers check whether
                // the file exists.
                return filePath;
            }
            finally
            {
	            fileSyncSmkCloudService?.ResumeSync();
            }
        }

        /// <summary>
        /// Searches an exception tree for a SQLiteException: first the exception itself, then each
        /// inner exception of an AggregateException, then InnerException. Example: an
        /// AggregateException holding an IOException whose InnerException is a SQLiteException with
        /// Full yields Full. When none is found, the code is Ok and the result is false.
        /// </summary>
        private static bool TryGetSqliteExceptionCode(Exception ex, out SQLiteErrorCode errorCode)
        {
	        if (ex is SQLiteException sqliteEx)
	        {
		        errorCode = sqliteEx.ResultCode;
		        return true;
	        }

	        if (ex is AggregateException ae)
	        {
		        foreach (var aeInner in ae.InnerExceptions)
		        {
			        if (TryGetSqliteExceptionCode(aeInner, out errorCode))
			        {
				        return true;
			        }
		        }
	        }
			
	        if (ex.InnerException != null)
	        {
		        return TryGetSqliteExceptionCode(ex.InnerException, out errorCode);
	        }

	        errorCode = SQLiteErrorCode.Ok;
	        return false;
        }

        /// <summary>
        /// Runs the action synchronously on the thread of the first open WinForms form; at least
        /// one form must be open.
        /// </summary>
        private static void UIInvoke(Action action)
        {
            Form form = Application.OpenForms[0];
            if (form.InvokeRequired)
            {
                form.Invoke(action);
            }
            else
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// Same as UIInvoke(Action), but returns the function's result, cast back from the object
        /// that Control.Invoke returns.
        /// </summary>
        private static T UIInvoke<T>(Func<T> func)
        {
            Form form = Application.OpenForms[0];
            return form.InvokeRequired ? (T)form.Invoke(func) : func.Invoke();
        }

		/// <summary>
		/// Refreshes the selected item and the open-button visibility after the recently-used file
		/// list changes.
		/// </summary>
		internal void MRUChanged()
		{
			SelectedItem?.RaisePropertyChanged();
			RaisePropertyChanged("SelectedItem");
			RaisePropertyChanged("OpenTreeButtonVisible");
		}

		#region Initialize / Deinitialize

		/// <summary>
		/// Wires the event handlers this view model depends on; DeinitializeServices undoes each
		/// subscription. The root work item's Added and Removed events allow the file-sync service
		/// to be swapped later.
		/// </summary>
		private void InitializeServices()
        {
            WorkItem.RootWorkItem.Services.Added += OnAddedService;
            WorkItem.RootWorkItem.Services.Removed += OnRemovedService;
            _cloudService = WorkItem.Services.Get<ICloudSyncService>();
            _smkCloudTreeUploadService = WorkItem.Services.Get<ISmkCloudTreeUploadService>();
            _connectionManager = WorkItem.Services.Get<IConnectionManager>();
            _fileSyncSmkCloudService = WorkItem.Services.Get<IFileSyncSmkCloudService>();
            if (_fileSyncSmkCloudService != null)
            {
                _fileSyncSmkCloudService.SyncFinished += OnSyncSmkCloudService_SyncFinished;
            }
            UserProfileService = _cloudService.GetUserProfileService();
            if (UserProfileService != null)
            {
                UserProfileService.IsMediaAllowedChanged += UserProfileServiceOnIsMediaAllowedChanged;
            }

            _cloudService.LoginStateChanged += CloudServiceOnLoginStateChanged;
            _cloudService.DocumentsChanged += CloudServiceOnDocumentsChanged;
            _smkCloudTreeUploadService.UploadFinished += OnCloudUploadFinished;
            _smkCloudTreeUploadService.UploadFailed += _smkCloudTreeUploadService_UploadFailed;
            _treeDownloadAggregatorService = WorkItem.Services.Get<ITreeDownloadAggregatorService>();
            if (_treeDownloadAggregatorService != null)
            {
	            _treeDownloadAggregatorService.DownloadStarted += TreeDownloadAggregatorServiceOnDownloadStarted;
	            _treeDownloadAggregatorService.DownloadFinished += TreeDownloadAggregatorServiceOnDownloadFinished;
            }
        }

        /// <summary>
        /// Each unhook is guarded by a null check, so services that were never found are skipped.
        /// </summary>
        private void DeinitializeServices()
        {
            if (WorkItem != null)
            {
                WorkItem.RootWorkItem.Services.Added -= OnAddedService;
                WorkItem.RootWorkItem.Services.Removed -= OnRemovedService;
            }
            if (_cloudService != null)
            {
                _cloudService.LoginStateChanged -= CloudServiceOnLoginStateChanged;

                _cloudService.DocumentsChanged -= CloudServiceOnDocumentsChanged;

                if (UserProfileService != null)
                {
                    UserProfileService.IsMediaAllowedChanged -= UserProfileServiceOnIsMediaAllowedChanged;
                }
            }
            if (_smkCloudTreeUploadService != null)
            {
                _smkCloudTreeUploadService.UploadFinished -= OnCloudUploadFinished;
                _smkCloudTreeUploadService.UploadFailed -= _smkCloudTreeUploadService_UploadFailed;
            }
            if (_fileSyncSmkCloudService != null)
            {
                _fileSyncSmkCloudService.SyncFinished -= OnSyncSmkCloudService_SyncFinished;
            }

            if (_treeDownloadAggregatorService != null)
            {
	            _treeDownloadAggregatorService.DownloadStarted -= TreeDownloadAggregatorServiceOnDownloadStarted;
	            _treeDownloadAggregatorService.DownloadFinished -= TreeDownloadAggregatorServiceOnDownloadFinished;
            }
        }

        /// <summary>
        /// When a new file-sync service is registered, the SyncFinished handler moves from the old
        /// instance to the new one.
        /// </summary>
        private void OnAddedService(object sender, DataEventArgs<object> dataEventArgs)
        {
            if (dataEventArgs.Data is IFileSyncSmkCloudService service)
            {
                if (_fileSyncSmkCloudService != null)
                {
                    _fileSyncSmkCloudService.SyncFinished -= OnSyncSmkCloudService_SyncFinished;
                }

                _fileSyncSmkCloudService = service;
                _fileSyncSmkCloudService.SyncFinished += OnSyncSmkCloudService_SyncFinished;
            }
		}
        
        /// <summary>
        /// Drops the tracked file-sync service when any such service is removed.
        /// </summary>
        private void OnRemovedService(object sender, DataEventArgs<object> dataEventArgs)
        {
            if (dataEventArgs.Data is IFileSyncSmkCloudService && _fileSyncSmkCloudService != null)
            {
                _fileSyncSmkCloudService.SyncFinished -= OnSyncSmkCloudService_SyncFinished;
                _fileSyncSmkCloudService = null;
            }
        }

        private void UserProfileServiceOnIsMediaAllowedChanged(object sender, bool? e)
        {
            RaisePropertyChanged("IsMediaAllowed");
        }

        /// <summary>
        /// Refreshes the status of the one item whose sync just finished instead of reloading the
        /// whole list.
        /// </summary>
        private async void OnSyncSmkCloudService_SyncFinished(Guid documentId)
        {
            string id = documentId.ToString();
            await UpdateDocumentByID(id);
        }

        private void OpenLaunchTreeVaultSettings()
        {
            WorkItem.Commands["LaunchTreeVaultSettings"].Execute();
        }

        /// <summary>
        /// Fetches the document's current model and passes it, with the dispatcher, to the matching
        /// item for its update. An unknown document or a missing item returns without change.
        /// Exceptions end the method without being rethrown, both the not-found sync error and all
        /// others.
        /// </summary>
        private async Task UpdateDocumentByID(string id)
        {
            try
            {
                IDocumentCloudService documentService = _cloudService.Documents.GetDocument(id);
                if (documentService != null)
                {
                    DocumentGetResponse documentStatus = await documentService.GetModel();
                    if (!(Items.FirstOrDefault((BaseTreeItem x) => x.DocumentID == id) is TreeItem treeItem))
                    {
                        return;
                    }

                    treeItem.Update(documentStatus, Dispatcher);
                }
            }
            catch (Exception ex)
            {
                if (ex.HasErrorCode(ErrorCode.SMK_SYNC_NOT_FOUND_BY_SYNCID))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Failed uploads are ignored. A successful upload calls OnRefreshView with Item1 false,
        /// which clears the error flags, on the first form's thread.
        /// </summary>
        private void OnCloudUploadFinished(bool isUploadSuccess)
        {
            if (isUploadSuccess)
            {
                if (Application.OpenForms[0]?.InvokeRequired == true)
                {
                    Application.OpenForms[0].Invoke(new Action(() =>
                    {
                        this.OnRefreshView(null, new Tuple<bool, string>(false, string.Empty));
                    }));
                }
                else
                {
	                this.OnRefreshView(null, new Tuple<bool, string>(false, string.Empty));
				}
            }
        }

		/// <summary>
		/// Any state other than Online cancels the load, drops all downloads, marks the panel
		/// logged out (which resets the emergency flow) and shows the loading view. Online goes
		/// through OnRefreshView with Item1 false, which clears old error flags before reloading.
		/// </summary>
		internal void OnConnectionStateChanged(Connectivity.ConnectionState newConnectionState)
		{
			if (newConnectionState != Connectivity.ConnectionState.Online)
			{
				_loadTreeCancellationToken?.Cancel();
				if (_treeDownloadAggregatorService.HasAnyDownloads)
				{
					_treeDownloadAggregatorService.DropAllDownloads();
				}

				ConnectionState = newConnectionState;
				IsLoggedIn = false;
				InitialLoading = true;
				TVHeader = string.Empty;
			}
			else
			{
				InitialLoading = true;
				this.OnRefreshView(null, new Tuple<bool, string>(false, string.Empty));
			}
		}

		/// <summary>
		/// Unlike OnRefreshViewImpl, IsLoggedIn here follows the cloud service alone, not the
		/// connection state. Offline cancels a running load; online starts one, which LoadDataAsync
		/// skips if a load is already running.
		/// </summary>
		internal void Load()
        {
            var isNetworkConnected = (_connectionManager != null
                ? _connectionManager.ConnectionState
                : Connectivity.ConnectionState.Offline);

            ConnectionState = isNetworkConnected;

            IsLoggedIn = _cloudService.IsLoggedIn;

            if (isNetworkConnected != Connectivity.ConnectionState.Online)
            {
                // cancel if we do not have a connection
                _loadTreeCancellationToken?.Cancel();
            }

            if (isNetworkConnected == Connectivity.ConnectionState.Online)
            {
                LoadDataAsync();
			}
        }

        internal void InitRefreshTimer()
        {
            _timer.Interval = new TimeSpan(0, 1, 0);
            _timer.Tick += ProcessRefreshTimerTick;
            _timer.IsEnabled = false;
        }

        /// <summary>
        /// Refreshes only when RefreshCommand is enabled and the selected tree is not downloading.
        /// A reload replaces every item in Items, including the one showing download progress.
        /// </summary>
        private void ProcessRefreshTimerTick(object sender, EventArgs e)
        {
	        if (RefreshCommand.CanExecute(null))
	        {
		        if (SelectedItem == null || ((TreeItem2)SelectedItem).CloudSyncState != CloudItemSyncState.Downloading)
		        {
					RefreshCommand.Execute(null);
				}
	        }
        }

        internal void StartRefreshTimerIfNeed()
        {
            if (!_timer.IsEnabled)
            {
                _timer.Start();
            }
        }

        internal void StopRefreshTimerIfNeed()
        {
            if (_timer.IsEnabled)
            {
                _timer.Stop();
            }
        }

        /// <summary>
        /// Must be called when the panel goes away. It removes the static settings handler, stops
        /// the timer and unhooks every service event.
        /// </summary>
        internal void Shutdown()
        {
            Settings.Default.PropertyChanged -= Default_PropertyChanged;
            StopRefreshTimerIfNeed();
            DeinitializeServices();
        }

        #endregion Initialize / Deinitialize

        #region Private methods

        /// <summary>
        /// Returns null when loading was cancelled, when the entry lacks a name or sync id, or when
        /// the item's Update throws; GenerateTreeItems drops these nulls. Each item gets the load's
        /// cancellation token, is marked if it is the open tree, and picks up any download already
        /// running for it.
        /// </summary>
        private TreeItem CreateSnapshotTask(DocumentGetResponse doc)
        {
	        if (_loadTreeCancellationToken.Token.IsCancellationRequested)
		        return null;

            var name = doc?.DocName;
            var syncId = doc?.SyncId;

            if (string.IsNullOrEmpty(name) ||
                string.IsNullOrEmpty(syncId))
            {
                return null;
            }

            TreeItem2 treeItem = new TreeItem2(this, WorkItem, _loadTreeCancellationToken.Token);
            try
            {
                treeItem.Update(doc, Dispatcher);
                CheckIsOpenDocument(treeItem);
                treeItem.DownloadService = _treeDownloadAggregatorService.GetDownloadingDocument(treeItem.DocumentID);

                return treeItem;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Runs only when logged in, online and no other load is running. The inner finally sets
        /// the error flags from the outcome before the outer handlers run. The outer finally
        /// releases the load guard and re-enables refresh whatever the outcome.
        /// </summary>
        private async void LoadDataAsync()
        {
            RaiseRefreshCommandCanExecuteChanged();
            if (_cloudService.IsLoggedIn && _connectionManager.ConnectionState == Connectivity.ConnectionState.Online && _loadTreeCancellationToken == null)
            {
                _loadTreeCancellationToken?.Cancel();
                _loadTreeCancellationToken = new CancellationTokenSource();

				var theToken = _loadTreeCancellationToken.Token;

                LoadingTrees = true;
                RaiseRefreshCommandCanExecuteChanged();

                try
                {
                    bool hasException = false;
                    bool notAllowedMedia = false;

                    try
                    {
	                    TreeItem[] items = await GenerateTreeItems(theToken);
	                    // Update UI
	                    ApplyItems(items);
	                    CheckIsOpenDocument();
	                    ServerMaintenance = false;
                    }
                    catch (UnsupportedMediaTypeException)
                    {
						// An unsupported-media response is swallowed here; the finally block then
						// reports it as a TreeVault connection error.
						notAllowedMedia = true;
                    }
                    catch (Exception)
                    {
	                    hasException = true;
	                    // Rethrown so the outer handlers can distinguish maintenance,
	                    // unavailable-server and out-of-date errors.
	                    throw;
                    }
                    finally
                    {
	                    if (_fileSyncSmkCloudService != null)
	                    {
		                    _fileSyncSmkCloudService.HasConnectionError = hasException;
	                    }
	                    HasConnectionError = hasException;
                        HasTreeVaultConnectionError = notAllowedMedia;
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (HttpApiException maintenanceException) when (maintenanceException.HasErrorCode(ErrorCode.SMK_OPERATION_POSTPONED_DUE_TO_SERVER_MAINTENANCE_EXCEPTION))
                {
                    Clear();
                    ServerMaintenance = true;
                    ServerMaintenanceExplanationUrl = (maintenanceException.ErrorContent as Error)?.ExplanationURL;
                    // The end time comes from the cancelTime query parameter of the explanation
                    // URL, parsed with the invariant culture. Without a valid URL or time, the
                    // description uses the text without a time.
                    if (Uri.TryCreate(ServerMaintenanceExplanationUrl, UriKind.Absolute, out var uri2) && DateTime.TryParse(uri2.ParseQueryString().Get(QueryKeyCancelTime), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result))
                    {
                        CancelServerMaintenanceTime = result;
                    }
                }
                catch (HttpApiException httpApiException) when (httpApiException.IsServerUnavailableError())
                {
                    Clear();
                    HasTreeVaultConnectionError = true;
                }
                catch (HttpApiException outOfDateException) when (outOfDateException.IsClientOutOfDateError())
                {
                    Clear();
                    // After the client is marked out of date, the profile service is asked to
                    // refresh its state in the background.
                    ClientOutOfDate = true;
                    ClientOutOfDateExplanationUrl = outOfDateException.ErrorContent?.ExplanationURL;
                    this.UpdateClientOutOfDateState();
                }
                catch (Exception ex4)
                {
                    Clear();
                    ex4.Process(ExceptionToUserMessageAdapter.DefaultLogService);
                }
                finally
                {
                    // Releasing the guard lets the next load start.
                    _loadTreeCancellationToken = null;
                    LoadingTrees = false;
                    InitialLoading = false;
                    RaiseRefreshCommandCanExecuteChanged();
                    // With no trees in the list, the emergency flow is reset to Default.
                    if (Items.Count == 0)
                    {
                        EmergencyTreeRestoreState = EmergencyTreeRestoreStates.Default;
                    }
                    RaisePropertyChanged("OpenTreeButtonVisible");
                }
            }
        }

        /// <summary>
        /// Fire-and-forget refresh of the profile's expiry state; any error is ignored.
        /// </summary>
        private async void UpdateClientOutOfDateState()
        {
            try
            {
                var v = UserProfileService;
                if (v != null)
                {
                    await v.UpdateIsExpired(default);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The list fetch uses the current cache age, and the cache age is then reset to the
        /// default for later calls.
        /// </summary>
        private async Task<TreeItem[]> GenerateTreeItems(CancellationToken token)
        {
	        IList<DocumentGetResponse> docs =
		        await _cloudService.Documents.GetListOfDocuments(TimeSpan.FromSeconds(_docsListCacheTimeIntervalMs),
			        token);

			_docsListCacheTimeIntervalMs = DocsListCacheTimeIntervalMs;

	        // Only documents whose database is already uploaded are listed. CreateSnapshotTask
	        // returns null for documents without a name or sync id, or for documents that fail to
	        // load; those are left out.
	        return docs.Where(d => d.DatabaseAlreadyUploaded).Select(CreateSnapshotTask).Where(item => item != null).ToArray();
		}

        /// <summary>
        /// Runs on the dispatcher so the bound collection changes on the UI thread. The previously
        /// selected TreeItem2 is cleared, then the first entry in source order becomes the
        /// selection. The sorted view may show a different entry first.
        /// </summary>
        private void ApplyItems(IEnumerable<TreeItem> items)
        {
            Dispatcher.Invoke(() =>
            {
                Items.Clear();
                foreach (var item in items)
                {
                    Items.Add(item);
                }

                if (SelectedItem is TreeItem2 treeItem2)
                    treeItem2.Clear();

                SelectedItem = Items.FirstOrDefault();
            });
        }

        /// <summary>
        /// Marks one freshly built item as the open tree when its id equals the open tree's sync
        /// id. A match first clears the flag on every item already in Items, so only one item stays
        /// marked. If reading the sync id throws, all flags in Items are cleared.
        /// </summary>
        private void CheckIsOpenDocument(BaseTreeItem item)
        {
            var journalProvider = DataManager?.NextDB?.TreeVaultJournalJournalProvider;
            if (journalProvider != null && item != null)
            {
                try
                {
	                Guid syncId = journalProvider.SyncId;
	                item.IsFtmOpenTree = item.DocumentID == syncId.ToString();

	                if (item.IsFtmOpenTree)
	                {
		                ResetBackupAutomatically();
		                item.IsFtmOpenTree = true;
	                }
                }
                catch
                {
	                ResetBackupAutomatically();
                }
            }
        }

        /// <summary>
        /// Recomputes the open-tree flag across Items: all flags are cleared, then the entry whose
        /// id matches the open tree's sync id is set. With no tree open, or when the sync id cannot
        /// be read, every flag stays cleared.
        /// </summary>
        private void CheckIsOpenDocument()
        {
            var journalProvider = DataManager?.NextDB?.TreeVaultJournalJournalProvider;
            if (journalProvider != null)
            {
                ResetBackupAutomatically();
                try
                {
                    var syncId = journalProvider.SyncId;
                    var currentItem = Items
                        .FirstOrDefault(x => x.DocumentID == syncId.ToString());       

                    if (currentItem != null)
                        currentItem.IsFtmOpenTree = true;
                }
                catch
                {
	                ResetBackupAutomatically();
                }
            }
            else
            {
	            ResetBackupAutomatically();
			}
        }

        private void ResetBackupAutomatically()
        {
            for (int index = 0; index < Items.Count; index++)
            {
                Items[index].IsFtmOpenTree = false;
            }
        }

        /// <summary>
        /// Empties the list on the UI thread and clears the selection, which also sets the
        /// not-found prompt to None.
        /// </summary>
        private void Clear()
        {
            Dispatcher.Invoke(() =>
            {
                Items.Clear();
            });

            SelectedItem = null;
        }

        /// <summary>
        /// Lowers the download counter kept in the root work item's state and shared by every
        /// download. With no stored value nothing changes, and any error reading or writing the
        /// state is ignored.
        /// </summary>
        private static void DecrementDownloadingCount(WorkItem workItem)
        {
            try
            {
                int? tmp = (int?)workItem.RootWorkItem.State["IsDownloadingCounter"];

                if (tmp != null)
                {
					// Count becomes 0 if last object finishes the operation 
                    workItem.RootWorkItem.State["IsDownloadingCounter"] = --tmp;
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// A missing value starts the count at 1. Example: two overlapping downloads raise it to 1
        /// and then 2, and the matching decrements bring it back to 0.
        /// </summary>
        private static void IncrementDownloadingCount(WorkItem workItem)
        {
            try
            {
                int? tmp = (int?)workItem.RootWorkItem.State["IsDownloadingCounter"];

                if (tmp != null)
                {
                    workItem.RootWorkItem.State["IsDownloadingCounter"] = ++tmp;
                }
                else
                {
                    workItem.RootWorkItem.State["IsDownloadingCounter"] = 1;
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Suggests the next free name for the document in the project folder, with the project
        /// extension, and shows it without the extension in a save dialog. Returns (false, null)
        /// unless the user confirms with OK.
        /// </summary>
        private static (bool Success, string FilePath) GetTreePath(string documentName)
        {
            using (SaveFileDialog fileDialog = new SaveFileDialog())
            {
                string filename = FTM.Shared.Utils.FindNextAvailableFileName(Settings.Default.ProjectFolder, documentName,
                    $".{Settings.Default.ProjectExtension}", allowZeroEnd: true);

                fileDialog.InitialDirectory = Settings.Default.ProjectFolder;
                fileDialog.FileName = FTM.Shared.FileUtils.GetFileNameWithoutExtension(filename) ?? string.Empty;
                fileDialog.Filter = GlobalStrings.SaveFileDialogImportExportTree;

                if (fileDialog.ShowDialog() != DialogResult.OK)
                {
	                return (false, null);
                }
                else
                {
					return (true, fileDialog.FileName);
				}
            }
        }

        private void AddOwner(System.Windows.Window window)
        {
            var windowInteropHelper = new WindowInteropHelper(window);
            windowInteropHelper.EnsureHandle();
            windowInteropHelper.Owner = Application.OpenForms[0].Handle;
        }

        private bool TreeItemCanExecute()
        {
            if (_processingExecute)
            {
                return false;
            }
            return SelectedItem != null && SelectedItem is TreeItem;
        }

        /// <summary>
        /// False while a delete or confirmed restore is running; otherwise true whenever something
        /// is selected.
        /// </summary>
        private bool RemoveCanExecute()
        {
            if (_processingExecute)
            {
                return false;
            }

            return SelectedItem != null;
        }

        private bool HasItemCanExecute(BaseTreeItem item)
        {
            if (_processingExecute)
            {
                return false;
            }

            return SelectedItem != null;
        }

		private bool HasItemCanExecute()
        {
			return SelectedItem != null;
        }

        /// <summary>
        /// Runs when the tree vault settings of the open tree change, so every item refreshes its
        /// bindings.
        /// </summary>
        private void OnTreeVaultChanged()
        {
            RaiseTreePropertyChanged();
        }

        private void RaiseTreePropertyChanged()
        {
            for (int index = 0; index < Items.Count; index++)
            {
                Items[index].RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Sorts the default collection view of Items by the selected filter's property name,
        /// descending unless IsAscending is set. It then reports the direction and filter to
        /// SortFilterEvent listeners and selects the first entry of Items. Only the view is sorted;
        /// Items keeps its own order.
        /// </summary>
        private void AddSortDescriptions()
        {
            if (_selectedFilter != null)
            {
                var dataView = CollectionViewSource.GetDefaultView(Items);
                dataView.SortDescriptions.Clear();
                ListSortDirection direction = ListSortDirection.Descending;
                if (IsAscending)
                {
                    direction = ListSortDirection.Ascending;
                }
                dataView.SortDescriptions.Add(new SortDescription(_selectedFilter.Filter, direction));

                SortFilterEvent?.Invoke(new Tuple<ListSortDirection, FilterItem>(direction, _selectedFilter));

                SelectedItem = Items.FirstOrDefault();
            }
        }

        /// <summary>
        /// Requests a zero-second cache age for the next list fetch; GenerateTreeItems restores the
        /// default afterwards.
        /// </summary>
        private void OnDocumentsCountChanged()
        {
	        _docsListCacheTimeIntervalMs = 0;
        }

		#endregion
		#endregion
	}

    #region Enums

    /// <summary>
    /// Steps of the emergency restore flow: Default, HardDiskCrashed (reason chosen), TreeView
    /// (choosing a tree) and TreeDownloading. A successful restore returns to Default; a download
    /// that leaves no file returns to TreeView.
    /// </summary>
    public enum EmergencyTreeRestoreStates
    {
        Default,
        TreeView,
        TreeDownloading,
        HardDiskCrashed
    }

    /// <summary>
    /// Steps of the prompt shown when the selected tree's local file is missing. None applies when
    /// the file is present or nothing is selected.
    /// </summary>
    public enum NotFoundStates
    {
	    None,
	    Step1,
	    Step2
    }

    #endregion
}
