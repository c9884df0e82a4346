/*
 * Turns events from a cloud tree upload service and a file sync service into bindable progress,
 * visibility, label and tree-info properties for a tree vault panel, and reports status changes to
 * its owner through callback delegates passed to the constructor. The constructor subscribes to
 * the upload service. Assigning FileSyncJaltalorCloudService moves the sync subscriptions from the
 * old service to the new one, and Dispose removes both sets. Upload and sync handlers write the
 * same progress properties, so whichever event arrives last decides what is shown. SyncFailed
 * leaves a flag that the following SyncFinished reads and clears.
 */
using FTM.Data;
using FTM.Data.DF;
using FTM.Data.DF.DataObjectProvider;
using FTM.Data.DF.SQLiteImpl.DataObjects;
using System;
using System.Threading;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows;
using Sync.SMK;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using System.Runtime.CompilerServices;
using FTM.Shared;
using FTM.Shared.TreeVault;
using FTM.Shared.TreeVault.ArgsEvent;
using FTM.Shared.ViewModels;
using FTM.UI.Common.Services.TreeVaultSynchronization;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault.ViewModels;

namespace FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.TreeVault
{
  /// <summary>
  /// Bindable properties raise change notifications by their string names, so renaming a property
  /// also means updating those strings and any derived-property notifications.
  /// </summary>
  public class TreeVaultActiveViewModel : ViewModelBase, IDisposable
  {
    /// <summary>
    /// Serializes replacement of _cancellationTokenSource in ResetCancellationTokenSource so
    /// concurrent callers cannot cancel or dispose the same source twice.
    /// </summary>
    private Object _ctsLockObject = new Object();
    private IFileSyncSmkCloudService _fileSyncJaltalorCloudService;
    private readonly ISmkCloudTreeUploadService _cloudTreeUploadService;
    private readonly UI.Common.Services.ITreeVaultSharingService _treeSharingManager;
    private readonly IExistenceOriginalFileWatcher _existenceOriginalFileWatcher;
    private string _progressMessage;
    private Visibility _uploadingInfoVisibility;
    private int _progressStepCount;
    private double _progressCurrentStep;
    private DateTime? _lastBackup;
    private string _treeName;
    private WorkItem _workItem;
    private TreeVaultWidgetViewModel _parent;
    private CancellationTokenSource _cancellationTokenSource;
    /// <summary>
    /// Owner callback taking a status and an optional exception; most handlers call it without a
    /// null check, so the constructor expects a non-null delegate.
    /// </summary>
    private Action<TreeVaultTextStatus, Exception> _notifyParent;
    private Action _uploadStarted;
    private Action _uploadFinished;
    private Action<Exception> _uploadFailed;
    /// <summary>
    /// Set by SyncFailed and read and cleared by SyncFinished, so a finish that follows a failure
    /// does not replace the ToBeUpdated status with Autodetect.
    /// </summary>
    private bool _syncFailedCalled;
    private bool _isBackingUp;
    private DateTime? _created;
    private bool _isIndeterminate;
    private bool _canBackupNow;
    private string _progressLabel;
    private string _progressPercent;

    public TreeVaultStorageIndicatorViewModel StorageIndicator { get; private set; }

    public TreeVaultActiveViewModel(WorkItem workItem,
      ISmkCloudTreeUploadService cloudTreeUploadService,
      UI.Common.Services.ITreeVaultSharingService treeSharingManager,
      IExistenceOriginalFileWatcher existenceOriginalFileWatcher,
      TreeVaultWidgetViewModel parent,
      Action<TreeVaultTextStatus, Exception> notifyParent,
      Action uploadStarted,
      Action uploadFinished,
      Action<Exception> uploadFailed)
    {
      _workItem = workItem;

      _parent = parent;
      _parent.PropertyChanged += Parent_PropertyChanged;

      _cloudTreeUploadService = cloudTreeUploadService;
      _treeSharingManager = treeSharingManager;
      _treeSharingManager.GuestCountChanged += _treeSharingManager_GuestCountChanged;

      _existenceOriginalFileWatcher = existenceOriginalFileWatcher;

      HideUploadingStatus();

      // The progress-changed handler is added here only if an upload is already running; otherwise
      // UploadStarted adds it and UploadFinished removes it, keeping one subscription per upload.
      // Dispose repeats the same check.
      if (_cloudTreeUploadService.IsUploading)
      {
        _cloudTreeUploadService.UploadProgressChanged += CloudTreeUploadServiceOnUploadProgressChanged;
      }
      _cloudTreeUploadService.UploadStarted += CloudTreeUploadServiceOnUploadStarted;
      _cloudTreeUploadService.UploadStartWaitingChanged += CloudTreeUploadServiceOnUploadStartWaitingChanged;
      _cloudTreeUploadService.UploadFinished += CloudTreeUploadServiceOnUploadFinished;
      _cloudTreeUploadService.UploadFailed += _cloudTreeUploadService_UploadFailed;
      // ProgressUpload may be null; when present, its reports drive the label and percent text
      // through ProgressUpload_ReportProgress, separately from UpdateUploadingStatus.
      if (_cloudTreeUploadService?.ProgressUpload != null)
      {
        _cloudTreeUploadService.ProgressUpload.ReportProgress += ProgressUpload_ReportProgress;
      }

      _notifyParent = notifyParent;
      _uploadStarted = uploadStarted;
      _uploadFinished = uploadFinished;
      _uploadFailed = uploadFailed;

      StorageIndicator = new TreeVaultStorageIndicatorViewModel(_workItem);
    }

    private void _treeSharingManager_GuestCountChanged(object sender, EventArgs e)
    {
      RaisePropertyChanged("InvitedGuestCount");
    }

    /// <summary>
    /// Maps each report state onto the bar. Start resets to 0 and shows the panel, LastStep hides
    /// it and clears label and percent, Counting changes only the label, and Deleting leaves
    /// everything as it was.
    /// </summary>
    private void ProgressUpload_ReportProgress(object sender, UploadProgressReportArgs e)
    {
      switch (e.State)
      {
        case ProgressState.Start:
          {
            ProgressLabel = GlobalStrings.ConnectToTV;
            ProgressPercent = string.Empty;
            ProgressCurrentStep = 0;
            UploadingInfoVisibility = Visibility.Visible;
            break;
          }
        case ProgressState.LastStep:
          {
            UploadingInfoVisibility = Visibility.Collapsed;
            ProgressCurrentStep = 0;
            ProgressPercent = string.Empty;
            ProgressLabel = string.Empty;
            break;
          }
        case ProgressState.Counting:
          {
            ProgressLabel = GlobalStrings.CalculatingSize;

            break;
          }
        case ProgressState.Verifying:
          {
            ProgressLabel = GlobalStrings.Verifying;
            ProgressPercent = string.Empty;
            break;
          }
        case ProgressState.Deleting:
          {
            break;
          }
        case ProgressState.Uploading:
          {
            switch (e.UploadAction)
            {
              case ProgressAction.UploadingFsId:
                {
                  ProgressLabel = GlobalStrings.UploadingData;
                  break;
                }
              case ProgressAction.DownloadingTree:
              case ProgressAction.UploadingTree:
                {
                  ProgressLabel = GlobalStrings.UploadingData;
                  break;
                }
              case ProgressAction.UploadingMediaFile:
                {
                  ProgressLabel = GlobalStrings.UploadingMedia;
                  break;
                }
              case ProgressAction.Upload:
                {
                  ProgressLabel = GlobalStrings.Upload + "...";
                  break;
                }
              // Any upload action not listed above gets the media-deleting label.
              default:
                {
                  ProgressLabel = GlobalStrings.MediaDeleting;
                  break;
                }
            }

            // The percent drives both the bar and the text; for example Percent 42 sets
            // ProgressCurrentStep to 42 and formats 42 into the ProgressItems string.
            ProgressCurrentStep = e.Percent;
            ProgressPercent = string.Format(GlobalStrings.ProgressItems, e.Percent);

            break;
          }
      }
    }

    private void _cloudTreeUploadService_UploadFailed(Exception obj)
    {
      _uploadFailed?.Invoke(obj);
    }

    private void CloudTreeUploadServiceOnUploadFinished(bool isUploadedSuccess)
    {
      // Removed on every finish, successful or not, so the next UploadStarted adds exactly one
      // handler again.
      _cloudTreeUploadService.UploadProgressChanged -= CloudTreeUploadServiceOnUploadProgressChanged;

      // Success re-reads state from the service, while failure only hides the panel. The owner is
      // told Updated only on success; failures reach it through the separate UploadFailed
      // callback.
      if (isUploadedSuccess)
      {
        UpdateUploadingStatus();
      }
      else
      {
        HideUploadingStatus();
      }

      if (isUploadedSuccess)
      {
        _uploadFinished?.Invoke();
        _notifyParent(TreeVaultTextStatus.Updated, null);
      }
    }

    private void CloudTreeUploadServiceOnUploadStarted()
    {
      _cloudTreeUploadService.UploadProgressChanged += CloudTreeUploadServiceOnUploadProgressChanged;
      _uploadStarted?.Invoke();
      UpdateUploadingStatus();
    }

    private void CloudTreeUploadServiceOnUploadStartWaitingChanged()
    {
      UpdateUploadingStatus();
    }

    private void CloudTreeUploadServiceOnUploadProgressChanged(int i, int i1, string arg3)
    {
      UpdateUploadingStatus();
    }

    /// <summary>
    /// Pulls current state from the service. While uploading it shows the panel, picks the label
    /// and tells the owner to autodetect; otherwise it hides the panel. In both cases the step
    /// count, step and message are copied from the service.
    /// </summary>
    private void UpdateUploadingStatus()
    {
      if (_cloudTreeUploadService.IsUploading)
      {
        ShowUploadingStatus();

        UpdateProgressLabel();

        _notifyParent(TreeVaultTextStatus.Autodetect, null);
      }
      else
      {
        HideUploadingStatus();
      }

      ProgressStepCount = _cloudTreeUploadService.CurrentProgressStepCount;

      ProgressCurrentStep = _cloudTreeUploadService.CurrentProgressStep;

      ProgressMessage = _cloudTreeUploadService.CurrentProgressMessage;
    }

    public void HideUploadingStatus()
    {
      UploadingInfoVisibility = Visibility.Collapsed;
    }

    void ShowUploadingStatus()
    {
      UploadingInfoVisibility = Visibility.Visible;
    }

    /// <summary>
    /// Detaching before the field changes removes handlers from the old instance and attaching
    /// afterwards subscribes the new one; assigning the same instance again still leaves a single
    /// subscription.
    /// </summary>
    public IFileSyncSmkCloudService FileSyncJaltalorCloudService
    {
      get => _fileSyncJaltalorCloudService;
      set
      {
        DetachSyncHandlers();
        _fileSyncJaltalorCloudService = value;
        AttachSyncHandlers();
      }
    }

    /// <summary>
    /// Cancels and disposes the previous source under the lock and returns the token of a fresh
    /// one, so work started with an earlier token sees cancellation as soon as a new token is
    /// requested.
    /// </summary>
    public CancellationToken ResetCancellationTokenSource()
    {
      lock (_ctsLockObject)
      {
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource?.Dispose();
        _cancellationTokenSource = new CancellationTokenSource();

        return _cancellationTokenSource.Token;
      }
    }

    /// <summary>
    /// Without an original file sync id the tree fields are cleared. Any exception from reading
    /// TreeInfo or applying it is swallowed, which leaves the previously shown values in place.
    /// </summary>
    public void UpdateTreeInfo()
    {
      if (String.IsNullOrEmpty(_existenceOriginalFileWatcher.OriginalFileSyncId))
      {
        ResetTreeInfo();
        return;
      }
      try
      {
        try
        {
          UpdateFromModel(_treeSharingManager.TreeInfo);
        }
        catch (OperationCanceledException)
        {
        }
      }
      catch (Exception)
      {
      }
    }

    public void ResetTreeInfo()
    {
      UpdateFromModel();
    }

    /// <summary>
    /// Tree info that is null or has Created equal to DateTime.MinValue counts as absent: dates
    /// become null and the name falls back to treeName or empty. Otherwise both dates are converted
    /// to local time. MediaNotUploadedTextValue is refreshed in every case.
    /// </summary>
    private void UpdateFromModel(UI.Common.TreeVaultInviteGuest.TreeInfoViewModel treeInfo = null, string treeName = null)
    {
      if (treeInfo == null || treeInfo.Created == DateTime.MinValue)
      {
        TreeName = treeName ?? String.Empty;
        Created = null;
        LastBackup = null;
      }
      else
      {
        TreeName = treeInfo.Name;
        Created = treeInfo.Created.ToLocalTime();
        LastBackup = treeInfo.Modified.ToLocalTime();
      }
      RaisePropertyChanged("MediaNotUploadedTextValue");
    }

    public bool IsBackingUp
    {
      get => _isBackingUp;
      set
      {
        // Runs on both transitions, to true and to false, and the null tree info clears Created
        // and LastBackup while the name becomes the current project's file name without extension.
        if (_isBackingUp != value)
        {
          // If it's started, update it in advance
          UpdateFromModel(null, Utils.FileNameWithoutExtension(Settings.Default.CurrentProject));
          _isBackingUp = value;
          RaisePropertyChanged("IsBackingUp");
        }
      }
    }

    public string TreeName
    {
      get => _treeName;
      private set
      {
        _treeName = value;
        RaisePropertyChanged("TreeName");
      }
    }

    public DateTime? LastBackup
    {
      get => _lastBackup;
      private set
      {
        _lastBackup = value;
        RaisePropertyChanged("LastBackup");
      }
    }

    public DataManager DataManager { get; set; }

    public DateTime? Created
    {
      get => _created;
      private set
      {
        _created = value;
        RaisePropertyChanged("Created");
      }
    }

    public Visibility UploadingInfoVisibility
    {
      get => _uploadingInfoVisibility;
      set
      {
        _uploadingInfoVisibility = value;
        RaisePropertyChanged("UploadingInfoVisibility");
      }
    }

    /// <summary>
    /// Read from the sharing manager on every get and formatted with the current UI culture;
    /// GuestCountChanged triggers the refresh.
    /// </summary>
    public string InvitedGuestCount
    {
      get { return _treeSharingManager.GuestCount.ToString(System.Globalization.CultureInfo.CurrentUICulture); }
    }

    public ICommand OpenInviteGuestsCommand
    {
      get
      {
        // A new command instance is built on each read of the property.
        return new RelayCommand(CallSubscriptionTreeVaultManager);
      }
    }

    private void CallSubscriptionTreeVaultManager()
    {
      // Fires the global event topic asking the manager window to open on the guest list; nothing
      // happens when the topic lookup returns null.
      var eventHandler = _workItem.RootWorkItem.EventTopics["ShowUrlOnManageTreeVaultWindow"];
      if (eventHandler != null)
      {
        eventHandler?.Fire(this, new EventArgs<UI.Common.TreeVaultAccountManagerDialog.TreeVaultManagerView>(
          UI.Common.TreeVaultAccountManagerDialog.TreeVaultManagerView.GuestList), _workItem.RootWorkItem, PublicationScope.Global);
      }
    }

    public string ProgressMessage
    {
      get => _progressMessage;
      set
      {
        _progressMessage = value;
        RaisePropertyChanged("ProgressMessage");
      }
    }

    public int ProgressStepCount
    {
      get => _progressStepCount;
      set
      {
        _progressStepCount = value;
        RaisePropertyChanged("ProgressStepCount");
      }
    }

    public double ProgressCurrentStep
    {
      get => _progressCurrentStep;
      set
      {
        _progressCurrentStep = value;
        RaisePropertyChanged("ProgressCurrentStep");
      }
    }

    public bool IsIndeterminate
    {
      get => _isIndeterminate;
      set
      {
        _isIndeterminate = value;
        RaisePropertyChanged("IsIndeterminate");
      }
    }

    public bool CanBackupNow
    {
      get => _canBackupNow;
      set
      {
        _canBackupNow = value;
        RaisePropertyChanged("CanBackupNow");
      }
    }

    public string ProgressLabel
    {
      get => _progressLabel;
      set
      {
        _progressLabel = value;
        RaisePropertyChanged("ProgressLabel");
        RaisePropertyChanged("ProgressInfo");
      }
    }

    public string ProgressPercent
    {
      get => _progressPercent;
      set
      {
        _progressPercent = value;
        RaisePropertyChanged("ProgressPercent");
        RaisePropertyChanged("ProgressInfo");
      }
    }

    /// <summary>
    /// ProgressLabel and ProgressPercent both raise ProgressInfo; with an empty percent the result
    /// is the label plus a trailing space.
    /// </summary>
    public string ProgressInfo => ProgressLabel + " " + ProgressPercent;

    public bool? MediaSizeLimitCanBeUpgraded
    {
      get => Get<bool?>();
      private set => Set(value);
    }

    public ICommand OpenMediaNotUploadedCommand => new RelayCommand(OpenMediaNotUploaded);

    /// <summary>
    /// The window is created, given its view model and shown.
    /// </summary>
    private void OpenMediaNotUploaded()
    {
      // A null MediaSizeLimitCanBeUpgraded is passed as true. ShowDialog blocks until the window
      // closes.
      var viewModel = new UI.Common.TVProblematicMedia.ViewModels.TVProblematicMediaViewModel(
        MediaSizeLimitCanBeUpgraded ?? true,
        (_workItem.Services.Get<MyFamily.Shared.Interfaces.IDataService>() as DataManager).Media,
        GetErrorMediaList(),
        _workItem);

      UI.Common.TVProblematicMedia.TVProblematicMedia owner = new UI.Common.TVProblematicMedia.TVProblematicMedia();
      owner.DataContext = viewModel;
      owner.ShowDialog();
    }

    /// <summary>
    /// Asks the cloud media provider for IDs of non-empty local media in the modified state under
    /// the tree's media directory. Returns null when any step of the provider lookup chain yields
    /// null or the data is not available.
    /// </summary>
    System.Collections.Generic.IList<long> GetErrorMediaList()
    {
      try
      {
        var cloudMediaProvider = (_workItem.Services.Get<MyFamily.Shared.Interfaces.IDataService>() as DataManager)
          ?.NextDB?.Storage?.IDatabaseManager()?.GetCloudMediaProvider();

        if (cloudMediaProvider != null)
        {
          return cloudMediaProvider.GetAllExistedNotEmptyMediaIDs(
            FileUtils.GetMediaDirectory(FileUtils.FtmTreeDataFilePath),
            CloudMediaType.LocalMedia,
            CloudMediaState.Modified);
        }
      }
      catch (DataIsNotAvailableException)
      {
        // ignored
      }

      return null;
    }

    /// <summary>
    /// Text appears only when the owner allows and enables media sync and at least one media item
    /// failed; for example a count of 3 is formatted into the warning string. Each read queries the
    /// media list again through IllegalMediaCount. The setter ignores its value.
    /// </summary>
    public string MediaNotUploadedTextValue
    {
      get
      {
        return _parent.IsMediaSyncAllowed == true &&
                _parent.IsMediaSyncEnabled == true &&
                IllegalMediaCount >= 1
          ? String.Format(GlobalStrings.TV_Widget_WarningItemsNotUploadedFormatter, IllegalMediaCount)
          : null;
      }
      set { }
    }

    /// <summary>
    /// Recomputed from the database on every get, with a null list counting as 0. The setter
    /// ignores its value and only raises a notification for the warning text, so it acts as a
    /// refresh trigger.
    /// </summary>
    public int IllegalMediaCount
    {
      get => GetErrorMediaList()?.Count ?? 0;
      set
      {
        RaisePropertyChanged("MediaNotUploadedTextValue");
      }
    }

    private void Parent_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only the two owner flags used by MediaNotUploadedTextValue cause a refresh of that text.
      if ("IsMediaSyncAllowed".Equals(e.PropertyName) || "IsMediaSyncEnabled".Equals(e.PropertyName))
      {
        RaisePropertyChanged("MediaNotUploadedTextValue");
      }
    }

    /// <summary>
    /// Picks the label in order: not uploading gives the updating text, waiting for upload gives
    /// the waiting text with an indeterminate bar, and an active upload gives the uploading text
    /// with a determinate bar.
    /// </summary>
    private void UpdateProgressLabel()
    {
      if (!_cloudTreeUploadService.IsUploading)
      {
        ProgressLabel = GlobalStrings.UpdatingTV;
        IsIndeterminate = false;
        return;
      }

      if (_cloudTreeUploadService.IsWaitingForUploading)
      {
        ProgressLabel = GlobalStrings.ProgressLabelWaiting;
        IsIndeterminate = true;
        return;
      }

      ProgressLabel = GlobalStrings.UploadingTV;
      IsIndeterminate = false;
    }

    /// <summary>
    /// Cancel is forwarded to the upload service, whose finish or failure events then update this
    /// view model.
    /// </summary>
    public RelayCommand CancelUploadCommand => Get<RelayCommand>() ?? CreateCommand(() =>
    {
      _cloudTreeUploadService.Cancel();
    });

    public ISmkCloudTreeUploadService CloudTreeUploadService => _cloudTreeUploadService;

    /// <summary>
    /// Mirrors the constructor: the progress-changed handler is removed only when an upload is
    /// running, matching when it is subscribed, and sync handlers are removed from the current sync
    /// service.
    /// </summary>
    public void Dispose()
    {
      if (_cloudTreeUploadService.IsUploading)
      {
        _cloudTreeUploadService.UploadProgressChanged -= CloudTreeUploadServiceOnUploadProgressChanged;
      }
      _cloudTreeUploadService.UploadStarted -= CloudTreeUploadServiceOnUploadStarted;
      _cloudTreeUploadService.UploadStartWaitingChanged -= CloudTreeUploadServiceOnUploadStartWaitingChanged;
      _cloudTreeUploadService.UploadFinished -= CloudTreeUploadServiceOnUploadFinished;
      _cloudTreeUploadService.UploadFailed -= _cloudTreeUploadService_UploadFailed;

      DetachSyncHandlers();
    }

    /// <summary>
    /// Does nothing while no sync service is set. Otherwise it resets the bar to step 0 of 1 and
    /// clears the message before subscribing, so no earlier progress is shown.
    /// </summary>
    public void AttachSyncHandlers()
    {
      if (FileSyncJaltalorCloudService is IFileSyncSmkCloudService fss)
      {
        ProgressMessage = null;
        ProgressCurrentStep = 0;
        ProgressStepCount = 1;

        fss.SyncStarted += SyncStarted;
        fss.SyncFinished += SyncFinished;
        fss.SyncProgress += Fss_SyncProgress;
        fss.SyncFailed += SyncFailed;
        fss.SyncMediaSizeLimitChanged += SyncMediaSizeLimitExceeded;
        fss.DocumentNotFound += DocumentNotFound;
        fss.AutoSyncEnabledChanged += Fss_AutoSyncEnabledChanged;
        fss.KeepCloudDialogShowing += Fss_KeepCloudDialogShowing;
      }
    }

    /// <summary>
    /// Copies obj.c into the current step and obj.m into the step count; for example (3, 10) shows
    /// step 3 of 10.
    /// </summary>
    private void Fss_SyncProgress((int c, int m) obj)
    {
      _notifyParent(TreeVaultTextStatus.Autodetect, null);
      ProgressCurrentStep = obj.c;
      ProgressStepCount = obj.m;
    }

    private void Fss_KeepCloudDialogShowing(bool documentNotFound)
    {
      _notifyParent(TreeVaultTextStatus.NotCopied, null);
    }

    private void Fss_AutoSyncEnabledChanged(bool obj)
    {
      _notifyParent(TreeVaultTextStatus.Autodetect, null);
    }

    /// <summary>
    /// A missing document clears and hides the progress and reports NotCopied to the owner.
    /// </summary>
    private void DocumentNotFound()
    {
      ProgressMessage = "";
      IsIndeterminate = false;
      HideUploadingStatus();

      _notifyParent(TreeVaultTextStatus.NotCopied, null);
    }

    /// <summary>
    /// Resets the bar to 0 of 1, shows the sync-started message, then notifies CopyingChanges and
    /// shows the panel.
    /// </summary>
    void SyncStarted()
    {
      ProgressMessage = global::Sync.SMK.Properties.SyncMessages.SyncStarted;
      ProgressCurrentStep = 0;
      ProgressStepCount = 1;

      _notifyParent(TreeVaultTextStatus.CopyingChanges, null);
      ShowUploadingStatus();
    }

    /// <summary>
    /// Hides progress, hands the exception to the owner with ToBeUpdated and sets the flag read by
    /// SyncFinished.
    /// </summary>
    void SyncFailed(Exception ex)
    {
      ProgressMessage = "";
      IsIndeterminate = false;
      HideUploadingStatus();
      _notifyParent?.Invoke(TreeVaultTextStatus.ToBeUpdated, ex);
      _syncFailedCalled = true;
    }

    void UploadSnapshotFinished(int obj)
    {
      ProgressMessage = "";
      IsIndeterminate = false;
      _notifyParent(TreeVaultTextStatus.Updated, null);
      HideUploadingStatus();
    }

    /// <summary>
    /// After a failure the clearing and the Autodetect notice are skipped so the failure status
    /// stays, and the flag is cleared so the next finish behaves normally. Tree info is refreshed
    /// either way.
    /// </summary>
    void SyncFinished(Guid obj)
    {
      if (!_syncFailedCalled)
      {
        ProgressMessage = "";
        IsIndeterminate = false;
        _notifyParent(TreeVaultTextStatus.Autodetect, null);
        HideUploadingStatus();
      }
      else
      {
        _syncFailedCalled = false;
      }

      UpdateTreeInfo();
    }

    /// <summary>
    /// Inverts the flag: true gives false, false gives true, and null stays null, which
    /// OpenMediaNotUploaded later treats as true.
    /// </summary>
    void SyncMediaSizeLimitExceeded(bool? deadLimitSizeReached)
    {
      MediaSizeLimitCanBeUpgraded = deadLimitSizeReached is bool b ? !b : (bool?)null;
    }

    /// <summary>
    /// Removes the handlers from the instance currently held; the FileSyncJaltalorCloudService
    /// setter calls it before replacing the field so the old service is the one unsubscribed.
    /// </summary>
    public void DetachSyncHandlers()
    {
      if (FileSyncJaltalorCloudService is IFileSyncSmkCloudService fss)
      {
        fss.SyncStarted -= SyncStarted;
        fss.SyncFinished -= SyncFinished;
        fss.SyncProgress -= Fss_SyncProgress;
        fss.SyncFailed -= SyncFailed;
        fss.SyncMediaSizeLimitChanged -= SyncMediaSizeLimitExceeded;
        fss.DocumentNotFound -= DocumentNotFound;
        fss.AutoSyncEnabledChanged -= Fss_AutoSyncEnabledChanged;
        fss.KeepCloudDialogShowing -= Fss_KeepCloudDialogShowing;
      }
    }
  }
}
