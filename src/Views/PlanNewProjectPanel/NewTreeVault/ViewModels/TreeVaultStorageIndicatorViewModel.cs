/*
 * A view model for a cloud storage indicator that shows how much of the account's storage is used
 * and whether an upgrade should be offered. The constructor subscribes to connection, login,
 * document-deletion, sync-finished and service registration events. Login changes, finished syncs,
 * deleted documents and a newly added file sync service all lead to UpdateStorageIndicatorUsage,
 * which refetches sizes from the user profile service when logged in. UpdateUsage turns kilobyte
 * figures into gigabytes and a used fraction, and the setters re-raise change notifications for
 * the derived UsageText and IsStorageAboutToFullAndCanBeUpgrade. Dispose removes the
 * subscriptions.
 */
using System;
using System.Threading;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Utility;
using FTM.Connectivity;
using FTM.Shared;
using FTM.Shared.ViewModels;
using Microsoft.Practices.CompositeUI.EventBroker;
using Sync.SMK;
using Sync.SMK.FTMCloud.Model;
using Sync.SMK.Services.GeneralClient;
using Sync.SMK.Utils;
using static FTM.Shared.GlobalStrings;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault.ViewModels
{
    public sealed class TreeVaultStorageIndicatorViewModel : ViewModelBase, IDisposable
    {
        #region consts

        /// <summary>
        /// Its root supplies the connection manager and service registration events, and its
        /// command collection supplies the storage plan action.
        /// </summary>
        private readonly WorkItem _workItem;

        #endregion

        #region fields

        private ICloudSyncService _cloudService;
        private IConnectionManager _connectionManager;
        private IDocumentsCloudService _documentsService;
        private IFileSyncSmkCloudService _fileSyncSmkCloudService;
        /// <summary>
        /// Capacity in GB: 0 before the first fetch, at least 0.01 once UpdateUsage has set it.
        /// </summary>
        private double _storageCapacity;
        /// <summary>
        /// Used storage in GB, rounded down to two decimals.
        /// </summary>
        private double _usage;

        #endregion

        public TreeVaultStorageIndicatorViewModel(WorkItem workItem)
        {
            _workItem = workItem;

            // This must run before the online check below, because it is what assigns
            // _connectionManager and _cloudService.
            AttachHandlers(workItem);
            
            // When offline at construction there is no initial fetch; a later login, sync,
            // document deletion or file sync service registration triggers one.
            if (_connectionManager.ConnectionState == ConnectionState.Online)
            {
                UpdateUsage(_cloudService);
            }
        }

        private RelayCommand _changeStoragePlanCommand;
        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public RelayCommand ChangeStoragePlanCommand => _changeStoragePlanCommand ?? (_changeStoragePlanCommand = new RelayCommand(ChangeStoragePlanCommandExecuted));

        private void ChangeStoragePlanCommandExecuted()
        {
            // Runs the work item command registered under this name; the plan change itself
            // happens in that command.
            _workItem.Commands["ManageTreeVaultSubscription"].Execute();
        }

        #region events

        public void Dispose()
        {
            DetachHandlers();
        }

        private void AttachHandlers(WorkItem workItem) 
        {
            // The connection manager comes from the root work item, while the cloud and file sync
            // services come from the given work item's own services.
            _connectionManager = workItem.RootWorkItem.Services.Get<IConnectionManager>();
            _connectionManager.ConnectionStateChangedEvent += OnConnectionStateChangedEvent;

            _cloudService = workItem.Services.Get<ICloudSyncService>();
            _cloudService.LoginStateChanged += OnLoginStateChanged;

            // Reads _cloudService.Documents, which may be null at this point; it is attached again
            // on each login.
            AttachCloudServiceDocumentsHandlers();

            // Watching the root service collection lets the view model pick up or drop an
            // IFileSyncSmkCloudService that is registered or removed after construction.
            _workItem.RootWorkItem.Services.Added += Services_Added;
            _workItem.RootWorkItem.Services.Removed += Services_Removed;

            _fileSyncSmkCloudService = workItem.Services.Get<IFileSyncSmkCloudService>();
            // May be null if the service is not registered yet; the overload returns early in that
            // case.
            AttachHandlers(_fileSyncSmkCloudService);
        }

        private void DetachHandlers()
        {
            if (_connectionManager != null)
            {
                _connectionManager.ConnectionStateChangedEvent -= OnConnectionStateChangedEvent;
            }
            
            if (_cloudService != null)
            {
                _cloudService.LoginStateChanged -= OnLoginStateChanged;
                DetachCloudServiceDocumentsHandlers();
            }

            _workItem.RootWorkItem.Services.Added -= Services_Added;
            _workItem.RootWorkItem.Services.Removed -= Services_Removed;
            
            // Only the file sync service currently held is unsubscribed, and a null one is
            // skipped.
            DetachHandlers(_fileSyncSmkCloudService);
        }

        private void AttachHandlers(IFileSyncSmkCloudService service)
        {
            if (service==null)
            {
                return;
            }

            service.SyncFinished += OnSyncFinished;
        }

        private void DetachHandlers(IFileSyncSmkCloudService service)
        {
            if (service==null)
            {
                return;
            }
            
            service.SyncFinished -= OnSyncFinished;
        }

        private void Services_Added(object sender, DataEventArgs<object> e)
        {
            if(e.Data is IFileSyncSmkCloudService service)
            {
                AttachHandlers(service);
                _fileSyncSmkCloudService = service;
                // A newly registered file sync service triggers an immediate refresh if the user
                // is logged in.
                UpdateUsageIfLoggedInAsync();
            }
        }

        private void Services_Removed(object sender, DataEventArgs<object> e) 
        {
            if (e.Data is IFileSyncSmkCloudService service)
            {
                DetachHandlers(service);
                _fileSyncSmkCloudService = null;
            }
        }

        private void AttachCloudServiceDocumentsHandlers()
        {
            // Detaching first avoids a double subscription when login fires repeatedly and drops
            // the handler from a Documents instance that has since been replaced.
            DetachCloudServiceDocumentsHandlers();

            _documentsService = _cloudService.Documents;

            if (_documentsService == null)
            {
                return;
            }

            _documentsService.DocumentDeleted += OnDocumentDeleted;
        }

        private void DetachCloudServiceDocumentsHandlers()
        {
            if (_documentsService == null)
            {
                return;
            }

            _documentsService.DocumentDeleted -= OnDocumentDeleted;
            _documentsService = null;
        }

        private void OnConnectionStateChangedEvent(object sender, ConnectionStateChangedEventArgs e)
        {
            // Connection changes only affect visibility; they do not refetch usage.
            RaisePropertyChanged(nameof(IsVisible));
        }

        private void UpdateUsageIfLoggedInAsync()
        {
            // Runs synchronously, but UpdateUsage is async void, so this returns before the size
            // request completes and its exceptions are handled inside UpdateUsage.
            UpdateStorageIndicatorUsage();
        }

        /// <summary>
        /// Update changes only if user is logged in. Force checking if user is logged in
        /// </summary>
        public void UpdateStorageIndicatorUsage()
        {
           
            // Reads IsLoggedIn at call time rather than relying on the last login event.
            if (_cloudService.IsLoggedIn)
            {
                UpdateUsage(_cloudService);
            }
        }

        private void OnLoginStateChanged(object sender, Tuple<bool, string> e)
        {
            // Only the first tuple item, the login flag, is used.
            var (isLoggedIn, _) = e;
            
            if (isLoggedIn)
            {
                AttachCloudServiceDocumentsHandlers();
            }
            else
            {
                DetachCloudServiceDocumentsHandlers();
            }

            RaisePropertyChanged(nameof(IsVisible));
            UpdateUsageIfLoggedInAsync();
        }

        private void OnSyncFinished(Guid obj)
        {
            UpdateUsageIfLoggedInAsync();
        }

        private void OnDocumentDeleted(object sender, System.EventArgs e)
        {
            UpdateUsageIfLoggedInAsync();
        
        }

        #endregion

        #region properties

        public double Usage
        {
            get => _usage;
            set
            {
                _usage = value;
                RaisePropertyChanged(nameof(Usage));
                RaisePropertyChanged(nameof(UsageText));
                RaisePropertyChanged(nameof(IsStorageAboutToFullAndCanBeUpgrade));
            }
        }
        public double DeadLimitSizeGB
        {
            get => Get<double>();
            set => Set(value);
        }

        private double StorageCapacity
        {
            get => _storageCapacity;
            set
            {
                _storageCapacity = value;
                RaisePropertyChanged(nameof(StorageCapacity));
                RaisePropertyChanged(nameof(UsageText));
                RaisePropertyChanged(nameof(IsStorageAboutToFullAndCanBeUpgrade));
            }
        }

        /// <summary>
        /// The format receives usage in GB as {0}, capacity in GB as {1} and the used fraction from
        /// 0 to 1 as {2}.
        /// </summary>
        public string UsageText => string.Format(TreeVaultIndicatorUsageText, Usage, StorageCapacity, PercentageUsage);

        public double PercentageUsage
        {
            get => Get<double>();
            private set
            {
                Set(value);
                RaisePropertyChanged(nameof(UsageText));
                RaisePropertyChanged(nameof(IsStorageAboutToFullAndCanBeUpgrade));
            }
        }
        
        /// <summary>
        /// A null cloud service counts as logged out; _connectionManager must already have been set
        /// by the constructor.
        /// </summary>
        public bool IsVisible => _connectionManager.ConnectionState == ConnectionState.Online && (_cloudService?.IsLoggedIn ?? false);
        
        /// <summary>
        /// True when capacity is effectively zero, which includes the state before the first fetch,
        /// or when at least 80% is used and capacity is below DeadLimitSizeGB. For example 4.2 GB
        /// of 5 GB is 0.84, which gives true with a dead limit of 10 GB and false with a dead limit
        /// of 0.
        /// </summary>
        public bool IsStorageAboutToFullAndCanBeUpgrade => StorageCapacity <= double.Epsilon || (PercentageUsage >= 0.8 && StorageCapacity < DeadLimitSizeGB);

        #endregion

        private async void UpdateUsage(ICloudSyncService cloudService)
        {
            var userProfileService = cloudService.GetUserProfileService();
            // Without a profile service nothing is updated.
            if (userProfileService == null)
            {
                return;
            }

            if (userProfileService.IsGuestAccount == true)
            {
                // Guests show zero usage while StorageCapacity keeps its previous value.
                Usage = PercentageUsage = 0;
                return;
            }
            
            try
            {
                var userSizeResponse = await userProfileService.GetUserSizeAsync(TimeSpan.FromMinutes(1), CancellationToken.None);
                // Response sizes are in kilobytes; a null response falls back to 5 * 1024 * 1024
                // KB, which is 5 GB.
                int storageInKb = userSizeResponse?.MaxSizeAvailable ?? 5 * 1024 * 1024;
                // Dividing by 1024 twice gives GB, and the 0.01 floor keeps capacity positive, so
                // 0 KB becomes 0.01 GB.
                StorageCapacity = Math.Max(0.01, storageInKb / 1024.0 / 1024.0);
                DeadLimitSizeGB = (userSizeResponse?.DeadLimitSize ?? 0) / 1024.0 / 1024.0;
                // Used space is the sum of DocumentsDBSize, DocumentsMediaSize and
                // AlbumWalkMediaSize, with missing values counted as 0.
                int usedSizeInKb = (userSizeResponse?.DocumentsDBSize??0) + (userSizeResponse?.DocumentsMediaSize ?? 0) + (userSizeResponse?.AlbumWalkMediaSize??0);

                var usedSpaceGb = usedSizeInKb / 1024.0 / 1024.0;
                // Below 0.01 GB (under 10,486 KB) usage is shown as 0.01, unless the account is
                // confirmed to hold nothing.
                if (usedSpaceGb < 0.01)
                {
                    if (userSizeResponse != null && usedSpaceGb == 0)
                    {
                        var documentsService = cloudService.Documents;

                        if (documentsService != null)
                        {
                            // A null list gives -1, so only a confirmed empty list shows 0; that
                            // early return leaves PercentageUsage unchanged.
                            var documentsCount = (await documentsService.GetListOfDocuments(TimeSpan.FromSeconds(30), CancellationToken.None))?.Count ?? -1;

                            if (documentsCount == 0)
                            {
                                Usage = 0;
                                return;
                            }
                        }
                    }

                    Usage = 0.01; // round from 1Mb to 10Mb
                    
                }
                else
                {
                    // Truncates to two decimals, so 2.468 GB shows as 2.46.
                    Usage = Math.Floor(usedSpaceGb * 100) / 100; // round usage rather than ceil
                }

                // The fraction is capped at 1, and zero or negative capacity yields 0; 1,048,576
                // KB used of 5,242,880 KB gives 0.2.
                PercentageUsage = Math.Min(1, storageInKb > 0 ? (double)usedSizeInKb / storageInKb : 0);
            }
            catch (HttpApiException httpApiException) when(httpApiException.HasErrorCode(global::Sync.SMK.FTMCloud.Model.Error.CodeEnum._74))
            {
                // silently
            }
            catch (Exception ex)
            {
                // Errors carrying code _74 are ignored by the filter above, and every other
                // failure goes to ExceptionToUserMessageAdapter.Process.
                ExceptionToUserMessageAdapter.Process(ex);
            }
        }
    }
}
