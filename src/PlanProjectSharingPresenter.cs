/*
 * Drives the sharing (sync) panel for an open family tree file. It listens to event-broker topics
 * for database open and close, sync completion, connectivity and login changes. From connection,
 * login, validation and local/online change checks it works out one SyncUIStates value and pushes
 * it to the view through OnlineStateChanged. HandleDatabaseOpened must run first, because it fills
 * _syncService, _syncManager and _provider, which most other members read; HandleDatabaseClosed
 * clears _provider and HandleDatabaseClosing clears _syncState. Media transfer progress and
 * completion come from the composite sync manager and drive the media status text, the clickable
 * details link and the RefreshMedia event, while HandleSyncMediaErrors retries failed transfers.
 * The internal methods serve the view's buttons by running work-item commands, opening online
 * pages found through the locator service, or showing dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FTM.Shared.Services;
using Microsoft.Practices.CompositeUI.EventBroker;
using FTM.Shared;
using FTM.Sync.Manager;
using MyFamily.Shared.Interfaces;
using FTM.Data;
using WebServiceProxies;
using FTM.UI.PlanModule.Views;
using FTM.Sync.Shared;
using System.Windows.Forms;
using FTM.Connectivity;
using FTM.UI.Common;
using System.Security.Principal;
using FTM.UI.Common.Services;
using Microsoft.Practices.SmartClient.Library;
using Microsoft.Practices.CompositeUI;
using FTM.UI.Common.CustomMessageBoxes;
using System.IO;
using FTM.Data.DF.Sync.DataObjects;
using FTM.Services;
using MyFamily.Shared;
using FTM.UI.PlanModule.Properties;
using Settings = FTM.Shared.Settings;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Threading;

namespace FTM.UI.PlanModule
{
	/// <summary>
	/// Links an IPlanProjectSharingPanel view to the sync services. Several handlers test for
	/// PlanProjectSharingSharedPanel or PlanProjectSharingNotSharedPanel, so behaviour depends on
	/// which concrete panel is attached.
	/// </summary>
	public class PlanProjectSharingPresenter : Presenter<IPlanProjectSharingPanel>
	{
		#region private variables
		/// <summary>
		/// Every multiple of this remaining-download count raises RefreshMedia; for example, counts
		/// 300, 200 and 100 raise it and 250 does not.
		/// </summary>
		const int DownloadedMediaRefreshInterval = 100;
		/// <summary>
		/// Path taken from the FtmDatabaseOpened event and exposed read-only through
		/// CurrentFtmFile.
		/// </summary>
		string _currentFtmFile;
		ISyncService _syncService;
		SyncManager _syncManager;
		/// <summary>
		/// Last known sync state. It is null before a file opens, after HandleDatabaseClosing, or
		/// when the service reports none, and several handlers return early while it is null.
		/// </summary>
		FtmSyncState _syncState;
        /// <summary>
        /// Project entry read from the sync projects XML; DoIncrementalSyncDownload checks it
        /// against the online state.
        /// </summary>
        FtmSyncState _syncStateFromXml;
        /// <summary>
        /// Cached edit lock, reused by ValidateEditLockState for as long as Recheck succeeds for
        /// the current tree id and file path.
        /// </summary>
        SyncEditLockState _editLockState;
        /// <summary>
        /// Data manager for the open file. It is null when no file is open, which makes
        /// UpdateSyncState return early and HasLocalTreeChanged report false.
        /// </summary>
        DataManager _provider;
		/// <summary>
		/// Container that swaps between the shared and not-shared panels. It is set from outside
		/// and must be present before this presenter asks it to switch panels.
		/// </summary>
		internal IPlanProjectSummaryContainerControl SummaryContainer { get; set; }
		#endregion private variables

		#region events
		/// <summary>
		/// Published globally under RefreshMedia to ask subscribers to reload media after
		/// downloads.
		/// </summary>
		[EventPublication("RefreshMedia", PublicationScope.Global)]
		public event EventHandler SyncMediaRefreshNeeded;
		#endregion events

		#region properties


		/// <summary>
		/// Raised by DoIncrementalSyncDownload when validation has not reached Valid.
		/// HandleSyncOnlineChanged subscribes to the same topic, so this presenter receives its own
		/// broadcast.
		/// </summary>
		[EventPublication("SyncOnlineChanged", PublicationScope.Global)]
		public event System.EventHandler<EventArgs<FtmSyncState>> SyncOnlineChanged;
		/// <summary>
		/// False until HandleDatabaseOpened has obtained a sync manager.
		/// </summary>
		internal bool SyncIsInProgress { get { return _syncManager != null && _syncManager.SyncIsInProgress; } }
		internal bool IsSyncAvailable { get { return _syncManager == null ? false : _syncManager.IsSyncAvailable; } }
		/// <summary>
		/// Re-reads the manager's state on every access and stores it in _syncState, so two reads
		/// can differ. Without a manager it returns the last stored value.
		/// </summary>
		internal FtmSyncState CurrentSyncState { get {
				if (_syncManager == null) return _syncState;
				_syncState = _syncManager.GetCurrentState();
				// this conditional is hack till we get rid of the TreeModifiedDate property that the ATM maintains
				// we want the OnlineMatches property to be based on the generation number rather than the TreeModifiedDate
				var minValue = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				// A TreeModified equal to the UTC Unix epoch counts as unset, so the manager is
				// asked to fill in the online modification time before HasOnlineTreeChanged
				// compares against it.
				if (_syncState != null && _syncState.TreeModified == minValue) {
					_syncState = _syncManager.UpdateOnlineTreeModified(_syncState);
				}
				return _syncState;
			} }
		/// <summary>
		/// A non-null error makes CurrentSyncUIState report Error ahead of any change detection.
		/// </summary>
		internal Exception LastSyncError { get { return  _syncManager == null ? null : _syncManager.GetLastError(); } }
		#endregion properties
	
		#region public methods
		[Microsoft.Practices.CompositeUI.EventBroker.EventSubscription("SyncUIComplete", ThreadOption.UserInterface)]
		public void SyncCompleted(object sender, EventArgs<FtmSyncState> arguments)
		{
			// The not-shared panel has no online status to show, so completion is ignored there.
			if (this.View is PlanProjectSharingNotSharedPanel) {
				return;
			}
			
			// Only explicit uploads, explicit downloads and the initial upload refresh the status;
			// a null payload or any other task type leaves the view unchanged.
			if (arguments.Data != null && (arguments.Data.TaskType == SyncType.ExplicitUpload || arguments.Data.TaskType == SyncType.ExplicitDownload || arguments.Data.TaskType == SyncType.InitialUpload)) {
				UpdateSyncState(arguments.Data);
			}
		}

		[Microsoft.Practices.CompositeUI.EventBroker.EventSubscription("SyncOnlineChanged", ThreadOption.UserInterface)]
		public void HandleSyncOnlineChanged(object sender, EventArgs<FtmSyncState> arguments)
		{
			// Only the shared panel reacts to this topic.
			if (this.View is PlanProjectSharingSharedPanel)
			{
				var isvc = base.WorkItem.Services.Get<ISyncService>();
				// Reads the service state directly rather than through CurrentSyncState, so the
				// epoch TreeModified adjustment is not applied here.
				_syncState = isvc.GetCurrentState();

				if (_syncState != null)
				{
                    // Updates from the event's payload, not from the state just read;
                    // UpdateSyncState drops a null payload.
                    UpdateSyncState(arguments.Data);
					return;
				}
				else
				{
                    // No state means the tree is no longer linked online, so the container
                    // switches to the not-shared panel.
                    _syncState = null;
					SummaryContainer.ShowSyncNotSharedPanel();
				 }
			}
		}
        
		/// <summary>
		/// Stores the incoming state, reloads the XML project entry, then recomputes the UI state.
		/// The guards keep file-upload tasks and calls made while no file is open away from the
		/// view.
		/// </summary>
		private void UpdateSyncState(FtmSyncState state)
		{
			if (state == null) return;
			//no update for fileUpload
			if (state.TaskType == SyncType.FileUpload){return;}
			if (_provider == null) { return; }

			_syncState = state;
            _syncStateFromXml = GetSyncStateFromXml();
			
			View.OnlineStateChanged(DetermineSyncState());
		}

		[Microsoft.Practices.CompositeUI.EventBroker.EventSubscription("DatabaseHasChanged", ThreadOption.UserInterface)]
		public void HandleDatabaseHasChanged(object sender, EventArgs<DateTime> e)
		{
			// Reading CurrentSyncState also refreshes _syncState from the manager; with no state
			// there is nothing to show.
			if (CurrentSyncState == null) return;

			// DetermineSyncState runs on a pool thread because its change checks can reach the
			// database and the network. The continuation goes back to the captured UI
			// synchronization context and runs only when the task completed without a fault or
			// cancellation, so an exception leaves the view as it was.
			Task.Factory.
				StartNew(() => DetermineSyncState())
				.ContinueWith(t => View.OnlineStateChanged(t.Result), CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		/// Fetches a fresh edit lock when none is cached or Recheck fails. It warns with the
		/// machine and path of the newest copy when the lock says this copy is not the most recent
		/// version.
		/// </summary>
		private void ValidateEditLockState()
		{
            if (!Settings.Default.SyncIsValid)
            {
                // do nothing until they validate...
                return;
            }

            // The || short-circuits, so Recheck runs only on an existing lock. CurrentSyncState is
            // expected to be non-null here because its TreeId is read.
            if(_editLockState == null || !_editLockState.Recheck(CurrentSyncState.TreeId, FileUtils.FtmTreeDataFilePath))
			{
                // at this point a valid ftm tree is open, but we don't have a valid lock
                _editLockState = _syncService.GetEditLockState(CurrentSyncState.TreeId);

				
				if(_editLockState!= null && !_editLockState.IsMostRecentVersion)
				{
					MessageBox.Show(string.Format("It appears that a copy of this FTM tree has been edited elsewhere. Your tree may not sync properly or get corrupted if you proceed.\r\n\r\nMachine: {0}\r\nPath: {1}", _editLockState.MostRecenbtVersionMachine, _editLockState.MostRecentVersionFilePath), "Sync Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			} 
		}

        /// <summary>
        /// Claims the edit lock for this copy. Only when a lock exists and is marked not most
        /// recent does it record this file path and the given time and save the lock through the
        /// sync service.
        /// </summary>
        private void SetEditLockState(DateTime dt)
        {
            if (!Settings.Default.SyncIsValid)
            {
                // do nothing until they validate...
                return;
            }

            if (_editLockState!= null && !_editLockState.IsMostRecentVersion)
            {
                _editLockState.IsMostRecentVersion = true;
                _editLockState.MostRecentVersionFilePath = FileUtils.FtmTreeDataFilePath;
                _editLockState.MostRecentVersionDateTime = dt;

                _syncService.SetEditLockState(_editLockState);
            }
        }

        /// <summary>
        /// Compares the cached online tree attributes with the state's TreeModified and returns
        /// true only when the online DateModified is strictly later. A missing manager, a null
        /// state, a TreeId of 0 or less, a TreeModified before the Unix epoch, or missing
        /// attributes all give false.
        /// </summary>
        private bool HasOnlineTreeChanged(FtmSyncState syncState)
		{
			// Built without a DateTimeKind, unlike the UTC epoch in CurrentSyncState; DateTime
			// comparison ignores Kind and compares ticks only.
			DateTime minDate = new DateTime(1970, 1, 1);

			if (_syncManager != null && syncState != null && syncState.TreeId > 0 && syncState.TreeModified >= minDate) {
				var treeAttributes = _syncManager.GetTreeAttributesCached(syncState.TreeId);
				if (treeAttributes != null) {
					return treeAttributes.DateModified > syncState.TreeModified;
				}
			}
			return false;
		}

		/// <summary>
		/// Detects local edits not yet synced by comparing the database's latest version with the
		/// sync version manager's version.
		/// </summary>
		private bool HasLocalTreeChanged()
		{
			if (_provider != null && _provider.NextDB != null) {
                long treeVar = _provider.NextDB.GetLatestVersion();
                // Version - 1 < latest holds when latest is at least Version. For example, with
                // Version 10, latest 9 gives false and latest 10 gives true.
                return ((FTM.Data.NextDB.IDbManagersProvider)_provider.NextDB).SyncVersionManager.Version - 1 < (long)treeVar; 
			}
			return false;
		}

		/// <summary>
		/// Maps validation settings and change detection to a single UI state. While sync is not
		/// valid, only the validation state matters, and any validation value not listed below
		/// leaves InSync.
		/// </summary>
		private SyncUIStates CurrentSyncUIState { get {
				SyncUIStates state = SyncUIStates.InSync;
				if (!Settings.Default.SyncIsValid) {
					// StartValidate and Validating show progress; Inconsistent, SyncNeeded and
					// Error show a validation error.
					switch (Settings.Default.SyncValidateState) {
						case SyncValidateState.StartValidate:
						case SyncValidateState.Validating:
							state = SyncUIStates.IsValidating;
							break;
						case SyncValidateState.Inconsistent:
						case SyncValidateState.SyncNeeded:
						case SyncValidateState.Error:
							state = SyncUIStates.ValidateError;
							break;
					}
				} else {
					var atmChanged = HasOnlineTreeChanged(CurrentSyncState);
					// Local changes are checked only when a sync state exists.
					var ftmChanged = CurrentSyncState != null ? HasLocalTreeChanged() : false;

					// Order of precedence: a last sync error first, then changes on both sides,
					// then online-only, then local-only. For example, changes on both sides with a
					// pending error still give Error.
					if (LastSyncError != null) {
						state = SyncUIStates.Error;
					} else if (atmChanged && ftmChanged) {
						state = SyncUIStates.BothChanges;
					} else if (atmChanged) {
						state = SyncUIStates.AMTChanges;
					} else if (ftmChanged) {
						state = SyncUIStates.FTMChanges;
					}
				}
				return state;
			} 
		}

		/// <summary>
		/// Wires the presenter to the services for a newly opened file; most other members rely on
		/// the fields set here.
		/// </summary>
		[Microsoft.Practices.CompositeUI.EventBroker.EventSubscription("FtmDatabaseOpened", Thread = ThreadOption.UserInterface)]
		public void HandleDatabaseOpened(object sender, EventArgs<string> e)
		{
			_currentFtmFile = e.Data;
			// Taken from the root work item with the ensure-exists flag. The as-cast gives a null
			// _syncManager when the service is another implementation.
			_syncService = base.WorkItem.RootWorkItem.Services.Get<ISyncService>(true);
			_syncManager = _syncService as SyncManager;

			// Progress and completion handlers are attached only when the composite manager is
			// present and the shared panel is the view.
			var sman = (FTM.Sync.Composite.SyncManager)_syncManager;
			if (sman != null && View is PlanProjectSharingSharedPanel) {
				sman.SyncMediaUploadProgress += HandleSyncMediaUploadProgress;
				sman.SyncMediaDownloadProgress += HandleSyncMediaDownloadProgress;
				sman.AllSyncMediaCompleted += HandleAllSyncMediaItemsCompleted;
			}
			_provider = base.WorkItem.Services.Get<IDataService>(true) as DataManager;

            // Lets the view refresh its controls before the first state is pushed.
            View.UpdateUIComponentsState();

			// Reading CurrentSyncState also primes _syncState. HandleConnectivityChanged later
			// uses that field to tell whether a linked file is open.
			if (CurrentSyncState != null)
			{
				View.OnlineStateChanged(DetermineSyncState());
			}
		}

		[Microsoft.Practices.CompositeUI.EventBroker.EventSubscription("FtmDatabaseClosed", Thread = ThreadOption.UserInterface)]
		public void HandleDatabaseClosed(object sender, EventArgs e)
		{
			// With the provider cleared, UpdateSyncState does nothing and HasLocalTreeChanged
			// reports false until the next open.
			_provider = null;
		}

		private void HandleSyncMediaDownloadProgress(object sender, EventArgs<Tuple<int, int>> e)
		{
			// Item1 is treated as the remaining count; both items go to the view unchanged.
			View.UpdateMediaStatus(e.Data.Item1, e.Data.Item2);
			var remainingCount = e.Data.Item1;
			// A refresh is requested at every multiple of the interval, including when the count
			// reaches 0. For example, remaining 200 raises it and 199 does not, and only the
			// shared panel raises it.
			if (remainingCount % DownloadedMediaRefreshInterval == 0 && this.View is PlanProjectSharingSharedPanel) {
				SyncMediaRefreshNeeded.Raise(this);
			}
		}

		private void HandleSyncMediaUploadProgress(object sender, EventArgs<Tuple<int, int>> e)
		{
			View.UpdateMediaStatus(e.Data.Item1, e.Data.Item2);
		}

		/// <summary>
		/// Result of inspecting failed media: a transfer failure, a missing local file, or neither.
		/// </summary>
		public enum SyncMediaErrorStatus
		{
			NoConnection,
			FilesNotFound,
			NoErrors
		}

		/// <summary>
		/// Returns the status of the first failed item that has an upload or download error or is
		/// not found; other statuses are skipped. An exception while listing, such as from a null
		/// manager, gives NoErrors.
		/// </summary>
		private SyncMediaErrorStatus GetSyncMediaErrorStatus()
		{
			var syncMediaErrorStatus = SyncMediaErrorStatus.NoErrors;
			var sman = (FTM.Sync.Composite.SyncManager)_syncManager;
			try {
				// The loop stops at the first match, so when both kinds are present the order of
				// the failed list decides the result.
				foreach (var media in sman.GetFailedMedia()) {
					if (media.Status == MediaStatus.ErrorUploading || media.Status == MediaStatus.ErrorDownloading) {
						syncMediaErrorStatus = SyncMediaErrorStatus.NoConnection;
						break;
					} else if (media.Status == MediaStatus.NotFound) {
						syncMediaErrorStatus = SyncMediaErrorStatus.FilesNotFound;
						break;
					}
				}
			} catch {}

			return syncMediaErrorStatus;
		}


		/// <summary>
		/// Starts at true, so a missing connection manager or an exception while reading its state
		/// counts as connected.
		/// </summary>
		private bool ConnectionIsAlive()
		{
			bool connectionIsAlive = true;
			try
			{
				//Check connection state
				var conService = base.WorkItem.Services.Get<IConnectionManager>();
				connectionIsAlive = conService.ConnectionState == ConnectionState.Connected;
			}
			//Handling exception in cases where FTM is running offline
			catch (Exception) { }
			return connectionIsAlive;
		}

		/// <summary>
		/// Builds the final media status text after all transfers finish. It passes the text to the
		/// view with a flag saying whether the link is clickable.
		/// </summary>
		public void HandleAllSyncMediaItemsCompleted(object sender, EventArgs e)
		{
			var desc = GlobalStrings.TaskStatusComplete;
			var sman = (FTM.Sync.Composite.SyncManager)_syncManager;

			var syncMediaErrorStatus = GetSyncMediaErrorStatus();
			switch (syncMediaErrorStatus) {
				case SyncMediaErrorStatus.NoErrors:
					desc = GlobalStrings.TaskStatusComplete;
					break;
				case SyncMediaErrorStatus.NoConnection:
					// Uses the process-error text when the connection is up and the no-connection
					// text otherwise, both formatted with the number of failed items; an exception
					// keeps the completed text.
					var connectionIsAlive = ConnectionIsAlive();
					try {
						var failCount = sman.GetFailedMedia().Count;
						desc = string.Format(connectionIsAlive ? Resources.XMediaNotCompleteProcessError : Resources.XMediaNotCompleteNoConnection, failCount);
					} catch {}
					break;
				case SyncMediaErrorStatus.FilesNotFound:
					try {
						var failed = sman.GetFailedMedia();
						var failedNotFound = new List<MediaEntity>();
                        var removeMediaItems = new List<int>();
						// A not-found item whose media record still exists in the open file is
						// reported as missing; one whose record is gone is removed from the
						// manager's queue instead. For example, three not-found items with one
						// deleted record give two reported and one removed.
						foreach (var media in failed) {
							if (media.Status == MediaStatus.NotFound) {
                                // Reads FtmMediaId.Value and the provider's media manager. An
                                // exception here is swallowed by the catch, which also skips
                                // RemoveMediaItems and keeps the completed text.
                                if (((Manager2<MediaID, IMedia, MediaData>)_provider.Media).Get((MediaID)(int)media.FtmMediaId.Value) != null)
                                {
                                    failedNotFound.Add(media);
                                }
                                else
                                {
                                    removeMediaItems.Add((int)media.FtmMediaId.Value);
                                }
							}
						}
                        sman.RemoveMediaItems(removeMediaItems);
                        // When every not-found item had lost its record, the text stays
                        // TaskStatusComplete while the link flag below is still true.
                        desc = failedNotFound.Count > 0 ? string.Format(Resources.XMediaNotCompleteMissingFiles, failedNotFound.Count) : desc;
					} catch {}
					break;
				default:
					break;
			}

			// Any failure makes the link clickable, so HandleSyncMediaErrors can retry it.
			View.UpdateMediaDetailsLink(desc, syncMediaErrorStatus != SyncMediaErrorStatus.NoErrors);

			// Asks for one media reload at the end, so items finished since the last interval
			// multiple are shown.
			if (SyncMediaRefreshNeeded != null) SyncMediaRefreshNeeded(this, EventArgs.Empty);
		}		

		[Microsoft.Practices.CompositeUI.EventBroker.EventSubscription("FtmDatabaseClosing", Thread = ThreadOption.UserInterface)]
		public void HandleDatabaseClosing(object sender, EventArgs e)
		{
			// With the state cleared, HandleConnectivityChanged ignores changes until a file is
			// opened again.
			_syncState = null;
			if (View is PlanProjectSharingSharedPanel) {
				(View as PlanProjectSharingSharedPanel).HideMediaStatus();
			}
		}


		/// <summary>
		/// Reads the proxy's static login flag on each access.
		/// </summary>
		public bool IsLoggedIn { get { return WebServiceProxies.FTMSecurity.IsLoggedIn; } }

        public void Deactivating()
        {
        }
        public void Activating()
        {
        }

		[Microsoft.Practices.CompositeUI.EventBroker.EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
		public void OnProgramSettingsChanged(object sender, EventArgs<FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged> e)
		{
			// Passes the set of changed settings to the view unchanged.
			View.PreferencesChanged(e.Data);
		}
		#endregion public methods

		#region internal methods
		internal string CurrentFtmFile { get { return _currentFtmFile; }}

		/// <summary>
		/// Offline checks come first. No connection gives FtmOffline when the OS still reports a
		/// network and NetworkOffline when it does not. With a sync manager present and no user
		/// logged in, the result is LoggedOut. A null manager fails the is-check and falls through
		/// to CurrentSyncUIState.
		/// </summary>
		private SyncUIStates DetermineSyncState()
		{
			if (!ConnectionIsAlive()) {
				return NetworkInterface.GetIsNetworkAvailable() ? SyncUIStates.FtmOffline : SyncUIStates.NetworkOffline;
			} else if (_syncManager is ISyncService && !WebServiceProxies.FTMSecurity.IsLoggedIn) {
				return SyncUIStates.LoggedOut;
			}
			return CurrentSyncUIState;
		}

		[Microsoft.Practices.CompositeUI.EventBroker.EventSubscription("ConnectivityChanged", ThreadOption.UserInterface)]
		public void HandleConnectivityChanged(object sender, ConnectionStateChangedEventArgs e)
		{
			// A null state means no linked file is open, so connectivity changes are not shown.
			if (_syncState == null) { return; }
			View.OnlineStateChanged(DetermineSyncState());
		}
        /// <summary>
        /// handle logging in/out behavior.  enable/disable elements accordingly
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		[EventSubscription("UserLoggedIn", ThreadOption.UserInterface)]
		public void HandleUserLoggedIn(object sender, EventArgs<bool> e)
		{
			// Recomputes the state on both login and logout; the event's flag is not read.
			View.OnlineStateChanged(DetermineSyncState());
		}

		/// <summary>
		/// Returns false when no data service is registered.
		/// </summary>
		internal bool IsReadOnly()
		{
			bool isReadOnly = false;
			var dataService = base.WorkItem.Services.Get<IDataService>();
			if (dataService != null) {
				isReadOnly = dataService.IsReadOnly;
			}
			return isReadOnly;
		}
        
        internal bool IsPrivatized()
		{
			bool isPrivatized = false;
			var dataService = base.WorkItem.Services.Get<IDataService>() ;
            if (dataService != null)
            {
                // Reads the privatized flag through the managers provider of the data manager's
                // NextDB; this needs the service to be a DataManager.
                isPrivatized = ((FTM.Data.NextDB.IDbManagersProvider)((DataManager)dataService).NextDB).IsPrivitized;
            }
			return isPrivatized;
		}

		/// <summary>
		/// Lets the view ask for a fresh state on demand.
		/// </summary>
		internal void CheckOnlieStateChanged()
		{
			View.OnlineStateChanged(DetermineSyncState());
		}

		internal void LaunchFileStatisticsDialog()
		{
			// Runs a command on the root work item, so the dialog itself is handled outside this
			// presenter.
			base.WorkItem.RootWorkItem.Commands["LaunchFileStatisticsDialog"].Execute();
		}

		/// <summary>
		/// A tree id above 0 means the file is already linked, so the shared panel is shown instead
		/// of running the initial upload command.
		/// </summary>
		internal void DoInitialSyncToVeldania()
		{
			var syncState = _syncManager.GetCurrentState();
			if (syncState != null && syncState.TreeId > 0) {
				SummaryContainer.ShowSyncSharedPanel();
			} else {
				base.WorkItem.RootWorkItem.Commands["InitialSyncToAncestry"].Execute();
			}
		}

		internal void DoIncrementalSyncDownload()
		{
			// Every branch below falls through to the final line, which restores the default
			// cursor.
			View.ChangeCursor(Cursors.WaitCursor);
			// We want to purposefully bypass the cached version and check the online state to ensure nothing changed
			var syncManager = (SyncManager)base.WorkItem.Services.Get<ISyncService>();
			// The online answer replaces _syncState, so the null check below sees whether the
			// server knows this tree.
			_syncState = syncManager.GetOnlineState();

            // First get the sync state object from the xml file
            _syncStateFromXml = GetSyncStateFromXml();
            var minValue = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // if we don't get a sync state or it's null and the xmlstate is not null, then display a critical error since this obviously isn't normal
            if (_syncState == null && _syncStateFromXml != null)
            {
                // Starts true, so the generic warning is shown unless the specific
                // failed-initial-upload case below is matched.
                var suppressCriticalError = true;
                // this condition indicates that the upload never got off the ground...
                if (_syncStateFromXml.IsSyncing && _syncStateFromXml.TaskType == SyncType.InitialUpload && string.IsNullOrEmpty(_syncStateFromXml.DownloadFile) && _syncStateFromXml.SyncEnd == minValue && _syncStateFromXml.State == 5)
                {
                    suppressCriticalError = false;
                    // we need to ask to delete the ftm tree....
                    if (MessageBox.Show(GlobalStrings.ACriticalErrorOccurredDuringTheInitialUploadOfYourFileToAncestry, GlobalStrings.SyncError, MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
                    {
                        // Deletes the local database file and removes the project entry from the
                        // sync projects list; the using block disposes SyncProjects.
                        syncManager.DeleteDatabase(FileUtils.FtmTreeDataFilePath, _syncStateFromXml, true);
                        using (var syncProjects = new SyncProjects(false, false))
                        {
                            syncProjects.RemoveProject(_syncStateFromXml);
                        }
                        MessageBox.Show(GlobalStrings.SuccessYouWillNeedToReStartFTM, GlobalStrings.SyncError, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }

                // Both paths of this branch set the restart-needed state before any warning is
                // shown.
                View.OnlineStateChanged(SyncUIStates.ErrorRestartNeeded);
                if (suppressCriticalError == true)
                {
                    MessageBox.Show(GlobalStrings.ThereWasAnErrorWhilePreparingToSyncYourTree, GlobalStrings.SyncError, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            else
            {
                // An invalid validation state is broadcast to SyncOnlineChanged subscribers, then
                // the invalid-sync dialog command runs.
                if (Settings.Default.SyncValidateState != SyncValidateState.Valid)
                {
                    SyncOnlineChanged.Raise(this, new EventArgs<FtmSyncState>(_syncState));
                    base.WorkItem.Commands["ShowSyncIsInvalidDialog"].Execute();
                }
                else if (CurrentSyncUIState == SyncUIStates.InSync)
                {
                    // CurrentSyncUIState reads CurrentSyncState, which again replaces _syncState
                    // with the manager's current state.
                    MessageBox.Show(GlobalStrings.TreesAreInSync + ".", GlobalStrings.TreesAreInSync);
                }
                else
                {
                    // Any detected change or error starts the incremental download command.
                    base.WorkItem.Commands["IncrementalSyncDown"].Execute();
                }
            }
            View.ChangeCursor(Cursors.Default);
		}

        /// <summary>
        /// Looks up this file's project id in the sync projects XML. It returns null when no
        /// DataManager is registered, and FindProject decides what an unknown id gives.
        /// </summary>
        internal FtmSyncState GetSyncStateFromXml()
        {
            var dataService = base.WorkItem.Services.Get<IDataService>() as DataManager;
            if (dataService == null) return null;
            
            // get the sync state from the xml file...
            var projectId = dataService.Settings.ProjectID;

            return new SyncProjects(false, false).FindProject(projectId);
        }

		/// <summary>
		/// Checks availability first, then validity. Only a valid sync creates the options
		/// controller work item, which is run and then terminated within this call.
		/// </summary>
		internal void ShowSyncOptions()
		{
			if (!_syncManager.IsSyncAvailable) {
				MessageBox.Show(Settings.Default.SyncNotAvailableMessage, GlobalStrings.TreeSyncNotAvailable, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			if (!Settings.Default.SyncIsValid) {
				ShowSyncIsInvalid();
			} else {
				var wi = (WorkItem)base.WorkItem.WorkItems.AddNew<ControlledWorkItem<SyncOptionsController>>();
				wi.Run();
				wi.Terminate();
			}
		}

		/// <summary>
		/// Uses the same availability guard as ShowSyncOptions but does not check validity before
		/// running the unlink command.
		/// </summary>
		internal void ShowUnlinkTreeDialog()
		{
			if (!_syncManager.IsSyncAvailable) {
				MessageBox.Show(Settings.Default.SyncNotAvailableMessage, GlobalStrings.TreeSyncNotAvailable, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			base.WorkItem.Commands["UnlinkTrees"].Execute();
		}

		internal void ShowSyncIsInvalid()
		{
			base.WorkItem.Commands["ShowSyncIsInvalidDialog"].Execute();
		}

		/// <summary>
		/// Opens the online tree page in the system browser. If the locator gives no address and
		/// the user is logged out, it shows the login dialog and tries the lookup once more. A
		/// logged-in user with no address sees nothing happen.
		/// </summary>
		internal void NavigateToOnlineTree()
		{
			if (base.WorkItem.Services.Get<IConnectionManager>().ConnectionState == ConnectionState.Connected) {
				var locatorService = base.WorkItem.RootWorkItem.Services.Get<ILocatorService>(true);
				var syncState = _syncManager.GetCurrentState();
				if (syncState != null) {
					// The tree id is passed as its BitConverter bytes, so the byte order follows
					// the machine's endianness.
					var endpoint = locatorService.GetEndpoint(Location.Tree, BitConverter.GetBytes(syncState.TreeId));
					if (endpoint != null && !string.IsNullOrEmpty(endpoint.Location)) {
						FTM.Shared.Utils.OpenUrlInBrowser(endpoint.Location);
					} else {
						if (!WebServiceProxies.FTMSecurity.IsLoggedIn) {
							WebServiceProxies.FTMSecurity.EnableLoginDialog();
							if (WebServiceProxies.FTMSecurity.Login(false)) {
								endpoint = locatorService.GetEndpoint(Location.Tree, BitConverter.GetBytes(syncState.TreeId));
								if (!string.IsNullOrEmpty(endpoint?.Location)) {
									FTM.Shared.Utils.OpenUrlInBrowser(endpoint.Location);
								}
							}
						}
					}
				}
			} else {
				AncestryCustomMessageBoxHelper.ShowNoNetworkAlert((IMessageBoxService)base.WorkItem.Services.Get<IFTMMessageBoxService>());
			}
		}

		internal void NavigateToTreePrivacy()
		{
			if (base.WorkItem.Services.Get<IConnectionManager>().ConnectionState == ConnectionState.Connected) {
				var locatorService = base.WorkItem.RootWorkItem.Services.Get<ILocatorService>(true);
				// Needs a current sync state, since its TreeId is read directly.
				var endpoint = locatorService.GetEndpoint(Location.TreePrivacy, BitConverter.GetBytes(_syncManager.GetCurrentState().TreeId));
				if (endpoint != null && !string.IsNullOrEmpty(endpoint.Location)) {
					// The privacy page opens in the in-app ModalBrowserDialog rather than the
					// system browser.
					var browser = new ModalBrowserDialog();
					browser.Location = endpoint.Location;
					browser.ShowDialog();
				}
			} else {
				AncestryCustomMessageBoxHelper.ShowNoNetworkAlert((IMessageBoxService)base.WorkItem.Services.Get<IFTMMessageBoxService>());
			}
		}

		internal void NavigateToAboutSyncPage()
		{
			if (base.WorkItem.Services.Get<IConnectionManager>().ConnectionState == ConnectionState.Connected) {
				var locatorService = base.WorkItem.RootWorkItem.Services.Get<ILocatorService>(true);
				// This page needs no tree id, so null is passed as the key.
				var endpoint = locatorService.GetEndpoint(Location.LearnMoreSync, null);
				if (endpoint != null && !string.IsNullOrEmpty(endpoint.Location)) {
					FTM.Shared.Utils.OpenUrlInBrowser(endpoint.Location);
				}
			} else {
				AncestryCustomMessageBoxHelper.ShowNoNetworkAlert((IMessageBoxService)base.WorkItem.Services.Get<IFTMMessageBoxService>());
			}
		}

        internal DateTime GetLastFtmChange()
        {
            // Needs an open file; _provider is null after HandleDatabaseClosed.
            return _provider.NextDB.GetLatestChange();
        }

        /// <summary>
        /// Returns a flag, not a date: whether the online tree changed after the state's
        /// TreeModified.
        /// </summary>
        internal  bool GetLastAtmChange(FtmSyncState syncState)
        {
            return (HasOnlineTreeChanged(syncState));
        }
        internal  DateTime? GetOnlineTreeModificationDate(FtmSyncState syncState)
        {
            if (_syncManager == null) return null;
            // Passes false to GetTreeAttributes, while GetOnlineTreeName uses the default. The
            // result is null when there is no manager or no attributes.
            var attrs = _syncManager.GetTreeAttributes(syncState.TreeId, false);
            return attrs?.DateModified;
        }

        internal string GetOnlineTreeName(FtmSyncState syncState)
        {
            var attrs = _syncManager?.GetTreeAttributes(syncState.TreeId);
            return attrs?.Name;
        }

		internal void ShowInviteManager()
		{
			if (base.WorkItem.Services.Get<IConnectionManager>().ConnectionState == ConnectionState.Connected) {
				// A null manager, a null state or a tree id of 0 all become 0 through
				// GetValueOrDefault, so nothing opens for an unlinked file.
				if ((_syncManager?.GetCurrentState()?.TreeId).GetValueOrDefault() != 0)
				{
					var locatorService = base.WorkItem.RootWorkItem.Services.Get<ILocatorService>(true);
					var endpoint = locatorService.GetEndpoint(Location.TreeInvite, BitConverter.GetBytes(_syncManager.GetCurrentState().TreeId));
					if (endpoint != null && !string.IsNullOrEmpty(endpoint.Location)) {
						FTM.Shared.Utils.OpenUrlInBrowser(endpoint.Location);
						// The invite panel is refreshed from cached attributes right after the
						// page opens.
						View.UpdateInvitePanel(GetInvitees());
					}
				}
			} else {
				AncestryCustomMessageBoxHelper.ShowNoNetworkAlert((IMessageBoxService)base.WorkItem.Services.Get<IFTMMessageBoxService>());
			}
		}

		/// <summary>
		/// Copies the invitees into a new list. It returns an empty list when there is no state, no
		/// login, no attributes or an exception.
		/// </summary>
		internal List<TreeInvitee> GetInvitees()
		{
			var invitees = new List<TreeInvitee>();
			if (_syncState != null) {
				try {
					if (WebServiceProxies.FTMSecurity.IsLoggedIn) {
						var ma = _syncManager.GetTreeAttributesCached(_syncState.TreeId);
						if (ma != null && ma.Invitees != null) {
							invitees = new List<TreeInvitee>(ma.Invitees);
						}
					}
				} catch (Exception) { }
			}
			return invitees;
		}

		/// <summary>
		/// Responds to the clickable media link. It makes sure the composite manager has transfer
		/// and locator services, then offers a retry for transfer failures or resolves missing
		/// files.
		/// </summary>
		public void HandleSyncMediaErrors()
		{
			// ensure the manager has the tree id, if so, the services are set, otherwise not...
			var sman = (FTM.Sync.Composite.SyncManager)_syncManager;
			if (sman.TransferService == null) sman.TransferService = base.WorkItem.Services.Get<ITransferService>(true);
			if (sman.LocatorService == null) sman.LocatorService = base.WorkItem.Services.Get<ILocatorService>(true);

			var syncMediaErrorStatus = GetSyncMediaErrorStatus();
			switch (syncMediaErrorStatus) {
				case SyncMediaErrorStatus.NoErrors:
					break;
				case SyncMediaErrorStatus.NoConnection:
					DialogResult result;
					// The message depends on connectivity. Retry hides the media status and
					// resubmits every failed item; Cancel leaves them as they are.
					if (ConnectionIsAlive()) {
						result = MessageBox.Show(FTMApplicationContext.Instance.MainForm, Resources.ProcessErrorMessage, Resources.ProcessErrorCaption, MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation);
					} else {
						result = MessageBox.Show(FTMApplicationContext.Instance.MainForm, Resources.NoConnectionToInternetMessage, Resources.NoConnectionCaption, MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation);
					}
					if (result == DialogResult.Retry) {
						try {
							if (this.View is PlanProjectSharingSharedPanel) {
								(this.View as PlanProjectSharingSharedPanel).HideMediaStatus();
							}
							sman.RetryMediaItems(sman.GetFailedMedia());
						} catch {}
					}
					break;
				case SyncMediaErrorStatus.FilesNotFound:
					try {
						var missingPaths = new List<string>();
						var notFound = new List<MediaEntity>();
						IList<MediaEntity> retryItems = new List<MediaEntity>();
						// Each not-found item is either pointed at a file that its media record
						// names and that exists on disk, then queued for retry, or listed as
						// missing.
						foreach (var media in sman.GetFailedMedia()) {
							if (media.Status == MediaStatus.NotFound) {
                                bool hasLinkedMedia = true;
                                
                                // Only items with a positive local media id and no download URL
                                // are repointed. For example, a record whose Filename differs from
                                // media.Path (case ignored) and exists on disk replaces the path.
                                if(media.FtmMediaId > 0 && string.IsNullOrEmpty(media.DownloadUrl)){
                                   var item = ((Manager2<MediaID, IMedia, MediaData>)_provider.Media).Get((MediaID)(int)media.FtmMediaId.Value);                                
                                    if (item != null && !string.IsNullOrEmpty(item.Filename) && !item.Filename.Equals(media.Path, StringComparison.InvariantCultureIgnoreCase) && File.Exists(item.Filename))                                   
                                    {
                                        hasLinkedMedia = false;
                                        media.Path = item.Filename;
                                        retryItems.Add(media);                                
                                    }
                                }
                                
                                if(hasLinkedMedia)
                                {
								    missingPaths.Add(media.Path);
								    notFound.Add(media);
                                }
							}
						}
                    
						// With nothing missing the status is hidden; repointed items are still
						// retried below.
						if (missingPaths.Count == 0) {
							if (this.View is PlanProjectSharingSharedPanel) {
								(this.View as PlanProjectSharingSharedPanel).HideMediaStatus();
							}
						} else {
							using (SyncMediaNotFoundDialog SyncMediaNotFoundDlg = new SyncMediaNotFoundDialog(this.WorkItem)) {
								SyncMediaNotFoundDlg.MissingMedia = missingPaths;
								// On Retry, the two conditions together requeue every listed item
								// whose status is not Removed, whether or not its file now exists.
								if (SyncMediaNotFoundDlg.ShowDialog() == DialogResult.Retry) {
									if (this.View is PlanProjectSharingSharedPanel) {
										(this.View as PlanProjectSharingSharedPanel).HideMediaStatus();
									}
									foreach (var media in notFound) {
										if (media.Status == MediaStatus.NotFound && File.Exists(media.Path)) {
											retryItems.Add(media);
										} else if (media.Status != MediaStatus.Removed) {
											retryItems.Add(media);
										}
									}
								}
							}
						}

						// Repointed items and items chosen in the dialog go out together in one
						// retry call.
						if (retryItems.Count > 0) {
							sman.RetryMediaItems(retryItems);
						}
					} catch {}
					break;
			}
		}


		internal void Logout()
		{
			base.WorkItem.Commands["Logout"].Execute();
		}
		#endregion internal methods

		#region Overrides
		/// <summary>
		/// Subscribes to the working sync service so the sync button is disabled while a sync runs;
		/// OnTearingDown removes the same handlers.
		/// </summary>
		public override void OnBuiltUp(string id)
		{
			var ivc = base.WorkItem.Services.Get<IWorkingSyncService>(true);
			if (ivc != null) {
				ivc.OnSyncBegin += new Action(WorkingSyncService_OnSyncBegin);
				ivc.OnSyncEnd += new Action(WorkingSyncService_OnSyncEnd);
			}
		}

		public override void OnTearingDown()
		{
			var ivc = base.WorkItem.Services.Get<IWorkingSyncService>(true);
			if (ivc != null) {
				// A new delegate for the same method and target compares equal, so this removes
				// the handler added in OnBuiltUp.
				ivc.OnSyncBegin -= new Action(WorkingSyncService_OnSyncBegin);
				ivc.OnSyncEnd -= new Action(WorkingSyncService_OnSyncEnd);
			}
		}

		private DateTime _syncStarted = DateTime.UtcNow;

		private void WorkingSyncService_OnSyncBegin()
		{
			// True disables the button until the sync ends.
			View.DisableSyncButton(true);
		}

		private void WorkingSyncService_OnSyncEnd()
		{
			View.DisableSyncButton(false);
		}
		#endregion Overrides
	}
}
