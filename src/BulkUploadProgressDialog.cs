/*
 * Runs a bulk upload of the open family tree file behind a progress dialog, keeping the UI thread
 * free. InitBulkUpload must run before the dialog is shown: it authorizes, clears stale mappings,
 * configures the exporter and logs in. Showing the dialog then starts a main worker that exports
 * the data to a temp file through a separate read-only database connection and builds an upload
 * entity from the exported project. The main worker blocks on an AutoResetEvent while each stage's
 * worker runs, and the shared _success flag gates every later stage. API3BlunkUpload holds a
 * staged upload sequence: media, tree creation, artifacts, repositories, sources, empty persons,
 * citations, person updates, root person, tree update, mapping import and sync state. Each stage
 * is gated by a cancellation flag that CancelExport sets.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.DB;
using FTM.Data.NextDB;
using FTM.Export;
using FTM.Services;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.Services;
using static FTM.Shared.Utils;
using FTM.Sync.Data;
using FTM.Sync.Manager;
using FTM.Sync.Shared;
using FTM.Sync.Shared.API3;
using FTM.UI.Common.SyncProgress;
using FTM.UI.PlanModule.Views.SyncUI;
using global::Sync.ATM3.JSON;
using global::Sync.ATM3.Model;
using MyFamily.Shared.Interfaces;
using WebServiceProxies;
using WebServiceProxies.API3;
using WebServiceProxies.API3.Exception;
using WebServiceProxies.API3.ServiceProvider;


namespace FTM.UI.PlanModule
{
  /// <summary>
  ///   Ancestry.com Sync - BulkUploadProgressDialog
  /// </summary>
  public partial class BulkUploadProgressDialog : SyncProgressDialog
  {
    /// <summary>
    /// Project id read from the settings in InitBulkUpload; it keys the sync log and is passed to
    /// the upload entity.
    /// </summary>
    private Guid _projectId;
    private DataManager _dataManager;
    /// <summary>
    /// Created in InitBulkUpload and null until then; its own cancel flag also counts toward
    /// IsCancelling.
    /// </summary>
    private VeldaniaSyncExportGenerator _exporter;
    private ISyncService _syncService;
    private SyncManager _syncManager;
    private ITransferService _transferService;
    private string tempFilePath;
    private SyncImportOptions _importOptions;
    /// <summary>
    /// Result flag shared by the main, export and upload workers; each stage sets it and later
    /// stages run only while it is true.
    /// </summary>
    private bool _success;
    /// <summary>
    /// Recreated for each stage; the waiting thread blocks on it until the stage's worker calls
    /// Set.
    /// </summary>
    private AutoResetEvent _autoResetEvent;
    /// <summary>
    /// Cleared at the start of each API3BlunkUpload run, then filled with the local paths of media
    /// whose upload failed.
    /// </summary>
    private readonly List<string> _mediaFilesErrors = new List<string>();
    /// <summary>
    /// Passed both to the base Init and to the media uploader.
    /// </summary>
    private const int MAX_FAIL_COUNT = 3; // max number of fails during the upload process
    /// <summary>
    /// Also caps the number of parallel tasks for citations and person updates, and is passed to
    /// the media uploader.
    /// </summary>
    private const int MAX_TASK_COUNT = 10; // max count of task divided by 100 persons in MakePersonItemsAncestryTree

    public bool Success
    {
      get { return _success; }
    }

    /// <summary>
    /// Combines the base dialog's cancel state with the exporter's, so a cancel raised inside the
    /// exporter is seen here too.
    /// </summary>
    public bool IsCancelling
    {
      get { return base.IsCancelling || (_exporter != null && _exporter.IsCancelling); }
    }

    public BulkUploadProgressDialog(bool uploadOnly, IMessageBoxService messageBoxService) : base(messageBoxService)
    {
      _uploadOnly = uploadOnly;
    }

    /// <summary>
    /// Starts the whole export and upload pipeline on a background worker once the dialog is
    /// visible, so the UI keeps repainting.
    /// </summary>
    protected override void OnShown(EventArgs e)
    {
      var mainWorker = new BackgroundWorker();
      mainWorker.DoWork += mainWorker_DoWork;
      mainWorker.RunWorkerAsync();
    }

    /// <summary>
    /// Runs RunExport to the end, clears sync mappings after a cancel or failure so no partial
    /// mappings remain, logs the outcome, then closes the modal dialog by setting DialogResult.
    /// </summary>
    private void mainWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      AddSyncLogEntry("Starting mainWorker_DoWork");
      RunExport();

      if (_syncManager != null)
      {
        // Mappings are only cleared when a manager exists; the flag checks cover both a user
        // cancel and a failed stage.
        if (IsCancelling || !_success)
          _syncManager.ClearMappings();
      }

      if (_success)
      {
        AddSyncLogEntry("Success");
      }
      else
      {
        // On failure the manager's error is logged together with the last user-facing message, and
        // the log is closed.
        SyncLog.AddLogEntry(_syncManager.Error, "Failure. Last error: " + _lastErrorMessage);
        SyncLog.Close();
      }

      // This runs on the worker thread, so DialogResult is set on the UI thread through
      // BeginInvoke, which queues the call without waiting.
      if (InvokeRequired)
        BeginInvoke(new MethodInvoker(delegate { DialogResult = _success ? DialogResult.OK : DialogResult.Cancel; }));
      else
        DialogResult = _success ? DialogResult.OK : DialogResult.Cancel;
    }

    /// <summary>
    /// Wires the services and prepares the exporter. If authorization or login fails, _success ends
    /// up false, and RunExport then returns at once. The cast requires syncService to be a
    /// SyncManager; any other non-null implementation throws InvalidCastException.
    /// </summary>
    public void InitBulkUpload(DataManager dataManager, ISyncService syncService, SyncImportOptions importOptions, ITransferService transferService)
    {
      SyncType = SyncType.BulkUpload;
      _syncService = syncService;
      _syncManager = (SyncManager) syncService;
      _dataManager = dataManager;
      _transferService = transferService;
      _importOptions = importOptions;

      // Dialog titles come from the file name without its extension and the target tree name;
      // MAX_FAIL_COUNT is passed as the failure limit.
      Init(GlobalStrings.UploadProgress, GlobalStrings.UploadingToAncestryFromFTM, Path.GetFileNameWithoutExtension(_dataManager.NextDB.FileName), _importOptions.TreeName, MAX_FAIL_COUNT);
      // A cancel raised by the base dialog is routed to CancelExport, which also stops the
      // exporter.
      Canceled += CancelExport;
      _projectId = _dataManager.Settings.ProjectID;
      // A new sync log is started for this project and start time before any step that writes to
      // it.
      SyncLog.CreateSyncLog(_projectId, DateTime.Now, SyncType.BulkUpload);

      //check authorization
      _success = _syncManager != null && _syncManager.AuthorizeSync(SyncOperation.Add);
      if (!_success)
      {
        SetAuthorizeError(_syncManager != null ? _syncManager.Error : null);
        return;
      }

      // A failure while clearing mappings is swallowed so that it does not stop the upload setup.
      try
      {
        //sometimes it can contain data that may be not in FTM file because of sync roolback errors
        if (_syncManager != null)
          _syncManager.ClearMappings();
      }
      catch
      {
      }

      // The exporter writes only the project, keeps GUIDs and is given the sync manager.
      _exporter = new VeldaniaSyncExportGenerator();
      _exporter.GenerateProjectOnly = true;
      _exporter.IncludeGUID = true;
      _exporter.SyncManager = _syncManager;

      // These three events drive the current progress bar and its caption while the export runs.
      _exporter.PreProcessingCompleted += _exporter_PreProcessingCompleted;
      _exporter.RecordsProcessed += _exporter_RecordsProcessed;
      _exporter.ProcessingTextChanged += ExporterOnProcessingTextChanged;

      // Login is attempted only when no session exists; its outcome replaces _success below.
      if (!FTMSecurity.IsLoggedIn)
      {
        AddSyncLogEntry("Login");
        FTMSecurity.Login(false);
      }

      // This overwrites the authorization result, so a failed login alone stops the pipeline.
      _success = FTMSecurity.IsLoggedIn;
    }

    private void ExporterOnProcessingTextChanged(object sender, ProcessEventArgs e)
    {
      SetupCurrentProgressText(e.ProcessText);
    }

    /// <summary>
    /// Total record count reported by pre-processing, used as the denominator for export progress.
    /// </summary>
    private int _totalFTMRecsToProcess = 0;
    /// <summary>
    /// Last progress value reported, on a 0–1000 scale; it keeps the bar from moving backwards.
    /// </summary>
    private int _lastFTMProgress = 0;

    /// <summary>
    /// Resets the progress tracking for a new export and switches the current bar to a 1000-step
    /// block bar.
    /// </summary>
    private void _exporter_PreProcessingCompleted(object sender, EventArgs<int> e)
    {
      _totalFTMRecsToProcess = e.Data;
      _lastFTMProgress = 0;
      IncrementTotalProgress();
      SetupCurrentProgress(GlobalStrings.PreparingDataToBeUploadedToAncestry, 1000, ProgressBarStyle.Blocks);
    }

    /// <summary>
    /// Converts a processed-record count into steps on the 0–1000 bar; for example 250 of 1000
    /// gives 250, and 1 of 3 gives 333. A value is reported only when it is higher than the last
    /// one and below 1000. Counts at or above the total are ignored, which also rules out dividing
    /// by a zero total.
    /// </summary>
    private void _exporter_RecordsProcessed(object sender, EventArgs<int> e)
    {
      if (_totalFTMRecsToProcess > e.Data)
      {
        try
        {
          // Any conversion error is swallowed, so progress reporting never interrupts the export.
          var progressPercent = Convert.ToInt32((double) e.Data/_totalFTMRecsToProcess*1000d);
          if (progressPercent > _lastFTMProgress && progressPercent < 1000)
          {
            _lastFTMProgress = progressPercent;
            IncrementCurrentProgress(progressPercent, "");
          }
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// Runs the export stage and then the upload stage, each on its own worker while this thread
    /// waits. The export reads from a fresh read-only provider for the same file; if opening that
    /// provider fails, it falls back to the live _dataManager. The finally block restores exception
    /// notifyees, re-enables weak events and closes the providers. The temp export file is deleted
    /// at the end.
    /// </summary>
    private bool RunExport()
    {
      if (!_success)
        return false;

      DataManager dataManager = null;
      IFtmFileDatabase db = null;
      IFtmDatabaseNext ftmfilemanager = null;
      IExceptionNotifyee backup = null;
      // The main database's notifyee is captured so it can be restored in the finally block.
      IExceptionNotifyee mainBackup = _dataManager.NextDB.GetExceptionNotifyee();
      try
      {
        // Pending edits are saved first so that the separately opened read-only provider sees
        // them.
        _dataManager.NextDB.SaveAllChanges();
        var exceptionNotifyee = new SyncLoggingNotifyee();
        AddSyncLogEntry("Init exporter: creating fast managers...");
        var factory = DbProviderFactory.Default;
        db = factory.CreateReadonlyFastStorageProvider(_dataManager.FileName, false);
        ftmfilemanager = factory.CreateDataProvider(db, true);
        dataManager = new DataManager(ftmfilemanager, null);
        // Weak events stay disabled for the whole export and are re-enabled in the finally block.
        WeakEventManagerHelper.IsDisabled = true;
        backup = ftmfilemanager.GetExceptionNotifyee();
        // Exceptions from the fast provider go to the sync logging notifyee during the export; its
        // previous notifyee is kept in backup.
        ftmfilemanager.SetExceptionNotifyee(exceptionNotifyee);
      }
      catch (Exception ex)
      {
        // Anything partly opened is closed and nulled, so the export below falls back to the main
        // data manager.
        SyncLog.AddLogEntry(ex, $"Init exporter: error on creating fast managers");
        ftmfilemanager?.Close();
        ftmfilemanager = null;
        db?.Close();
        db = null;
        dataManager = null;
      }
      try
      {
        AddSyncLogEntry("Init exporter");

        // Path.GetTempFileName creates an empty file and returns its path; the exporter writes
        // into it and it is deleted after the upload stage.
        tempFilePath = Path.GetTempFileName();

        // A failed initialization only records the error message shown to the user.
        if (_exporter.InitExport(dataManager ?? _dataManager, tempFilePath, false))
        {
          // Living people and media are included; private facts and private notes are excluded.
          _exporter.SelectedPeople = null;
          _exporter.IncludeOnlySelectedItems = true;
          _exporter.IncludeLivingPeople = true;
          _exporter.IncludePrivateFacts = false;
          _exporter.IncludePrivateNotes = false;
          _exporter.IncludeMedia = true;
        }
        else
        {
          _lastErrorMessage = GlobalStrings.AnErrorOccurredDuringDataExportInitialization;
        }

        if (_success)
        {
          // The export runs on its own worker, and this thread resumes only when
          // exportWorker_DoWork calls Set, which it does on every path.
          _autoResetEvent = new AutoResetEvent(false);
          var exportWorker = new BackgroundWorker();
          exportWorker.DoWork += exportWorker_DoWork;
          exportWorker.RunWorkerAsync();
          _autoResetEvent.WaitOne();
        }
      }
      finally
      {
        if (ftmfilemanager != null)
        {
          ftmfilemanager.SetExceptionNotifyee(backup);
        }
        // The main database's notifyee is restored whether or not the fast provider was opened.
        _dataManager.NextDB.SetExceptionNotifyee(mainBackup);
        WeakEventManagerHelper.IsDisabled = false;
        ftmfilemanager?.Close();
        db?.Close();
        dataManager = null;
      }
      // A generic export message is used only when the export failed, the user did not cancel and
      // no more specific message was recorded.
      if (!_success && !IsCancelling && string.IsNullOrWhiteSpace(_lastErrorMessage))
        _lastErrorMessage = GlobalStrings.AnErrorOccurredDuringTheDataExportProcessFromFTM;

      if (_success)
      {
        // The new sync version is one past the exported project's version, or 1 when there is no
        // project or version; for example 4 becomes 5.
        _dataManager.NextDB.SyncVersionManager.Version = (_exporter?.Project?.ProjectSyncVersion??0) + 1;
      }

      if (_success)
      {
        // Upload telemetry is sent before the upload itself starts.
        DoInstrumentDetails();
        AddSyncLogEntry("Connecting to server");
        IncrementTotalProgress();
        // A marquee bar is shown because the upload worker gives no intermediate progress.
        SetupCurrentProgress(GlobalStrings.ConnectingToServers, 100, ProgressBarStyle.Marquee);
        var uploadWorker = new BackgroundWorker();
        uploadWorker.DoWork += uploadWorker_DoWork;
        // A new event is used for this stage; the worker sets it even when cancelled, so this wait
        // always ends.
        _autoResetEvent = new AutoResetEvent(false);
        uploadWorker.RunWorkerAsync();
        _autoResetEvent.WaitOne();
      }
      if (!_success && !IsCancelling && string.IsNullOrWhiteSpace(_lastErrorMessage))
        _lastErrorMessage = GlobalStrings.AnErrorOccurredDuringTheDataUploadToAncestry;

      AddSyncLogEntry("Deleting temp file: " + tempFilePath);
      // The temp file is removed on success and on failure alike, once both stages have finished.
      File.Delete(tempFilePath);

      return _success;
    }

    /// <summary>
    /// Shows the validation and preparation steps, runs the exporter and records its result. Any
    /// exception counts as failure, and the event is always set so RunExport stops waiting.
    /// </summary>
    private void exportWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      try
      {
        SetupCurrentProgress(GlobalStrings.ValidatingData, 1000, ProgressBarStyle.Marquee);
        IncrementTotalProgress();
        SetupCurrentProgress(GlobalStrings.PreparingDataToBeUploadedToAncestry, 1000, ProgressBarStyle.Blocks);
        _success = _exporter.RunExport();
        IncrementTotalProgress();
      }
      catch
      {
        _success = false;
      }
      _autoResetEvent.Set();
    }

    private bool _uploadOnly;

    /// <summary>
    /// Turns the exported project into a bulk-upload entity. It converts the exporter's media map
    /// into MediaUploaded items (the list stays null when there is no media), computes statistics,
    /// applies the chosen tree name and picks a root person. The event is set even when cancelled.
    /// </summary>
    private void uploadWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      if (!IsCancelling)
      {
        try
        {
          var project = _exporter.Project;
          List<MediaUploaded> mediaToUpload = null;
          if (_exporter.MediaToUpload != null)
          {
            mediaToUpload = new List<MediaUploaded>();
            foreach (var media in _exporter.MediaToUpload)
            {
              var mediaUploaded = new MediaUploaded(media.Key, media.Value.LocalFilePath, media.Value.WatermarkOptions);
              mediaToUpload.Add(mediaUploaded);
            }
          }
          project.Statistics = Statistics.CalculateStatistics(project);
          project.Name = _importOptions.TreeName;
          // in new sync mechanism root person will never be selected in bulkupload mode, so do it manually 
          if (string.IsNullOrEmpty(project.RootPerson) && project.People.Count > 0)
            project.RootPerson = project.People[0].Id;

          // Cleared first so that an exception from the entity constructor leaves the stage marked
          // as failed.
          _success = false;

          SyncEntity = new SpecificSyncEntities.BulkUploadEntity(_syncManager, _projectId, project, mediaToUpload, _importOptions, _dataManager);
          // Success here only means that the entity was built; the entity is exposed through
          // SyncEntity.
          _success = true;
        }
        catch (Exception)
        {
          _success = false;
        }
        // Fills the 100-step connecting bar whether or not the entity was built.
        IncrementCurrentProgress(100, "");
      }
      _autoResetEvent.Set();
    }

    /// <summary>
    /// creates the tree and uploads media, repositories, sources, people and citations
    /// </summary>
    /// <param name="project"></param>
    /// <param name="mediaToUpload"></param>
    /// <param name="options"></param>
    private void API3BlunkUpload(Project project, List<MediaUploaded> mediaToUpload, SyncImportOptions options)
    {
      // The sync state is stamped now and written back through UpdateSyncState at the end. The
      // stages below must run in order, because each one feeds id maps to the next: tree,
      // repositories, sources, people, citations, person updates.
      var syncState = _syncManager.GetCurrentState();
      syncState.SyncStart = DateTime.UtcNow;
      syncState.ProjectFile = options.FtmFullFilename;
      AP3TreesDataWriter writer = new AP3TreesDataWriter(SchemaType.Ancestry);

      // Errors from an earlier run are dropped so that only this run's failed paths are reported.
      _mediaFilesErrors.Clear();

      Dictionary<string, string> mediaAmt = new Dictionary<string, string>();
      var failedMediaIDs = new List<Tuple<int, Exception>>();

      // process self hosted media (download, watermark, upload to ancestry)
      ProcessUploadMediaToAncestry(ref project, mediaToUpload, failedMediaIDs, mediaAmt);
      // Any failed media item aborts the whole upload before the tree is created. The local paths
      // of the failed items are collected for reporting, and then a FileLoadException is thrown.
      if (failedMediaIDs.Count > 0)
      {
        foreach (var failedMId in failedMediaIDs)
        {
          if (mediaToUpload.Any(m => m.Id == failedMId.Item1))
          {
            _mediaFilesErrors.Add(mediaToUpload.First((m => m.Id == failedMId.Item1)).Path);
          }
        }
        throw new FileLoadException("Some media files can't be found");
      }
      // The writer gets the ids of the media uploaded in the previous step.
      writer.MediaIDAmt = mediaAmt;

      // The tree must be created first, since every later request depends on the tree id that the
      // writer takes from this response.
      var request = writer.CreateAddTreeRequest(project, options);
      var addTreeProvider = new CreateTreeServiceProvider(request);
      var response = addTreeProvider.SendRequest();
      if (response == null || (response.Errors != null && response.Errors.Any()))
      {
        // One GUID prefixes both log lines so the failing request and response can be matched in
        // the log.
        var guid = Guid.NewGuid();
        SyncLog.AddLogEntry(guid + " Error creating tree request: " + (request?.ToJson() ?? string.Empty));
        SyncLog.AddLogEntry(guid + " Error creating tree response: " + (response?.ToJson() ?? string.Empty));
        throw new API3ResponseException(response);
      }

      // Writing the response into the writer sets writer.TreeID, which the root-person and tree
      // updates check for non-zero.
      var data = new API3ProvideData(project, response);
      writer.WriteData(data);

      // store result tree id in syncstate
      syncState.TreeId = writer.TreeID;

      IncrementTotalProgress();

      Dictionary<string, Gid> mapGidManual = new Dictionary<string, Gid>();
      Dictionary<string, string> mapAttributeIdManual = new Dictionary<string, string>();

      Dictionary<string, string> repositoryMap = new Dictionary<string, string>();
      Dictionary<string, string> sourceMap = new Dictionary<string, string>();
      Dictionary<string, string> citationMap = new Dictionary<string, string>();

      Dictionary<string, List<Tuple<string, string, int>>> factToCitations = new Dictionary<string, List<Tuple<string, string, int>>>();
      Dictionary<string, List<string>> factCitationsDeleted = new Dictionary<string, List<string>>();

      var peopleRequest = new CreatePersonsServiceProvider();
      writer.ClearIndex();

      // Initial bar size is twice the people count plus the repositories and sources; for example
      // 100 people, 5 repositories and 20 sources give 225. Later stages reset it.
      SetupCurrentProgress(GlobalStrings.UploadingDataToAncestry, project.People.Count * 2 + (project.Repositories != null ? project.Repositories.Count : 0) + (project.Sources != null ? project.Sources.Count : 0));
      writer.Project = project;

      #region Upload Artifacts

      long intervalCount = 0;
      List<Guid> downloadedMediaAncestryTreeIdList = new List<Guid>();

      // Each stage is skipped once the cancellation flag is set, and also when it has nothing to
      // upload.
      if (!_isCancelling && project.Artifacts != null && project.Artifacts.Count > 0)
      {
        SetupCurrentProgress(GlobalStrings.UploadingDataToAncestry, project.Artifacts != null ? project.Artifacts.Count : 0);

        writer.ClearIndex();

        var mediaSourceIDListIdList = new Dictionary<Tuple<string, string>, List<MediaPointer>>();
        {
          // The writer returns successive media batches until it returns null, and ClearIndex was
          // called before the loop so it starts from the first batch.
          var mediaRequest = writer.CreateOrModifyMediaRequest(project.Artifacts, null);
          var fail = false;
          while (mediaRequest != null)
          {
            var uploadContainerProvider = new UpdateContainerProvider(mediaRequest);
            var mediaResponse = uploadContainerProvider.SendRequest();
            // A batch counts as accepted only with a non-null add-media response and error code 0;
            // anything else is logged and aborts the upload with an exception.
            if (mediaResponse?.AddMediaResponse != null && mediaResponse.AddMediaResponse.ErrorCode == 0)
            {
              mediaRequest = writer.CreateOrModifyMediaRequest(project.Artifacts, null);
              IncrementCurrentProgress(downloadedMediaAncestryTreeIdList.Count, "");
            }
            else
            {
              SyncLog.AddLogEntry("Error attaching Media to Tree :" + mediaResponse.ToJson());
              fail = true;
              break;
            }
          }
          if (fail)
            throw new Exception("Media attach to Tree Error");
        }

      }


      #endregion Upload Artifacts    
      IncrementTotalProgress();

      #region Repositories

      // Repositories are sent in batches; only non-empty containers are sent. The returned
      // local-id to Gid pairs are collected and then written into the project and into
      // repositoryMap, which the sources stage uses.
      if (!_isCancelling && project.Repositories != null && project.Repositories.Count > 0)
      {
        intervalCount = 0;
        IncrementTotalProgress();
        SetupCurrentProgress(GlobalStrings.UploadingDataToAncestry, project.Repositories != null ? project.Repositories.Count : 0);

        {
          Dictionary<string, Gid> repositoryIdGidMap = new Dictionary<string, Gid>();

          writer.ClearIndex();
          var repositoriesRequest = writer.CreateRepositories(project.Repositories);
          while (repositoriesRequest != null)
          {
            if (repositoriesRequest.Container?.Repositories?.Count > 0)
            {
              var uploadContainerProvider = new UpdateContainerProvider(repositoriesRequest);
              // A cancel during this loop marks the run as failed and leaves the loop; the ids
              // gathered so far are still applied below.
              if (_isCancelling)
              {
                _success = false;
                break;
              }
              var repositoriesResponse = uploadContainerProvider.SendRequest();
              if (repositoriesResponse != null)
              {
                var addCitationRepositoriesResponse = repositoriesResponse.AddCitationRepositoriesResponse;
                if (addCitationRepositoriesResponse != null && addCitationRepositoriesResponse.GidMap != null)
                {
                  foreach (var item in addCitationRepositoriesResponse.GidMap)
                    repositoryIdGidMap.Add(item.Key, item.Value);
                }
              }
            }
            intervalCount++;
            repositoriesRequest = writer.CreateRepositories(project.Repositories);
            IncrementCurrentProgress(repositoryIdGidMap.Count, "");
          }
          // Fills repositoryMap so that the sources stage can point sources at the uploaded
          // repositories.
          writer.UpdateProjectRepositories(repositoryIdGidMap, ref project, ref repositoryMap);
        }
      }

      #endregion Repositories

      IncrementTotalProgress();
      #region Sorces

      // Same batching pattern as repositories, with each source linked through repositoryMap; the
      // result fills sourceMap for the citations stage.
      if (!_isCancelling && project.Sources != null && project.Sources.Count > 0)
      {
        SetupCurrentProgress(GlobalStrings.UploadingDataToAncestry, project.Sources != null ? project.Sources.Count : 0);

        intervalCount = 0;
        {
          Dictionary<string, Gid> sourceIdGidMap = new Dictionary<string, Gid>();

          writer.ClearIndex();
          var sourcesRequest = writer.CreateSources(project.Sources, repositoryMap);
          while (sourcesRequest != null)
          {
            if (sourcesRequest.Container?.Sources?.Count > 0)
            {
              var uploadContainerProvider = new UpdateContainerProvider(sourcesRequest);
              if (_isCancelling)
              {
                _success = false;
                break;
              }
              var sourcesResponse = uploadContainerProvider.SendRequest();
              if (sourcesResponse != null)
              {
                var addCitationSourcesResponse = sourcesResponse.AddCitationSourcesResponse;
                if (addCitationSourcesResponse != null && addCitationSourcesResponse.GidMap != null)
                {
                  foreach (var item in addCitationSourcesResponse.GidMap)
                    sourceIdGidMap.Add(item.Key, item.Value);
                }
              }
            }
            sourcesRequest = writer.CreateSources(project.Sources, repositoryMap);
            intervalCount++;
            IncrementCurrentProgress(sourceIdGidMap.Count, "");
          }
          // Fills sourceMap so that citations can reference the uploaded sources.
          writer.UpdateProjectSources(sourceIdGidMap, ref project, ref sourceMap);
        }
      }

      #endregion Sorces
      IncrementTotalProgress();

      #region People

      // Creates the people in parallel batches of 100; the resulting id map is given to the writer
      // for every later request that refers to a person.
      if (!_isCancelling && project.People != null && project.People.Count > 0)
      {
        SetupCurrentProgress(GlobalStrings.UploadingDataToAncestry, project.People != null ? project.People.Count : 0);
        mapGidManual = MakeEmptyPersonItemsAncestryTree(project.People, writer);
        writer.MapGid = mapGidManual;
      }

      #endregion people
      IncrementTotalProgress();

      #region Citations

      // All citation request pairs are built first on this thread and queued, each pairing a
      // create request with an optional follow-up update; the queue is then sent in parallel.
      if (!_isCancelling && project.People != null && project.People.Count > 0)
      {
        Queue<Tuple<API3UpdateContainerRequest, API3UpdateContainerRequest>> requestCitationsUpdateCitationsLists = new Queue<Tuple<API3UpdateContainerRequest, API3UpdateContainerRequest>>();
        Dictionary<string, Gid> citationIdGidMap = new Dictionary<string, Gid>();
        Dictionary<string, string> citationIdMap = new Dictionary<string, string>();
        Dictionary<string, string> citationRelativeIdMap = new Dictionary<string, string>();

        intervalCount = 0;

        {
          writer.ClearIndex();
          API3UpdateContainerRequest updateCitationsRequest = null;
          var citationsConteinerRequest = writer.CreatePersonCitations(project.People, sourceMap, ref
            citationIdMap, ref updateCitationsRequest, ref citationRelativeIdMap);
          while (citationsConteinerRequest != null)
          {
            requestCitationsUpdateCitationsLists.Enqueue(new Tuple<API3UpdateContainerRequest, API3UpdateContainerRequest>(citationsConteinerRequest,
              updateCitationsRequest));
            intervalCount++;
            // Reset so that each create request gets only its own follow-up request from the
            // writer.
            updateCitationsRequest = null;
            citationsConteinerRequest = writer.CreatePersonCitations(project.People, sourceMap, ref
              citationIdMap, ref updateCitationsRequest, ref citationRelativeIdMap);
            IncrementCurrentProgress(project.People.Count, "");
          }

          SetupCurrentProgress(GlobalStrings.UploadingDataToAncestry, requestCitationsUpdateCitationsLists != null ? requestCitationsUpdateCitationsLists.Count : 0);
          // After the parallel send, the returned Gids produce citationMap and the
          // fact-to-citation maps used by the person update stage.
          citationIdGidMap = MakeCitationsInItemsAncestryTree(requestCitationsUpdateCitationsLists);
          writer.UpdateProjectCitations(citationIdGidMap, citationIdMap, ref project, ref citationMap, ref factToCitations, ref factCitationsDeleted);
        }
      }

      #endregion Citations
      IncrementTotalProgress();

      #region Persons
      // Person updates need the fact-to-citation maps from the citations stage, so this stage must
      // come after it.
      if (!_isCancelling && project.People != null && project.People.Count > 0)
      {
        SetupCurrentProgress(GlobalStrings.UploadingDataToAncestry, project.People != null ? project.People.Count : 0);

        writer.ClearIndex();
        writer.FactToCitations = factToCitations;
        writer.FactToCitationsDeleted = factCitationsDeleted;
        mapAttributeIdManual = MakeUpdatePersonItemsAncestryTree(project.People, writer);
      }

      #endregion Persons
      IncrementTotalProgress();

      #region UpdateRootPersonRequst

      // The root person is set only once a tree id exists; the response is not checked.
      if (!_isCancelling && !string.IsNullOrWhiteSpace(project.RootPerson) && writer.TreeID != 0)
      {
        var updateTreeRequestProvider = new UpdateContainerProvider(writer.GetUpdateRootPersonRequst(project.RootPerson, 0, null));
        var spr = updateTreeRequestProvider.SendRequest();
      }

      #endregion UpdateTree
      IncrementTotalProgress();

      #region UpdateTree

      // Tree-level details are applied last, again only when a tree id exists.
      if (!_isCancelling && writer.TreeID != 0)
      {
        var updateTreeRequestProvider = new UpdateContainerProvider(writer.GetUpdateTreeRequest(project, options));
        var successResponse = updateTreeRequestProvider.SendRequest();
      }

      #endregion UpdateTree

      #region ImportMappingsBulk

      // Progress handlers are attached only for the mapping import. The attribute id map is
      // applied to the project before the mappings are imported from it.
      if (!_isCancelling)
      {
        _syncManager.MappingsImportProgress += _syncManager_MappingsImportProgress;
        _syncManager.MappingsImportStarting += _syncManager_MappingsImportStarting;
        _syncManager.OnMappingsImportStarting(syncState);
        writer.UpdateProject(mapAttributeIdManual, ref project);
        _syncManager.ImportMappingsBulk(project);
        _syncManager.MappingsImportStarting -= _syncManager_MappingsImportStarting;
        _syncManager.MappingsImportProgress -= _syncManager_MappingsImportProgress;
      }

      #endregion ImportMappingsBulk

      IncrementTotalProgress();

      // At this point success depends only on cancellation, because a failing stage above throws.
      _success = !_isCancelling;

      syncState.HintsSyncState = HintsSyncState.PendingDescription;
      syncState.IsSyncing = true;
      syncState.Status = new SyncStatus { State = SyncState.Success };
      syncState.SyncEnd = DateTime.UtcNow;
      syncState.TaskType = SyncType.BulkUpload;
      syncState.LastSync = DateTime.UtcNow;

      // The state is saved now, then saved again after the tree's modified date is read, so both
      // stores end with that date.
      UpdateSyncState(syncState, _success);

      MemberTreeAttributes attributes = null;
      if (_success)
      {
        // A missing attribute result turns the run into a failure.
        attributes = _syncService.GetTreeAttributes(syncState.TreeId, true);
        if (attributes != null)
          syncState.TreeModified = attributes.DateModified;
        else
          _success = false;
      }

      UpdateSyncState(syncState, _success);

      if (_success)
      {
        // The stored state is validated against the tree's attributes only after a successful run.
        _syncManager.ValidateSyncState(attributes, syncState, null);
      }
    }


    /// <summary>
    /// Delegates to the shared uploader, passing the lists it fills with failed ids and uploaded
    /// media, the unsupported-media callback and the task and failure limits.
    /// </summary>
    private void ProcessUploadMediaToAncestry(ref Project project,
      List<MediaUploaded> mediaToUpload,
      List<Tuple<int, Exception>> failedMediaIDs,
      Dictionary<string, string> successMedias)
    {

      API3MediaFilesUploader.Instance.ProcessUploadMediaToAncestry(ref project,
          mediaToUpload,
          failedMediaIDs,
          successMedias,
        OnUnsupportedMedia,
          MAX_TASK_COUNT,
          MAX_FAIL_COUNT);
    }



    /// <summary>
    /// create empty citations on Ancesty tree
    /// </summary>
    /// <param name="requestCitationsUpdateCitationsLists">List of the citations with citationRequests</param>
    /// <returns>Citaion ID map</returns>
    private Dictionary<string, Gid> MakeCitationsInItemsAncestryTree(Queue<Tuple<API3UpdateContainerRequest, API3UpdateContainerRequest>> requestCitationsUpdateCitationsLists)
    {
      // Sends the queued citation requests from several tasks, one task per 5 requests plus one,
      // capped at MAX_TASK_COUNT. For example, 0 requests give 1 task, 23 give 5 and 100 give 10.
      // Per-task results are merged at the end.
      var citationIdGidMap = new Dictionary<string, Gid>();

      var CitationIdGidMapList = new List<Dictionary<string, Gid>>();
      object mapResultListLocker = new object();
      object updateCitationsBlocker = new object();

      var totalRequests = requestCitationsUpdateCitationsLists.Count;
      // At least one task
      int maxMakeCitationTasksCount = totalRequests / 5 + 1;
      if (maxMakeCitationTasksCount > MAX_TASK_COUNT) maxMakeCitationTasksCount = MAX_TASK_COUNT;

      // Process each request to create and update citations
      Action updateCitations = delegate
      {
        // Each task dequeues one pair under the lock, sends the create request, writes the
        // returned Gids into the follow-up request's citations and sends the follow-up, until the
        // queue is empty.
        Tuple<API3UpdateContainerRequest, API3UpdateContainerRequest> request = null;
        do
        {

          lock (updateCitationsBlocker)
          {
            if (requestCitationsUpdateCitationsLists.Count > 0)
            {
              request = requestCitationsUpdateCitationsLists.Dequeue();
              // Progress is reported as the number of pairs taken so far, inside the same lock, so
              // the values stay ordered.
              IncrementCurrentProgress(totalRequests - requestCitationsUpdateCitationsLists.Count, "");
            }
            else
            {
              // This break leaves the do-while loop, ending the task once the queue is empty.
              break;
            }
          }
          var provider1 = new UpdateContainerProvider(request.Item1);
          // A cancel makes the task return, leaving any remaining queue items unsent.
          if (_isCancelling)
            return;
          var addingResponse = provider1.SendRequest();
          if (addingResponse != null)
          {
            var AC = addingResponse.AddCitationsResponse;
            if (AC != null && AC.GidMap != null)
            {
              lock (mapResultListLocker)
              {
                // The result list is shared across tasks, so additions are locked.
                CitationIdGidMapList.Add(AC.GidMap);
              }
              foreach (var tmpCitation in request.Item2.Container.Citations)
              {
                // Placeholder Gids are looked up by their V value and replaced with the Gids the
                // server assigned.
                if (AC.GidMap.ContainsKey(tmpCitation.Gid.V))
                {
                  tmpCitation.Gid = AC.GidMap[tmpCitation.Gid.V];
                }
              }
              var provider2 = new UpdateContainerProvider(request.Item2);
              provider2.SendRequest();
            }
          }
          if (_isCancelling)
            return;
        }
        while (request != null);
      };

      // Store all tasks, so we can later merge the results when they are finished.
      var MakeCitationsTasks = new Task[maxMakeCitationTasksCount];
      for (var i = 0; i < maxMakeCitationTasksCount; i++)
      {
        // Each task starts on the thread pool; WaitAll rethrows a task's exception wrapped in an
        // AggregateException.
        MakeCitationsTasks[i] = new Task(updateCitations);
        MakeCitationsTasks[i].Start();
      }
      Task.WaitAll(MakeCitationsTasks);

      // Add all entries to Dict.
      foreach (var collected in CitationIdGidMapList)
      {
        foreach (var item in collected)
        {
          // On a key that appears in more than one result, the first value wins.
          if (!citationIdGidMap.ContainsKey(item.Key))
            citationIdGidMap.Add(item.Key, item.Value);
        }
      }

      return citationIdGidMap;
    }


    /// <summary>
    /// Creates empty person records in chunks of 100 by start index, using one task per 500 people
    /// plus one, capped at MAX_TASK_COUNT. For example, 250 people give starts 0, 100 and 200 and 1
    /// task; 2600 people give 6 tasks. Returns the merged person id to Gid map.
    /// </summary>
    private Dictionary<string, Gid> MakeEmptyPersonItemsAncestryTree(List<Person> people, AP3TreesDataWriter writer)
    {
      var personIdGidMapList = new List<Dictionary<string, Gid>>();
      object mapResultListLocker = new object();

      var intervals = new Queue<int>();
      object intervalsBlocker = new object();

      var personIdGidMap = new Dictionary<string, Gid>();

      int totalPeopleCount = people.Count;
      // At least one task
      int maxMakePersonTasksCount = people.Count / 500 + 1;
      if (maxMakePersonTasksCount > MAX_TASK_COUNT) maxMakePersonTasksCount = MAX_TASK_COUNT;

      for (int i1 = 0; i1 < totalPeopleCount; i1 += 100)
      {
        intervals.Enqueue(i1);
      }

      // Process each interval to populate an empty Ancestry tree and extract the results.
      Action populateEmptyTreeWithPeopleAndGetPersonIdTreeIdMap = delegate
      {
        int interval = -1;
        // Each task reuses a single provider, swapping in a new request for each chunk.
        var peopleRequest = new CreatePersonsServiceProvider();
        do
        {
          lock (intervalsBlocker)
          {
            if (intervals.Count > 0)
            {
              interval = intervals.Dequeue();
              // Progress is estimated as the total minus 100 per remaining chunk; for example,
              // with 250 people and 2 chunks left this gives 50.
              IncrementCurrentProgress(totalPeopleCount - intervals.Count * 100, "");
            }
            else
            {
              interval = -1;
            }
          }

          if (_isCancelling)
            break;

          if (interval == -1)
            return;

          var endPersonIntervalIndex = interval + 100;
          // The end index is exclusive and clamped; a chunk starting at 200 of 250 people covers
          // 200 to 249.
          if (endPersonIntervalIndex >= people.Count)
            endPersonIntervalIndex = people.Count;

          var apiRequest = writer.CreatePersonsRequest(people, 0, interval, endPersonIntervalIndex);
          // A null request from the writer stops this task only; the other tasks keep draining the
          // queue.
          if (_isCancelling || apiRequest == null)
            break;
          peopleRequest.PersonsRequest = apiRequest;
          var response = peopleRequest.SendRequest();
          if (response != null)
          {
            lock(mapResultListLocker)
              personIdGidMapList.Add(response.GidMap);
          }
        }
        while (interval > -1);
      };

      // Store all tasks, so we can later merge the results when they are finished.
      var MakeEmptyPersonsTasks = new Task[maxMakePersonTasksCount];
      for (var i2 = 0; i2 < maxMakePersonTasksCount; i2++)
      {
        MakeEmptyPersonsTasks[i2] = new Task(populateEmptyTreeWithPeopleAndGetPersonIdTreeIdMap);
        MakeEmptyPersonsTasks[i2].Start();
      }
      Task.WaitAll(MakeEmptyPersonsTasks);

      // Add all entries to Dict.
      foreach (var collected in personIdGidMapList)
      {
        foreach (var item in collected)
        {
          if (!personIdGidMap.ContainsKey(item.Key))
            personIdGidMap.Add(item.Key, item.Value);
        }
      }

      // The bar ends at the number of people that were mapped.
      IncrementCurrentProgress(personIdGidMap.Count, "");

      return personIdGidMap;
    }

    /// <summary>
    /// Updates people in the same 100-person chunks and task count as
    /// MakeEmptyPersonItemsAncestryTree. For each chunk it sends every container request and
    /// collects the returned attribute id maps, then rewrites gender ids in the chunk's follow-up
    /// request and sends that once. Returns the merged attribute id map.
    /// </summary>
    private Dictionary<string, string> MakeUpdatePersonItemsAncestryTree(List<Person> people, AP3TreesDataWriter writer)
    {
      var personAttributeIdMapList = new List<Dictionary<string, string>>();
      object mapResultListLocker = new object();

      var intervals = new Queue<int>();
      object intervalsBlocker = new object();

      var personAttributeIdMap = new Dictionary<string, string>();

      int totalPeopleCount = people.Count;
      // At least one task
      int maxPersonTasksCount = people.Count / 500 + 1;
      if (maxPersonTasksCount > MAX_TASK_COUNT) maxPersonTasksCount = MAX_TASK_COUNT;

      // The sync id from the manager's settings is passed to the writer; it is null when there are
      // no settings.
      var sessionId = _syncManager.GetSettings()?.FTMSyncID;

      for (int i1 = 0; i1 < totalPeopleCount; i1 += 100)
      {
        intervals.Enqueue(i1);
      }

      // Process each interval to make sure person attributes are linked to the specified citations.
      Action linkPersonCitationsWithPersons = delegate
      {
        int interval = -1;
        var provider1 = new UpdatePersonsServiceProvider();
        do
        {
          lock (intervalsBlocker)
          {
            if (intervals.Count > 0)
            {
              interval = intervals.Dequeue();
              IncrementCurrentProgress(totalPeopleCount - intervals.Count * 100, "");
            }
            else
            {
              interval = -1;
            }
          }

          if (_isCancelling || interval == -1)
            break;

          var endPersonIntervalIndex = interval + 100;
          if (endPersonIntervalIndex >= people.Count)
            endPersonIntervalIndex = people.Count;
          Dictionary<string, string> personIdMap = new Dictionary<string, string>();
          List<API3UpdateContainerRequest> updatePersonLists = new List<API3UpdateContainerRequest>();
          API3UpdateContainerRequest updateTasks = null;
          // The writer builds the chunk's container requests and may also return a follow-up
          // request in updateTasks.
          updatePersonLists = writer.GetPersonsRequestContainerList(people, ref updateTasks, ref personIdMap, ref updatePersonLists, false, sessionId, out DummyFactList dummyFacts, null, interval, endPersonIntervalIndex);
         
          foreach (var updatePersonsRequest in updatePersonLists)
          {
            if (_isCancelling)
              break;

            if (updatePersonLists == null)
              break;
            // Send the request and try to get the person settings
            var UpdateContainerRequest = new UpdateContainerProvider(updatePersonsRequest);
            if (_isCancelling)
              break;
            var response = UpdateContainerRequest.SendRequest();
            if (response != null)
            {
              var updatePersonsResponse = response;
              if (updatePersonsResponse.UpdatePersonsResponse != null &&
                  updatePersonsResponse.UpdatePersonsResponse.AttributeIdMap != null)
              {
                lock (mapResultListLocker)
                  personAttributeIdMapList.Add(updatePersonsResponse.UpdatePersonsResponse.AttributeIdMap);

                if (updateTasks != null)
                {
                  foreach (var person in updateTasks.Container.Persons)
                  {
                    if (_isCancelling)
                      break;

                    foreach (var gender in person.Genders)
                    {
                      // Local gender ids are replaced with the attribute ids the server returned,
                      // so the follow-up request refers to the stored attributes.
                      if (updatePersonsResponse.UpdatePersonsResponse.AttributeIdMap.ContainsKey(gender.Id))
                      {
                        gender.Id = updatePersonsResponse.UpdatePersonsResponse.AttributeIdMap[gender.Id];
                      }
                      if (_isCancelling)
                        break;
                    }
                  }
                  if (_isCancelling)
                    break;
                }
              }
            }
          }

        // The follow-up request is sent once per chunk, after all of that chunk's container
        // requests, and is skipped on cancel.
        if (!_isCancelling)
          {
            if (updateTasks?.Container?.Persons != null)
            {
              var UpdateContainerUpdateGenderRequest = new UpdateContainerProvider(updateTasks);
              UpdateContainerUpdateGenderRequest.SendRequest();
            }
          }
        }
        while (interval > -1);
      };

      // Store all tasks, so we can later merge the results when they are finished.
      var MakeLinkCitationsWithPersonsTasks = new Task[maxPersonTasksCount];
      for (var i2 = 0; i2 < maxPersonTasksCount; i2++)
      {
        MakeLinkCitationsWithPersonsTasks[i2] = new Task(linkPersonCitationsWithPersons);
        MakeLinkCitationsWithPersonsTasks[i2].Start();
      }
      Task.WaitAll(MakeLinkCitationsWithPersonsTasks);

      // Add all entries to Dict.
      foreach (var collected in personAttributeIdMapList)
      {
        foreach (var item in collected)
        {
          // On a key that appears in more than one result, the first value wins.
          if (!personAttributeIdMap.ContainsKey(item.Key))
            personAttributeIdMap.Add(item.Key, item.Value);
        }
      }

      IncrementCurrentProgress(people.Count, "");

      return personAttributeIdMap;
    }

    /// <summary>
    /// Mapping import starts a new overall step and resets the current bar.
    /// </summary>
    private void _syncManager_MappingsImportStarting(object sender, EventArgs<FtmSyncState> e)
    {
      IncrementTotalProgress();
      IncrementCurrentProgress(0, "");
    }

    private void _syncManager_MappingsImportProgress(object sender, EventArgs<int> e)
    {
      IncrementCurrentProgress(e.Data, "");
    }

    /// <summary>
    /// Pushes the state to the sync manager and then to both SyncProjects stores, selected by the
    /// constructor flag; each store is disposed by its using block.
    /// </summary>
    private void UpdateSyncState(FtmSyncState syncState, bool syncFinished = false)
    {
      if (_syncManager != null)
        _syncManager.UpdateFtmState(syncState, syncFinished, true);
      using (var projects = new SyncProjects(false))
      {
        projects.UpdateProject(syncState);
      }
      using (var projects = new SyncProjects(true))
      {
        projects.UpdateProject(syncState);
      }
    }

    /// <summary>
    /// Handles completion of an upload. It logs and fails on a reported error, and otherwise reads
    /// the tree id from the current state. On cancel it clears mappings and removes the project
    /// records from both stores and the tree itself. Each cleanup step swallows its own errors so
    /// that the next one still runs.
    /// </summary>
    private void _syncManager_UploadComplete(object sender, EventArgs<FtmSyncState> e)
    {
      if (_syncManager != null)
      {
        AddSyncLogEntry("BulkUpload complete");
        FtmSyncState state = null;
        var error = _syncManager.GetLastError();
        long treeId = 0;
        if (error != null)
        {
          SyncLog.AddLogEntry(error);
          _success = false;
        }
        else
        {
          try
          {
            state = _syncManager.GetCurrentState();
            if (state != null)
              treeId = state.TreeId;
            AddSyncLogEntry("Get state in sync db", state);
          }
          catch
          {
          }
        }
        if (IsCancelling)
        {
          _success = false;
          try
          {
            AddSyncLogEntry("User canceled. Clear sync mappings.");
            _syncManager.ClearMappings();
          }
          catch
          {
          }

          // The tree id is non-zero only if the state could be read, so nothing is removed when no
          // tree is known.
          if (treeId > 0)
          {
            try
            {
              AddSyncLogEntry("User canceled. Remove tree from AMT with TreeId: " + treeId, state);           
              using (var projects = new SyncProjects(true))
              {
                projects.RemoveProject(treeId);
                projects.SaveChanges();
              }
              using (var projects = new SyncProjects(false))
              {
                projects.RemoveProject(treeId);
                projects.SaveChanges();
              }
              _syncManager.RemoveTree(treeId);
            }
            catch
            {
            }
          }
        }
        else if (treeId > 0)
        {
          AddSyncLogEntry("Generate PersonData for hint pushing");
        }
      }
    }

    /// <summary>
    /// Sets the cancel flags read by the exporter, the upload stages and the parallel tasks, marks
    /// the run as failed and closes the dialog with Cancel.
    /// </summary>
    private void CancelExport(object sender, EventArgs e)
    {
      AddSyncLogEntry("User canceled export");
      _success = false;
      _exporter.IsCancelling = true;
      _isCancelling = true;

      try
      {
        // The event may arrive off the UI thread, so the close is marshalled through BeginInvoke
        // when needed.
        if (InvokeRequired)
          BeginInvoke(new MethodInvoker(delegate { DialogResult = DialogResult.Cancel; }));
        else
          DialogResult = DialogResult.Cancel;
      }
      catch (InvalidOperationException)
      {
      }
    }

    /// <summary>
    /// Sets the form's background, client size, margin and name.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // BulkUploadProgressDialog
      // 
      this.BackColor = System.Drawing.SystemColors.Window;
      this.ClientSize = new System.Drawing.Size(786, 418);
      this.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
      this.Name = "BulkUploadProgressDialog";

      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// All log entries go through SyncLog, optionally with the sync state attached.
    /// </summary>
    private void AddSyncLogEntry(string message, FtmSyncState state = null)
    {
      SyncLog.AddLogEntry(message, state);
    }

    /// <summary>
    /// Sends one telemetry event with the exported item counts and this project's earlier bulk
    /// attempt and success counts, which are 0 when no record exists. It is skipped when
    /// instrumentation is off or there is no project, and any error is swallowed so telemetry
    /// cannot stop the upload.
    /// </summary>
    private void DoInstrumentDetails()
    {
      if (!InstrumentationTracer.InstrumentationOn || _exporter == null || _exporter.Project == null)
        return;
      try
      {
        // Existing statistics are used when set; otherwise they are computed here from the
        // exported project.
        var stats = _exporter.Project.Statistics ??
                    Statistics.CalculateStatistics(_exporter.Project);
        Dictionary<string, string> customValues = new Dictionary<string, string>();
        customValues.Add("SBUD_People", stats.People.ToString());
        customValues.Add("SBUD_Facts", stats.Facts.ToString());
        customValues.Add("SBUD_Citations", stats.Citations.ToString());
        customValues.Add("SBUD_Relationships", stats.Relationships.ToString());
        customValues.Add("SBUD_Notes", stats.Notes.ToString());
        customValues.Add("SBUD_Sources", stats.Sources.ToString());
        customValues.Add("SBUD_Repositories", stats.Repositories.ToString());
        customValues.Add("SBUD_Media", stats.Artifacts.ToString());
        var attempts = 0;
        var successes = 0;
        using (var ts = new TreeStatistics())
        {
          var treeStats = ts.FindProject(FileUtils.FtmProjectId, true);
          if (treeStats != null)
          {
            attempts = treeStats.BulkAttemptCount;
            successes = treeStats.BulkSuccessCount;
          }
        }
        customValues.Add("SBUD_PreviousBulkAttempts", attempts.ToString());
        customValues.Add("SBUD_PreviousBulkSuccesses", successes.ToString());
        InstrumentationTracer.TraceEvent(TraceEventType.Information, (int) TraceEventId.BulkUploadStarted,
          "Sync.BulkUpDetails", customValues);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Replaces the form's content with a WPF detail view bound to a new view model, then sets its
    /// heading text.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      var viemodel = new BulkUploadViewModel();
      SubstituteContenteByWPFView(new DetailedSyncInfoControl(), viemodel, 50, offsetY: -15);
      viemodel.TopText = GlobalStrings.UploadingFTMTreeToAncestry;
    }

    /// <summary>
    /// Callback from the media uploader; it tells the manager to ignore that media id, and does
    /// nothing without a manager.
    /// </summary>
    private void OnUnsupportedMedia(int mediaID)
    {
      _syncManager?.IgnoreUnsupportedMedia(mediaID);
    }

    /// <summary>
    /// Set by the upload worker; it stays null if that worker fails before the entity is built.
    /// </summary>
    public SpecificSyncEntities.IUploadSyncEntity SyncEntity { get; private set; }
  }
}
