using FTM.Data;
using FTM.Data.DB;
using FTM.Data.NextDB;
using FTM.Services;
using FTM.Shared;
using static FTM.Shared.PowerManagment;
using FTM.Sync.Data;
using FTM.Sync.Manager;
using FTM.Sync.Manager.SpecificSyncEntities;
using FTM.Sync.Shared;
using FTM.Sync.Shared.API3;
using Sync.ATM3;
using Sync.ATM3.JSON;
using Sync.ATM3.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WebServiceProxies;
using WebServiceProxies.API3;
using WebServiceProxies.API3.Exception;
using ServiceProvider = WebServiceProxies.API3.ServiceProvider;
using Person = FTM.Sync.Data.Person;

namespace FTM.UI.PlanModule.SpecificSyncEntities
{
    /// <summary>
    /// Each ExecuteAsync call overwrites _cancellationToken and resets _currentStep to 1, and each
    /// bulk run clears _mediaFilesErrors, so the counters and media warnings of an earlier run on
    /// the same instance do not carry over.
    /// </summary>
    public class BulkUploadEntity : IUploadSyncEntity
    {
        /// <summary>
        /// Handed to the media uploader as its failure limit and also used as the number of retry
        /// rounds for failed persons: if persons still fail after three rounds, the upload throws.
        /// </summary>
        private const int MAX_FAIL_COUNT = 3;
        /// <summary>
        /// Upper bound on parallel workers in the person and citation stages, also handed to the
        /// media uploader; the stage formulas are capped here, so 400 people give 400/20 + 1 = 21
        /// workers, cut to 15.
        /// </summary>
        private const int MAX_TASK_COUNT = 15;

        /// <summary>
        /// The project given to the constructor. API3BulkUpload passes its parameter by ref to
        /// writer and uploader calls; a reassignment there changes only that parameter, not this
        /// field.
        /// </summary>
        private Project _project;
        /// <summary>
        /// Supplies tree name, rights and the project file name; checked for null in the
        /// constructor.
        /// </summary>
        private SyncImportOptions _options;
        /// <summary>
        /// Every state update, mapping import, setting change and cleanup of the run goes through
        /// this manager.
        /// </summary>
        private SyncManager _syncManager;
        /// <summary>
        /// Media files to send before the tree is created; may be null, which API3BulkUpload treats
        /// as no media.
        /// </summary>
        private List<MediaUploaded> _mediaToUpload;
        
        /// <summary>
        /// Local project id, passed to UpdateSyncState when the task starts.
        /// </summary>
        private Guid _projectID;
        /// <summary>
        /// Media upload failures keyed by media id, holding the exception and the file path. Only
        /// the first failure per id is kept, and the map is logged as warnings at the end of a
        /// successful bulk run when a database is present.
        /// </summary>
        private readonly Dictionary<int, Tuple<Exception, string>> _mediaFilesErrors = new Dictionary<int, Tuple<Exception, string>>();

        /// <summary>
        /// Set by ExecuteAsync and read by every stage and worker thread; cancellation is only
        /// polled, so each stage stops at its next check rather than at once.
        /// </summary>
        private CancellationToken _cancellationToken;

        /// <summary>
        /// Fixed at 13 by the constructor, while _currentStep starts at 1 in every run and rises by
        /// one on each IncrementTotalProgress call.
        /// </summary>
        private int _totalSteps;
        private int _currentStep;

        /// <summary>
        /// Database of the local project, or null when no DataManager was given; when null, the
        /// pending tree id is neither saved nor read and media warnings are not logged.
        /// </summary>
        private IFtmDatabaseNext _dbFrom;

        /// <summary>
        /// State of the detailed progress bar: SetupCurrentProgress resets it per stage and the
        /// increment and media handlers move it; the description is also overwritten by
        /// UpdateStepText, so later ClarificationExecutionProgress events carry the latest text.
        /// </summary>
        private int _currentDetailedStep;
        private int _maximumDetailedStep;
        private string _detailedStepDescription;
        private bool _isDetailedStepCountUnknow;

        /// <summary>
        /// Only syncManager, project and options are required; mediaToUpload and dataManager may be
        /// null. Nothing is sent until ExecuteAsync is called.
        /// </summary>
        public BulkUploadEntity(SyncManager syncManager, Guid projectID, Project project, List<MediaUploaded> mediaToUpload, SyncImportOptions options, DataManager dataManager)
        {
            if (syncManager == null)
                throw new ArgumentNullException(nameof(syncManager));
            if (project == null)
                throw new ArgumentNullException(nameof(project));
            if (options == null)
                throw new ArgumentNullException(nameof(options));

            _syncManager = syncManager;
            _projectID = projectID;
            _project = project;
            _options = options;
            _mediaToUpload = mediaToUpload;
            // A null dataManager leaves _dbFrom null, which makes the pending-tree bookkeeping and
            // the final media warnings no-ops.
            _dbFrom = dataManager?.NextDB;
            // Thirteen matches the counter's end value: it starts at 1, the main flow calls
            // IncrementTotalProgress eleven times and the mappings-start handler once more when it
            // fires, giving 1 + 12 = 13.
            _totalSteps = 13;
        }

        /// <summary>
        /// Overall progress as (total steps, current step, text); at the start it is raised with
        /// step 0 and then step 1.
        /// </summary>
        public event EventHandler<Tuple<int, int, string>> ExecutionProgress;
        /// <summary>
        /// Raised with the final result from the task's finally block, and with false from
        /// ExecuteAsync itself when the token is found canceled after the task is created.
        /// </summary>
        public event EventHandler<bool> ExecutionDone;
        /// <summary>
        /// Detailed progress as (maximum, current position, description, count unknown), raised by
        /// SetupCurrentProgress and the increment methods.
        /// </summary>
        public event EventHandler<Tuple<int, int, string, bool>> ClarificationExecutionProgress;
        /// <summary>
        /// Step-bar events: ChangeStepText carries text only, NotifyStepValueChanged a value only,
        /// and ResetStepProgress is raised only by ResetStepProgressMaxValueAndText.
        /// </summary>
        public event EventHandler<ProcessEventArgs> ChangeStepText;
        public event EventHandler<ProcessEventArgs> ResetStepProgress;
        public event EventHandler<ProcessEventArgs> NotifyStepValueChanged;

        /// <summary>
        /// Raises the text event and remembers the text, so the next ClarificationExecutionProgress
        /// event from IncrementCurrentProgress or IncrementCurrentProgressByValue reuses it as the
        /// description. Called from parallel workers inside their progress locks as well as from
        /// the main flow.
        /// </summary>
        private void UpdateStepText(string text)
        {
            ChangeStepText?.Invoke(this, new ProcessEventArgs(text));
            _detailedStepDescription = text;
        }

        /// <summary>
        /// Resets the step bar to position 0 with a new maximum and text.
        /// </summary>
        private void ResetStepProgressMaxValueAndText(string text, int maxValue)
        {
            ResetStepProgress?.Invoke(this, new ProcessEventArgs(text, 0, maxValue));
        }

        /// <summary>
        /// Sends a raw position to the step bar without touching _currentDetailedStep; the parallel
        /// stages pass their own running totals here.
        /// </summary>
        private void ChangeStepProgressValue(int value)
        {
            NotifyStepValueChanged?.Invoke(this, new ProcessEventArgs(value));
        }

        public string AcomTreeName
        {
            get { return _options.TreeName; }
        }

        public Project Project
        {
            get { return _project; }
        }

        /// <summary>
        /// Runs the whole upload on a long-running task and returns it; the task result is true
        /// only when both the bulk upload and the completion check succeed. Exceptions from the
        /// upload are caught inside the task, logged and turned into false, and they trigger
        /// removal or clearing of the sync.
        /// </summary>
        public Task<bool> ExecuteAsync(CancellationToken cancellationToken)
        {
            _cancellationToken = cancellationToken;
            
            var resultTask = Task<bool>.Factory.StartNew(
                () =>
                {
                    _currentStep = 1;
                    bool result = false;
                    FtmSyncState syncState = null;
                    try
                    {
                        // When the user is not logged in nothing is sent and the result stays
                        // false, though ExecutionDone still fires from the finally block.
                        if (FTMSecurity.IsLoggedIn)
                        {
                            // Registers project id, tree name and rights with the sync manager
                            // before reading the state back; if no state comes back, syncState
                            // stays null and API3BulkUpload returns false at once.
                            _syncManager.UpdateSyncState(_projectID, _options.TreeName, _options.TreeRights);
                            syncState = _syncManager.GetCurrentState();

                            // Two events at the start: step 0 lets listeners reset their bars,
                            // then step 1 marks the upload as begun.
                            ExecutionProgress?.Invoke(this, new Tuple<int, int, string>(_totalSteps, 0, Common.Properties.Resources.UploadingToAncestry));
                            ExecutionProgress?.Invoke(this, new Tuple<int, int, string>(_totalSteps, _currentStep, Common.Properties.Resources.UploadingToAncestry));
                            AddSyncLogEntry("InitiateBulkUpload");
                            result = API3BulkUpload(_project, _mediaToUpload, _options, syncState);
                            // The completion handler is evaluated first so it always runs, even
                            // after a failed upload; with the operands the other way round, &&
                            // would skip it whenever the upload returned false.
                            result = SyncManager_ProccessUploadComplete() && result;
                        }
                    }
                    catch (Exception ex)
                    {
                        SyncLog.AddLogEntry(ex, "Failed to upload project");
                        result = false;
                        // With a tree id already recorded, the whole sync for that tree is removed
                        // and any failure there is ignored; without one, only the mappings are
                        // cleared and the validate setting is marked as failed.
                        if ((syncState?.TreeId ?? 0) > 0)
                        {
                            try
                            {
                                _syncManager.RemoveSync(syncState.TreeId);
                            }
                            catch { }
                        }
                        else
                        {
                            _syncManager.ClearMappings();
                            Settings.Default.SyncValidateState = SyncValidateState.SynchronizationFailed;
                        }
                        // The exception is kept on the sync manager, and when a state exists it is
                        // saved with the finished flag set.
                        _syncManager.Error = ex;
                        if (syncState != null)
                        {
                            _syncManager.UpdateFtmState(syncState, true);
                        }
                    }
                    finally
                    {
                        // Clears the critical-operation flag that API3BulkUpload sets just before
                        // creating the tree, whether the run succeeded, failed or never reached
                        // that point.
                        ApplicationExecutionState.Instance.ResetCriticalOperationState();
                        ExecutionDone?.Invoke(this, result);
                    }
                    return result;
                }, _cancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            
            // A token that is canceled before the task starts keeps StartNew from running the
            // delegate, so its finally block never raises ExecutionDone; this check sends false
            // for that case.
            if (_cancellationToken.IsCancellationRequested)
            {
                ExecutionDone?.Invoke(this, false);
            }
            
            return resultTask;
        }

        /// <summary>
        /// Performs the upload stages in a fixed order and returns true when the run was not
        /// canceled and the new tree's attributes could be read back. Each writer call depends on
        /// maps produced by the stages before it, so the order must be kept. Failures after tree
        /// creation throw, and the inner catch tries to delete the partly built tree before
        /// rethrowing.
        /// </summary>
        private bool API3BulkUpload(Project project, List<MediaUploaded> mediaToUpload, SyncImportOptions options, FtmSyncState syncState)
        {
            // Without a sync state nothing can be recorded, so the method logs and returns false
            // before any network call.
            var success = syncState != null;
            if (!success)
            {
                var newGuid = Guid.NewGuid();
                SyncLog.AddLogEntry(newGuid + nameof(API3BulkUpload) + ": syncState is null ");
                return success;
            }

            // Start time, project file and project modification date are stored before any
            // request; SyncEnd and LastSync are written again at the end of the run.
            syncState.SyncStart = DateTime.UtcNow;
            syncState.ProjectFile = options.FtmFullFilename;
            syncState.LastSync = project.ProjectModificationDate;

            // A single writer serves the whole run and carries the tree id, the gid maps and the
            // batching position between stages, so every stage must use this same instance.
            AP3TreesDataWriter writer = new AP3TreesDataWriter(SchemaType.API3);

            // A fresh FTMSyncID per run; MakeUpdatePersonItemsAncestryTree reads it back through
            // GetSettings and passes it as the session id of the person requests.
            var sttings = _syncManager?.GetSettings();
            if (sttings != null)
            {
                sttings.FTMSyncID = Guid.NewGuid().ToString();
                _syncManager.SetSetting(sttings);
            }

            // Remove old tree
            long oldTreeCreated = GetAncTemporaryTreeID();
            // A nonzero id means an earlier run created a tree and never reached the
            // RemoveAncTemporaryTreeID call after the mappings import, so that tree is deleted
            // before a new one is made.
            if (oldTreeCreated != 0)
            {
                try
                {
                    var deleteProvider = new ServiceProvider.DeleteTreesServiceProvider(new long[] { oldTreeCreated });
                    var responce = deleteProvider.SendRequest();
                    // The stored id is cleared after a successful delete and also when the delete
                    // call throws, but kept when the service answers with a nonzero error code, so
                    // the next run tries the delete again.
                    if ((responce != null) && responce.ErrorCode == 0)
                    {
                        RemoveAncTemporaryTreeID(oldTreeCreated);
                    }
                }
                catch
                {
                    RemoveAncTemporaryTreeID(oldTreeCreated);
                }
            }

            // Upload Media first
            if (mediaToUpload == null || !mediaToUpload.Any())
            {
                // With no media the bar gets only a label and a maximum of 0; otherwise the label
                // reads 0 of N and the maximum is N.
                SetupCurrentProgress(GlobalStrings.UploadingMediaFiles, 0);
            }
            else
            {
                SetupCurrentProgress(string.Format(GlobalStrings.UploadMediaFilesFormatter, 0, mediaToUpload.Count), mediaToUpload.Count);
            }

            // Cleared per run so the warnings at the end list only failures from this run.
            _mediaFilesErrors.Clear();
            var successMediaIDs = new Dictionary<string, string>();
            var failedMediaIDs = new List<Tuple<int, Exception>>();
            // The uploader fills successMediaIDs and failedMediaIDs and may replace project
            // through the ref argument; its progress reaches the bar through
            // UploadedMediaFilesCountChanged.
            ProcessUploadMediaToAncestry(ref project, mediaToUpload, failedMediaIDs, successMediaIDs);
            if (failedMediaIDs!=null && failedMediaIDs.Count>0)
            {
                foreach (var item in failedMediaIDs)
                {
                    // A failure is recorded only when its id matches an item in the list and that
                    // id has no entry yet, together with the path of the first matching item.
                    if(mediaToUpload.Any(m => m.Id == item.Item1) && !_mediaFilesErrors.ContainsKey(item.Item1))
                        _mediaFilesErrors.Add(item.Item1,new Tuple<Exception,string>(item.Item2,mediaToUpload.First(m => m.Id == item.Item1).Path));
                }
            }

            // Ids of the media that uploaded are handed to the writer for the requests it builds
            // next.
            writer.MediaIDAmt = successMediaIDs;
            
            IncrementTotalProgress();
            // Marked critical from here until the finally block of ExecuteAsync resets it.
            ApplicationExecutionState.Instance.SetCriticalOperationState();
            // Step 1 - make request to create a tree
            SetupCurrentProgress(GlobalStrings.CreatingYourFamilyTreeOnAncestry, 100, true);
            // The tree is created first because every later request is built against the tree id
            // the writer takes from this response.
            var treeReq = writer.CreateAddTreeRequest(project, options);
            var sendTreeReqProvider = new ServiceProvider.CreateTreeServiceProvider(treeReq) { IsDownloadInformation = false };
            var treeReqResult = sendTreeReqProvider.SendRequest();
            // A null response or any error aborts before the tree id is known and outside the
            // inner try, so the cleanup is left to the catch in ExecuteAsync.
            if ((treeReqResult == null) || (treeReqResult.Errors?.Any() == true))
            {
                var guid = Guid.NewGuid();
                SyncLog.AddLogEntry(guid + " Error creating tree request: " + (treeReq?.ToJson() ?? string.Empty), null);
                SyncLog.AddLogEntry(guid + " Error creating tree response: " + (treeReqResult?.ToJson() ?? string.Empty), null);
                throw new API3ResponseException(treeReqResult);
            }
            // After WriteData the writer's TreeID holds the new tree's id, which is copied into
            // the sync state.
            var api3prov = new API3ProvideData(project, treeReqResult);

            // Step 2 - process created tree response
            writer.WriteData(api3prov);
            syncState.TreeId = writer.TreeID;
            // Saved right away so that, on a later failure, the catch in ExecuteAsync sees a
            // TreeId above zero and removes the sync for this tree.
            _syncManager.UpdateFtmState(syncState);

            // Add pending tree ID to temporary database to be able to recover in case of crahs/power down
            IncrementTotalProgress();
            SaveAncTemporaryTreeID(writer.TreeID);

            // Attribute id map filled by the person stage and extended by the retry rounds;
            // UpdateProject applies it after the mappings import starts.
            Dictionary<string, string> dictAttr = new Dictionary<string, string>();
            
            try
            {
                // Maps that thread through the stages: repositories fill sourceAMTToGidDict for
                // sources, sources fill citAMTToGidDict for citations, and citations fill the
                // fact-to-citation maps used by the person stage.
                Dictionary<string, Gid> failedMapGid = new Dictionary<string, Gid>();

                Dictionary<string, string> sourceAMTToGidDict = new Dictionary<string, string>();
                Dictionary<string, string> citAMTToGidDict = new Dictionary<string, string>();
                Dictionary<string, string> citationAttrDict = new Dictionary<string, string>();

                Dictionary<string, List<Tuple<string, string, int>>> factToCitations = new Dictionary<string, List<Tuple<string, string, int>>>();
                Dictionary<string, List<string>> factToCitationsDeleted = new Dictionary<string, List<string>>();

                // Person gids from failed citation and person requests, added by parallel workers
                // under locks; the retry loop below drains it.
                HashSet<Gid> failedPersonsList = new HashSet<Gid>();
                // Each stage calls ClearIndex before its first Create call and then keeps calling
                // until the writer returns null, relying on the writer to hand out successive
                // batches.
                writer.ClearIndex();
                writer.Project = project;
                // curr counts batches, itemsAdded holds how many items the last response mapped
                // for progress, and needCleanPeople records that a placeholder-person batch failed
                // somewhere.
                long curr = 0;
                var itemsAdded = 0;
                var needCleanPeople = false;

                // attach all media to the tree
                if (!_cancellationToken.IsCancellationRequested && project.Artifacts != null && project.Artifacts.Any())
                {
                    // The count is flagged as unknown here, although the maximum is set to the
                    // number of artifacts.
                    SetupCurrentProgress(GlobalStrings.BulkUploadAttachingMedia, project.Artifacts.Count, true);
                    writer.ClearIndex();
                    var requestUpdateContainer = writer.CreateOrModifyMediaRequest(project.Artifacts);
                    var attachingFailed = false;
                    // Each pass sends one container of media. A null or nonzero-coded response
                    // hands that container to OnErrorAttachingMedia, and the loop goes on with the
                    // next batch unless that one-by-one retry also failed.
                    while (requestUpdateContainer != null)
                    {
                        itemsAdded = 0;
                        var providerUpdateContainer = new ServiceProvider.UpdateContainerProvider(requestUpdateContainer) { IsDownloadInformation = false };
                        UpdateContainerResponse responseUpdateContainer = null;
                        try
                        {
                            // A request that throws is logged and then treated like a null
                            // response.
                            responseUpdateContainer = providerUpdateContainer.SendRequest();
                        }
                        catch (Exception)
                        {
                            var guid = Guid.NewGuid();
                            SyncLog.AddLogEntry(guid + " Error attaching Media to Tree request:" + requestUpdateContainer.ToJson(), null);
                            SyncLog.AddLogEntry(guid + " Error attaching Media to Tree response:" + (responseUpdateContainer?.ToJson() ?? string.Empty), null);
                            responseUpdateContainer = null;
                        }

                        // True for a null response, a missing AddMediaResponse or a nonzero code;
                        // the inner check logs only the nonzero code, since a null response has
                        // nothing to show.
                        if (responseUpdateContainer?.AddMediaResponse?.ErrorCode != 0)
                        {
                            if ((responseUpdateContainer?.AddMediaResponse?.ErrorCode ?? 0) != 0)
                            {
                                var guid = Guid.NewGuid();
                                SyncLog.AddLogEntry(guid + " Error attaching Media to Tree request : " + (requestUpdateContainer.ToJson() ?? string.Empty), null);
                                SyncLog.AddLogEntry(guid + " Error attaching Media to Tree response : " + (responseUpdateContainer?.ToJson() ?? string.Empty), null);
                            }

                            // if request fail process each media separately
                            attachingFailed = OnErrorAttachingMedia(requestUpdateContainer);
                            if (attachingFailed)
                            {
                                break;
                            }
                        }

                        // Progress moves by the number of mapped items, and when none were mapped
                        // IncrementCurrentProgressByValue still adds 1.
                        if (responseUpdateContainer?.GidMap != null)
                        {
                            itemsAdded = responseUpdateContainer.GidMap.Count();
                        }

                        requestUpdateContainer = writer.CreateOrModifyMediaRequest(project.Artifacts);
                        IncrementCurrentProgressByValue(itemsAdded);
                    }

                    // Thrown inside the try, so the catch below tries to delete the tree created
                    // above before the exception leaves the method.
                    if (attachingFailed)
                    {
                        throw new Exception("Media attach to Tree Error");
                    }
                }

                IncrementTotalProgress();
                // One detailed bar spans repositories and sources together; a null list counts as
                // 0.
                SetupCurrentProgress(GlobalStrings.UploadingDataToAncestry, (project.Sources?.Count ?? 0) + (project.Repositories?.Count ?? 0));

                // upload all repositories
                if (!_cancellationToken.IsCancellationRequested && project.Repositories != null && project.Repositories.Count > 0)
                {
                    curr = 0;
                    var repMapGIDs = new Dictionary<string, Gid>();
                    writer.ClearIndex();
                    // CreateRepositories is called until it returns null, each call giving the
                    // next batch of repositories.
                    var request = writer.CreateRepositories(project.Repositories);
                    while (request != null)
                    {
                        // A batch without repositories is skipped, but the loop still asks the
                        // writer for the next one.
                        if ((request.Container?.Repositories?.Count ?? 0) > 0)
                        {
                            itemsAdded = 0;
                            var providerUpdateContainer = new ServiceProvider.UpdateContainerProvider(request) { IsDownloadInformation = false };
                            // Cancellation ends this stage with success false; the later stages
                            // see the token and skip their work.
                            if (_cancellationToken.IsCancellationRequested)
                            {
                                success = false;
                                break;
                            }
                            var responseUpdateContainer = providerUpdateContainer.SendRequest();

                            // A null response passes without error and maps nothing for this
                            // batch.
                            if (responseUpdateContainer != null)
                            {
                                var repositoriesResponse = responseUpdateContainer.AddCitationRepositoriesResponse;
                                // Any error in the repository part or in the container throws,
                                // which reaches the catch that deletes the tree.
                                if (repositoriesResponse == null || repositoriesResponse.Errors?.Any() == true || responseUpdateContainer.Errors?.Any() == true)
                                {
                                    var guid = Guid.NewGuid();
                                    SyncLog.AddLogEntry(guid + " Error uploading repositories request:" + request.ToJson(), null);
                                    SyncLog.AddLogEntry(guid + " Error uploading repositories response: " + (repositoriesResponse?.ToJson() ?? responseUpdateContainer.ToJson() ?? string.Empty), null);
                                    throw new API3ResponseException(repositoriesResponse);
                                }

                                if ((repositoriesResponse.GidMap?.Count ?? 0) > 0)
                                {
                                    foreach (var rep in repositoriesResponse.GidMap)
                                    {
                                        // Dictionary.Add throws if a key repeats across batches,
                                        // and that exception also ends the upload through the same
                                        // catch.
                                        repMapGIDs.Add(rep.Key, rep.Value);
                                        itemsAdded++;
                                    }
                                }
                            }
                        }

                        curr++;
                        request = writer.CreateRepositories(project.Repositories);
                        IncrementCurrentProgressByValue(itemsAdded);
                    }

                    // Writes the returned gids into the project and fills sourceAMTToGidDict for
                    // CreateSources, so repositories must finish before sources start.
                    writer.UpdateProjectRepositories(repMapGIDs, ref project, ref sourceAMTToGidDict);
                }

                IncrementTotalProgress();

                // upload all sources
                if (!_cancellationToken.IsCancellationRequested && project.Sources != null && project.Sources.Count > 0)
                {
                    curr = 0;
                    var srcMapGIDs = new Dictionary<string, Gid>();
                    writer.ClearIndex();
                    // CreateSources receives the map produced by the repository stage.
                    var request = writer.CreateSources(project.Sources, sourceAMTToGidDict);
                    while (request != null)
                    {

                        // Unlike the repository loop, itemsAdded is reset for every batch here,
                        // including empty ones, so an empty batch still moves the bar by 1.
                        itemsAdded = 0;
                        if ((request.Container?.Sources?.Count ?? 0) > 0)
                        {
                            var providerUpdateContainer = new ServiceProvider.UpdateContainerProvider(request) { IsDownloadInformation = false };
                            if (_cancellationToken.IsCancellationRequested)
                            {
                                success = false;
                                break;
                            }
                            var responseUpdateContainer = providerUpdateContainer.SendRequest();
                            if (responseUpdateContainer != null)
                            {
                                var sourcesResponse = responseUpdateContainer.AddCitationSourcesResponse;
                                if (sourcesResponse == null || sourcesResponse.Errors?.Any() == true || responseUpdateContainer.Errors?.Any() == true)
                                {
                                    var guid = Guid.NewGuid();
                                    SyncLog.AddLogEntry(guid + " Error uploading sources request: " + request.ToJson(), null);
                                    SyncLog.AddLogEntry(guid + " Error uploading sources response: " + (sourcesResponse?.ToJson() ?? responseUpdateContainer.ToJson() ?? string.Empty), null);
                                    throw new API3ResponseException(sourcesResponse);
                                }
                                if ((sourcesResponse.GidMap?.Count ?? 0) > 0)
                                {
                                    foreach (var src in sourcesResponse.GidMap)
                                    {
                                        srcMapGIDs.Add(src.Key, src.Value);
                                        itemsAdded++;
                                    }
                                }
                            }
                        }

                        request = writer.CreateSources(project.Sources, sourceAMTToGidDict);
                        curr++;
                        IncrementCurrentProgressByValue(itemsAdded);
                    }
                    // Fills citAMTToGidDict, which CreatePersonCitations reads below and the retry
                    // rounds read again.
                    writer.UpdateProjectSources(srcMapGIDs, ref project, ref citAMTToGidDict);
                }

                IncrementTotalProgress();

                // create persons with min collection of data
                // collect data to map gid to upload citations
                if (!_cancellationToken.IsCancellationRequested && project.People != null && project.People.Count > 0)
                {
                    // The detailed bar gets one slot per person for the placeholder stage.
                    SetupCurrentProgress(GlobalStrings.UploadingDataToAncestry, project.People.Count);
                    // Creates minimal persons in parallel batches. Item1 maps the writer's person
                    // keys to the created gids for every person and becomes writer.MapGid; Item2
                    // is stored as MapAtrributEmptyToClean. needCleanPeople becomes true when any
                    // batch had to be redone.
                    var result = MakeEmptyPersonItemsAncestryTree(project.People, writer, ref needCleanPeople, GlobalStrings.BulkUploadCreateEmptyPeople);
                    failedMapGid = result.Item1;
                    writer.MapGid = failedMapGid;
                    writer.MapAtrributEmptyToClean = result.Item2;
                }

                IncrementTotalProgress();

                // upload all citations - with IsDownloadInformation false and error's reaction on fail
                if (!_cancellationToken.IsCancellationRequested && project.People != null && project.People.Count > 0)
                {
                    // Each queued pair holds a citation-creation request and the matching
                    // person-relation request the writer filled through updatePersonRelations;
                    // that variable is reset to null after each enqueue so the next call starts a
                    // new relation request.
                    var updateCitations = new Queue<Tuple<API3UpdateContainerRequest, API3UpdateContainerRequest>>();
                    Dictionary<String, Gid> mapCitationResult = new Dictionary<String, Gid>();
                    var citationsAMTToGidDict = new Dictionary<String, String>();
                    var citationsAttrDict = new Dictionary<String, String>();
                    curr = 0;
                    writer.ClearIndex();
                    API3UpdateContainerRequest updatePersonRelations = null;
                    API3UpdateContainerRequest requestNext = writer.CreatePersonCitations(project.People, citAMTToGidDict, ref citationsAMTToGidDict, ref updatePersonRelations, ref citationsAttrDict);
                    while (requestNext != null)
                    {
                        updateCitations.Enqueue(new Tuple<API3UpdateContainerRequest, API3UpdateContainerRequest>(requestNext, updatePersonRelations));
                        curr++;
                        updatePersonRelations = null;
                        requestNext = writer.CreatePersonCitations(project.People, citAMTToGidDict, ref citationsAMTToGidDict, ref updatePersonRelations, ref citationsAttrDict);
                    }

                    // Sends the pairs in parallel; the persons of a failing pair are added to
                    // failedPersonsList instead of aborting the upload.
                    mapCitationResult = MakeCitationsInItemsAncestryTree(updateCitations, failedPersonsList, GlobalStrings.BulkUploadCitations);

                    // update all persons with result of map request gid
                    writer.UpdateProjectCitations(mapCitationResult, citationsAMTToGidDict, ref project, ref citationAttrDict, ref factToCitations, ref factToCitationsDeleted);
                }

                IncrementTotalProgress();

                if (!_cancellationToken.IsCancellationRequested && project.People != null && project.People.Count > 0)
                {
                    // The bar restarts at 0 for the full person stage with one slot per person.
                    SetupCurrentProgress(GlobalStrings.UploadingDataToAncestry, project.People.Count);

                    writer.ClearIndex();
                    // The fact-to-citation maps from the citation stage must be on the writer
                    // before the person requests are built.
                    writer.FactToCitations = factToCitations;
                    writer.FactToCitationsDeleted = factToCitationsDeleted;

                    // Persons already in failedPersonsList are dropped from these requests, and
                    // persons that fail now are added to the same set.
                    dictAttr = MakeUpdatePersonItemsAncestryTree(project.People, writer, failedPersonsList, GlobalStrings.BulkUploadPeople);
                }

                IncrementTotalProgress();
                
                UpdateStepText(GlobalStrings.UploadingDataToAncestry);
                if (!_cancellationToken.IsCancellationRequested)
                {
                    var failRetryCount = 0;
                    // Runs at most MAX_FAIL_COUNT rounds: with failures left after rounds 1, 2 and
                    // 3 the counter reaches 3, and the next check throws. A null set from
                    // ProcessFailedPersons counts as empty and ends the loop.
                    while ((failedPersonsList?.Count ?? 0) > 0)
                    {
                        if (_cancellationToken.IsCancellationRequested)
                        {
                            break;
                        }
                        if (failRetryCount >= MAX_FAIL_COUNT)
                        {
                            SyncLog.AddLogEntry(Guid.NewGuid().ToString() + " Fails Retry count > MAX_FAIL_COUNT ");
                            throw new RestServiceProviderException(new Exception("Fails Retry count > MAX_FAIL_COUNT "));
                        }

                        var isNeedClean = false;
                        failRetryCount++;
                        // Each round re-creates the failed persons and returns those that failed
                        // again; needCleanPeople only ever changes from false to true.
                        failedPersonsList = ProcessFailedPersons(failedPersonsList, writer, project, citAMTToGidDict, dictAttr, ref isNeedClean);
                        if (!needCleanPeople && isNeedClean)
                        {
                            needCleanPeople = true;
                        }
                    }
                }

                // handle the tags
                ProcessTags(writer, project);

                // upload root person
                if (!_cancellationToken.IsCancellationRequested && !string.IsNullOrWhiteSpace(project.RootPerson) && writer.TreeID != 0)
                {
                    // The response is not inspected, so a failed root-person update does not stop
                    // the upload.
                    var updateContainer = writer.GetUpdateRootPersonRequst(project.RootPerson, 0);
                    var providerUpdateRootPerson = new ServiceProvider.UpdateContainerProvider(updateContainer);
                    var resultUpdateRootPerson = providerUpdateRootPerson.SendRequest();
                }
                IncrementTotalProgress();

                if (!_cancellationToken.IsCancellationRequested && (writer.TreeID != 0))
                {
                    //before update tree delete failed persons
                    if (needCleanPeople)
                    {
                        // Placeholder persons left by failed batches are deleted before the final
                        // tree update, but only when some placeholder batch failed and the writer
                        // holds mapped gids.
                        if ((writer.MapGid?.Count ?? 0) > 0)
                        {
                            DeleteFailedEmptyPersons(writer.TreeID);
                        }
                    }

                    var checkUpdateContainer = writer.GetUpdateTreeRequest(project, options);
                    var provUpdateTree = new ServiceProvider.UpdateContainerProvider(checkUpdateContainer);
                    var checkupdateContainerResult = provUpdateTree.SendRequest();

                    // UpdateTreesResponse errors are consulted only when the container's own
                    // Errors is null; entries in either list, or a null response, abort with an
                    // exception.
                    if (checkupdateContainerResult == null || (checkupdateContainerResult.Errors?.Any() ?? checkupdateContainerResult.UpdateTreesResponse?.Errors?.Any() ?? false))
                    {
                        var guid = Guid.NewGuid();
                        SyncLog.AddLogEntry(guid + " Error updating tree service request: " + checkUpdateContainer.ToJson(), null);
                        SyncLog.AddLogEntry(guid + " Error updating tree service response: " + (checkupdateContainerResult?.UpdateTreesResponse?.ToJson() ?? checkupdateContainerResult?.ToJson() ?? string.Empty), null);
                        throw new API3ResponseException(checkupdateContainerResult);
                    }
                }

                IncrementTotalProgress();

            }
            catch (Exception)
            {
                //remove not finished tree
                if (writer.TreeID > 0)
                {
                    // The tree exists remotely at this point. The stored pending id is cleared
                    // only when the delete succeeds, so a failed delete is tried again at the
                    // start of the next run.
                    try
                    {
                        var deleteProvider = new ServiceProvider.DeleteTreesServiceProvider(new long[] { writer.TreeID });
                        var deleteResult = deleteProvider.SendRequest();
                        if ((deleteResult != null) && deleteResult.ErrorCode == 0)
                        {
                            RemoveAncTemporaryTreeID(writer.TreeID);
                        }
                    }
                    catch
                    {
                    }
                }
                // Rethrown so that ExecuteAsync logs it, sets the result to false and removes or
                // clears the sync.
                throw;
            }

            // On cancellation the mappings import and the clearing of the pending id are skipped,
            // so the tree id stays stored.
            if (!_cancellationToken.IsCancellationRequested)
            {
                // Attached only around the import, so its progress drives the detailed bar and its
                // starting event adds the last overall step.
                _syncManager.MappingsImportProgress += SyncManager_MappingsImportProgress;
                _syncManager.MappingsImportStarting += SyncManager_MappingsImportStarting;
                // call import mappings
                _syncManager.OnMappingsImportStarting(syncState);
                // The attribute id map from the person stages is written into the project before
                // ImportMappingsBulk reads it.
                writer.UpdateProject(dictAttr, ref project);
                _syncManager.ImportMappingsBulk(project);

                _syncManager.MappingsImportStarting -= SyncManager_MappingsImportStarting;
                _syncManager.MappingsImportProgress -= SyncManager_MappingsImportProgress;

                //Check tree finished
                RemoveAncTemporaryTreeID(writer.TreeID);
            }
            IncrementTotalProgress();
            _syncManager.BulkClearIsTeplate();

            // At this point the result reflects only cancellation; it drops to false below when
            // the tree attributes cannot be read.
            success = !_cancellationToken.IsCancellationRequested;

            // The state is marked completed even on cancellation; the first UpdateSyncState call
            // passes success as the finished flag and the second always passes true.
            syncState.HintsSyncState = HintsSyncState.Completed;
            syncState.IsSyncing = true;
            syncState.Status = new FTM.Shared.SyncStatus
            {
                State = SyncState.Completed,
            };
            syncState.SyncEnd = DateTime.UtcNow;
            syncState.TaskType = SyncType.Upload;
            syncState.LastSync = project.ProjectModificationDate;
            UpdateSyncState(syncState, success);
            MemberTreeAttributes treeAttributes = null;
            if (success)
            {
                // Reading the tree back confirms it exists; its modification date becomes
                // TreeModified, and a null answer turns the result to false.
                treeAttributes = _syncManager.GetTreeAttributes(syncState.TreeId, true);
                if (treeAttributes != null)
                {
                    syncState.TreeModified = treeAttributes.DateModified;
                }
                else
                {
                    success = false;
                }
            }
            UpdateSyncState(syncState, true);

            if (success)
            {
                // Validation runs only when the attributes were read, so treeAttributes is not
                // null here.
                _syncManager.ValidateSyncState(treeAttributes, syncState, null);
            }

            // Media failures do not fail the upload: each is logged as a warning with the file
            // name taken from the local database, and an entry with key 0 is skipped.
            if (_mediaFilesErrors.Count > 0 && _dbFrom!=null)
            {
                foreach (var item in _mediaFilesErrors)
                {
                    if(item.Key!=0)
                    {
                        var m = _dbFrom.DbMediaFileManager.Get(item.Key);
                        AddSyncLogEntry(string.Format("Warning!!! Adding Media failed {0} : {1}", m?.FileName ?? "Can't get media Filename", item.Value?.Item1?.Message ?? "Empty message Error"));
                    }    
                }
            }

            return success;
        }

        /// <summary>
        /// Method that handle the process of tags creation
        /// </summary>
        private void ProcessTags(AP3TreesDataWriter writer, Project project)
        {
            // Nothing is sent when the project has no crop rectangles. Otherwise the writer turns
            // them into tag requests that are sent one at a time, and the first null or failed
            // response throws, which inside the try of API3BulkUpload deletes the tree.
            if (project.CropRects != null && project.CropRects.Any())
            {
                var tagsToCreate = writer.UpdateOrCreateCrops(project.CropRects);
                foreach (var tagRequest in tagsToCreate)
                {
                    var tagResponse = new ServiceProvider.CreateMediaTagsServiceProvider(tagRequest).SendRequest();

                    if (tagResponse != null && tagResponse.Errors?.Any() != true)
                    {
                        continue;
                    }

                    var guid = Guid.NewGuid();
                    SyncLog.AddLogEntry(guid + " Error uploading crops request:" + tagRequest.ToJson(), null);
                    SyncLog.AddLogEntry(guid + " Error uploading crops response: " + (tagResponse?.ToJson() ?? string.Empty), null);
                    throw new API3ResponseException(tagResponse);
                }
            }
        }

        /// <summary>
        /// One retry round: matches the failed gids to project persons, deletes them remotely,
        /// blanks their AMT ids and reruns the placeholder, citation and person stages for just
        /// those persons. Returns the gids that failed again, or null when there is nothing to do;
        /// dictAttr is updated in place and needClean is set when a placeholder batch failed.
        /// </summary>
        private HashSet<Gid> ProcessFailedPersons(HashSet<Gid> failedPersonsListIn, AP3TreesDataWriter writer, Project project, Dictionary<String, String> sourceGidAMT, Dictionary<String, String> dictAttr, ref bool needClean)
        {
            if ((project?.People?.Count ?? 0) == 0 || failedPersonsListIn == null || failedPersonsListIn.Count == 0 || writer == null)
            {
                return null;
            }
            SyncLog.AddLogEntry(string.Format($"Start processing failed persons: {failedPersonsListIn.Count}"));

            HashSet<Gid> failedPersonsList = new HashSet<Gid>();

            var peoples = new List<Person>();
            var peopleAdded = new HashSet<string>();
            foreach (var person in project.People)
            {
                // Two gid strings per person: the AmtId form is looked up in the failed set, and
                // the Id form is the key removed from writer.MapGid so the old mapping is gone
                // before the person is created again.
                var tmpPersonGid = new Gid($"{person.AmtId}:1030:{writer.TreeID}");
                var tmpPerson = new Gid($"{person.Id}:1:{writer.TreeID}");
                // peopleAdded keeps a person from being taken twice if its id repeats in the
                // project.
                if (failedPersonsListIn.Contains(tmpPersonGid) && !peopleAdded.Contains(person.Id))
                {
                    peoples.Add(person);
                    peopleAdded.Add(person.Id);
                    if (writer.MapGid.ContainsKey(tmpPerson.V))
                    {
                        writer.MapGid.Remove(tmpPerson.V);
                    }
                    // Blanking the AMT ids keeps the rebuilt requests from carrying the ids of the
                    // failed attempt.
                    SetEmptyAmtIDsInFailedPerson(person);
                }
            }

            // Failed gids are deleted in batches of 20, so 45 gids give requests of 20, 20 and 5.
            // A batch that throws is retried one person per request, while a batch answered with
            // errors is only logged.
            int BATCH_SIZE = 20;
            if (failedPersonsListIn.Count > 0)
            {
                var onebyoneDelprovider = new ServiceProvider.DeletePersonsServiceProvider();
                var reqs = new List<API3DeletePersonsRequest>();
                int personsColled = 0;
                var req = new API3DeletePersonsRequest();
                foreach(var item in failedPersonsListIn.ToList())
                {
                    req.PersonGids.Add(new MemberTreePersonGid(item.V));
                    personsColled++;
                    if(personsColled == BATCH_SIZE)
                    {
                        reqs.Add(req);
                        personsColled = 0;
                        req = new API3DeletePersonsRequest();
                    }
                }
                if(req.PersonGids.Count > 0)
                {
                    reqs.Add(req);
                }
                // Deletes each person of a batch with its own request; a failure is logged and the
                // next person is tried, so the loop over persons runs to the end.
                Action<API3DeletePersonsRequest> deleteOneByOneAction = delRequest => 
                {
                    if (delRequest != null)
                    {
                        foreach (var person in delRequest.PersonGids)
                        {
                            var delRequestOne = new API3DeletePersonsRequest();
                            var delProvider = new ServiceProvider.DeletePersonsServiceProvider { IsDownloadInformation = true };
                            var delRequestOneResult = default(DeletePersonsResponse);
                            try
                            {
                                delRequestOne.PersonGids = new List<MemberTreePersonGid>() { person };
                                delProvider.PersonsRequest = delRequestOne;
                                delRequestOneResult = delProvider.SendRequest();
                                if (delRequestOneResult != null && delRequestOneResult.Errors?.Any() != true)
                                {
                                    continue;
                                }
                                else
                                {
                                    throw new RestServiceProviderException(new Exception("Error response delete one by one person"));
                                }
                            }
                            catch
                            {
                                var guid = Guid.NewGuid();
                                SyncLog.AddLogEntry(guid + " Error delete oneByOne Person request : " + (delRequestOne?.ToJson() ?? string.Empty), null);
                                SyncLog.AddLogEntry(guid + " Error delete oneByOne Person response : " + (delRequestOneResult?.ToJson() ?? string.Empty), null);
                                continue;
                            }
                        }
                    }
                };
                foreach (var delRequest in reqs)
                {
                    // One provider serves every batch; only its request is swapped before each
                    // send.
                    onebyoneDelprovider.PersonsRequest = delRequest;
                    try
                    {
                        var delResponse = onebyoneDelprovider.SendRequest();
                        if (delResponse != null && delResponse.Errors?.Any() != true)
                        {
                            continue;
                        }
                        else
                        {
                            var guid = Guid.NewGuid();
                            SyncLog.AddLogEntry(guid + " Error delete Person request : " + (delRequest?.ToJson() ?? string.Empty), null);
                            SyncLog.AddLogEntry(guid + " Error delete Person response : " + (delResponse?.ToJson() ?? string.Empty), null);
                        }
                    }
                    catch
                    {
                        deleteOneByOneAction(delRequest);
                        continue;
                    }
                }
            }

            // The subset is re-created as placeholders; the new gids are merged into
            // writer.MapGid, while MapAtrributEmptyToClean is replaced by this round's attribute
            // map.
            if (!_cancellationToken.IsCancellationRequested && project.People != null && project.People.Count > 0)
            {
                SetupCurrentProgress(GlobalStrings.UploadingDataToAncestry, peoples.Count);
                Dictionary<String, Gid> mapGIDs = new Dictionary<String, Gid>();
                var result = MakeEmptyPersonItemsAncestryTree(peoples, writer, ref needClean, GlobalStrings.BulkUploadCreateEmptyPeople);
                mapGIDs = result.Item1;
                writer.MapGid = writer.MapGid.Union(mapGIDs).ToDictionary(a => a.Key, a => a.Value);
                writer.MapAtrributEmptyToClean = result.Item2;
            }

            // Fact maps for this round only: the citation stage fills them and the person stage
            // below puts them on the writer.
            var factToCitationsFailedPersons = new Dictionary<String, String>();
            var factToCitations = new Dictionary<String, List<Tuple<string, string, int>>>();
            var factToCitationsDeleted = new Dictionary<string, List<string>>();
            if (!_cancellationToken.IsCancellationRequested)
            {
                var updateCitations = new Queue<Tuple<API3UpdateContainerRequest, API3UpdateContainerRequest>>();
                Dictionary<String, Gid> mapCitationResult = new Dictionary<String, Gid>();
                var citationsAMTToGidDict = new Dictionary<String, String>();
                var citationsAttrDict = new Dictionary<String, String>();
                writer.ClearIndex();
                API3UpdateContainerRequest updatePersonRelations = null;
                // Citations are rebuilt from the same source map the main flow used, and persons
                // whose citations fail again go into the new failedPersonsList.
                API3UpdateContainerRequest requestNext = writer.CreatePersonCitations(peoples, sourceGidAMT, ref citationsAMTToGidDict, ref updatePersonRelations, ref citationsAttrDict);
                while (requestNext != null)
                {
                    updateCitations.Enqueue(new Tuple<API3UpdateContainerRequest, API3UpdateContainerRequest>(requestNext, updatePersonRelations));
                    updatePersonRelations = null;
                    requestNext = writer.CreatePersonCitations(peoples, sourceGidAMT, ref citationsAMTToGidDict, ref updatePersonRelations, ref citationsAttrDict);
                }
                mapCitationResult = MakeCitationsInItemsAncestryTree(updateCitations, failedPersonsList, GlobalStrings.BulkUploadCitations);
                writer.UpdateProjectCitations(mapCitationResult, citationsAMTToGidDict, ref project, ref factToCitationsFailedPersons, ref factToCitations, ref factToCitationsDeleted);
            }

            if (!_cancellationToken.IsCancellationRequested)
            {
                SetupCurrentProgress(GlobalStrings.UploadingDataToAncestry, peoples.Count);
                writer.ClearIndex();
                writer.FactToCitations = factToCitations;
                writer.FactToCitationsDeleted = factToCitationsDeleted;
                // Results are merged into the caller's dictAttr, overwriting entries with the same
                // key, so the latest attribute id wins.
                var result = MakeUpdatePersonItemsAncestryTree(peoples, writer, failedPersonsList, GlobalStrings.BulkUploadPeople);
                foreach (var elem in result)
                {
                    dictAttr[elem.Key] = elem.Value;
                }
            }

            // An empty set ends the caller's retry loop; a set with entries starts another round.
            return failedPersonsList;
        }
        /// <summary>
        /// Blanks AmtId on the person and on its facts, fact artifacts, relationships, citations
        /// with their references, and artifacts with all their references. Each collection is
        /// enumerated directly, so all of them must be non-null; a null person is ignored.
        /// </summary>
        private void SetEmptyAmtIDsInFailedPerson(Person person)
        {
            if (person == null)
            {
                return;
            }
            person.AmtId = string.Empty;
            foreach (var fact in person.Facts)
            {
                fact.AmtId = string.Empty;
                foreach(var artifact in fact.Artifacts)
                {
                    artifact.AmtId = string.Empty;
                }
            }
            foreach (var rel in person.Relationships)
            {
                rel.AmtId = string.Empty;
            }
            foreach (var cit in person.Citations)
            {
                cit.AmtId = string.Empty;
                foreach (var citref in cit.References)
                {
                    citref.AmtId = string.Empty;
                }
            }
            foreach (var art in person.Artifacts)
            {
                art.AmtId = string.Empty;
                foreach (var artref in art.AllReferences)
                {
                    artref.AmtId = string.Empty;
                }
            }
        }

        /// <summary>
        /// Finds placeholder persons by listing the tree filtered on the placeholder given name, 50
        /// rows per page, and deletes those whose first given name matches exactly. Paging stops at
        /// the first empty page, and a listing request that throws is logged and ends the method
        /// without deleting anything.
        /// </summary>
        private void DeleteFailedEmptyPersons (long treeID)
        {
            var page = 1;
            var row = 50;
            API3ListPersonsRequest listPersonsRequest = new API3ListPersonsRequest();
            listPersonsRequest.TreeGid = GidHelper.GenerateMemberTreeGID(GidHelper.GenerateTreeGID(treeID));
            listPersonsRequest.Options = new ListPersonOptions();
            listPersonsRequest.Options.IncludeLiving = true;
            listPersonsRequest.Options.GivenName = GlobalStrings.UploadingPersonFakePrefix;
            listPersonsRequest.Rows = row.ToString();
            HashSet<Gid> peoplesWithEmptyAmt = new HashSet<Gid>();

            var responseCount = 0;
            do
            {
                responseCount = 0;
                listPersonsRequest.Page = page.ToString();
                var listPersonsProvider = new ServiceProvider.BaseServiceProvider<ListPersonsRequest, ListPersonsResponse>(listPersonsRequest, listPersonsRequest);
                ListPersonsResponse result = null;
                try
                {
                    result = listPersonsProvider.SendRequest();
                }
                catch (Exception ex)
                {
                    SyncLog.AddLogEntry(ex, "DownloadFullTreeServiceProvider listPersonsProvider.SendRequest(): result response contains error(s)");
                    var guid = Guid.NewGuid();
                    SyncLog.AddLogEntry(guid + " " + listPersonsRequest.ToJson());
                    if (result != null)
                    {
                        SyncLog.AddLogEntry(guid + " " + result.ToJson());
                    }
                    return;
                }
                // A null response or container counts as an empty page and ends the paging.
                responseCount += result?.Container?.Persons?.Count ?? 0;
                if (responseCount > 0)
                {
                    foreach (var person in result.Container.Persons)
                    {
                        if (!peoplesWithEmptyAmt.Contains(person.Gid))
                        {
                            var personName = person.Names?.FirstOrDefault()?.G;
                            // Only a person whose first name's given part equals the placeholder
                            // prefix exactly is collected, and the set skips gids already seen on
                            // earlier pages.
                            if (!string.IsNullOrEmpty(personName) && personName.Equals(GlobalStrings.UploadingPersonFakePrefix))
                            {
                                peoplesWithEmptyAmt.Add(person.Gid);
                            }
                        }
                    }
                }
                // Trace: a listing with 120 persons gives pages 1 to 3 with 50, 50 and 20 entries,
                // then page 4 returns none and the loop ends.
                page++;
            }
            while (responseCount != 0);


            // Deletion reuses the page size as batch size, so 120 gids make requests of 50, 50 and
            // 20. Error responses are logged; a request that throws propagates to API3BulkUpload,
            // whose catch deletes the tree.
            if (peoplesWithEmptyAmt.Count > 0)
            {
                var onebyoneDelprovider = new ServiceProvider.DeletePersonsServiceProvider();
                var reqs = new List<API3DeletePersonsRequest>();
                int personsColled = 0;
                var req = new API3DeletePersonsRequest();
                foreach (var item in peoplesWithEmptyAmt.ToList())
                {
                    req.PersonGids.Add(new MemberTreePersonGid(item.V));
                    personsColled++;
                    if (personsColled == row)
                    {
                        reqs.Add(req);
                        personsColled = 0;
                        req = new API3DeletePersonsRequest();
                    }
                }
                if (req.PersonGids.Count > 0)
                {
                    reqs.Add(req);
                }

                foreach (var delRequest in reqs)
                {
                    onebyoneDelprovider.PersonsRequest = delRequest;
                    var delResponse = onebyoneDelprovider.SendRequest();
                    if (delResponse != null && delResponse.Errors?.Any() != true)
                    {
                        continue;
                    }
                    else
                    {
                        var guid = Guid.NewGuid();
                        SyncLog.AddLogEntry(guid + " Error delete Person request : " + (delRequest?.ToJson() ?? string.Empty));
                        SyncLog.AddLogEntry(guid + " Error delete Person response : " + (delResponse?.ToJson() ?? string.Empty));
                    }
                }
            }
        }

        /// <summary>
        /// Marks the upload as no longer pending by resetting the stored setting; without a
        /// database this does nothing.
        /// </summary>
        private void RemoveAncTemporaryTreeID(long treeID)
        {
            if (_dbFrom?.DbSettingsManager != null)
            {
                ResetStateThatInitialUploadWasStarted(_dbFrom?.DbSettingsManager);
            }
        }

        /// <summary>
        /// Stored as text in the database settings so that a later run, or
        /// IsInitialUploadWasStarted, can find it after a crash or power loss.
        /// </summary>
        private void SaveAncTemporaryTreeID(long treeID)
        {
            if (_dbFrom?.DbSettingsManager != null)
            {
                _dbFrom.DbSettingsManager.AncestryTempTree = treeID.ToString();
            }
        }

        /// <summary>
        /// Returns 0 when there is no database, no stored value, or a value that does not parse as
        /// a long, and 0 means no pending tree to the caller.
        /// </summary>
        private long GetAncTemporaryTreeID()
        {
            if (_dbFrom?.DbSettingsManager != null)
            {
                var ancTempTree = _dbFrom.DbSettingsManager.AncestryTempTree;
                if (!string.IsNullOrEmpty(ancTempTree) && long.TryParse(ancTempTree, out var treeID))
                {
                    return treeID;
                }
            }
            return 0;
        }

        /// <summary>
        /// True when any non-whitespace tree id is stored, meaning an upload created a tree and did
        /// not clear the marker; dbSettings must not be null.
        /// </summary>
        public static bool IsInitialUploadWasStarted(FTM.Data.NextDB.Managers.IDbSettingsManager dbSettings)
        {
            return !string.IsNullOrWhiteSpace(dbSettings.AncestryTempTree);
        }

        /// <summary>
        /// Cleanup for an interrupted upload: the mappings are cleared with any failure ignored,
        /// and then the stored tree id is reset.
        /// </summary>
        public static void ClearDataOfUnsuccessfullInitialUpload(SyncManager sm, FTM.Data.NextDB.Managers.IDbSettingsManager dbSettings)
        {
            try
            {
                sm.ClearMappings();
            }
            catch
            {
            }
            ResetStateThatInitialUploadWasStarted(dbSettings);
        }

        private static void ResetStateThatInitialUploadWasStarted(FTM.Data.NextDB.Managers.IDbSettingsManager dbSettings)
        {
            dbSettings.AncestryTempTree = "";
        }

        #region Progress Calculation
        /// <summary>
        /// Advances the overall step and reports it; once cancellation is requested the text
        /// switches to the cancel message.
        /// </summary>
        private void IncrementTotalProgress()
        {
            _currentStep++;
            ExecutionProgress?.Invoke(this, new Tuple<int, int, string>(_totalSteps, _currentStep, !_cancellationToken.IsCancellationRequested ? Common.Properties.Resources.UploadingToAncestry : GlobalStrings.CancelUploading));
        }
        #endregion

        /// <summary>
        /// Creates minimal persons in slices of 20 with parallel workers and returns the merged gid
        /// map and attribute id map. A failed slice is redone one person per request and needClean
        /// is set, so the caller later removes placeholder persons the failed slice may have left;
        /// a failure in that retry throws and, through Task.WaitAll, ends the upload.
        /// </summary>
        private Tuple<Dictionary<String, Gid>, Dictionary<String, String>> MakeEmptyPersonItemsAncestryTree(List<Person> people, AP3TreesDataWriter writer, ref bool needClean, string messageCreateEmptyPersons)
        {
            // upload person profile main data
            int total = people.Count;
            int count = 0;

            var mapResultList = new List<Tuple<Dictionary<String, Gid>, Dictionary<String, String>>>();
            object mapResultListLocker = new object();
            object intervalsBlocker = new object();
            var intervals = new Queue<int>();
            // Worker count: 250 people give 250/20 + 1 = 13 workers, while 400 give 21 and are
            // capped to MAX_TASK_COUNT.
            count = total / 20 + 1;
            if (count > MAX_TASK_COUNT)
            {
                count = MAX_TASK_COUNT;
            }
            // Slice starts are queued up front, so 45 people give starts 0, 20 and 40, and workers
            // take them one at a time under intervalsBlocker.
            var kCount = 20;
            // create intervals array to get it from threads
            for (int currItem = 0; currItem < total; currItem += kCount)
            {
                intervals.Enqueue(currItem);
            }

            // Fallback for a failed slice: sends each person alone with the given tree id and
            // keeps the first gid pair and attribute pair of each answer. An error or an empty gid
            // map throws, cancellation stops early, and a result with no gids comes back as null,
            // which the caller treats as failure.
            Func<List<Person>, long, int, int, AddPersonsResponse> addPersonOneByOne = (people_in, treeId_in, startItem_in, endItem_in) =>
            {
                var responsePerson = new AddPersonsResponse { GidMap = new Dictionary<String, Gid>(), AttributeIdMap = new Dictionary<String, String>() };
                var requset = new ServiceProvider.CreatePersonsServiceProvider();
                for (int i = startItem_in; i < endItem_in; i++)
                {
                    var reqPersons = writer.CreatePersonsRequest(people_in, treeId_in, i, i + 1);
                    if (_cancellationToken.IsCancellationRequested || reqPersons == null)
                    {
                        break;
                    }
                    requset.PersonsRequest = reqPersons;
                    requset.IsDownloadInformation = false;
                    var resPerson = requset.SendRequest();
                    if (resPerson?.Errors?.Any() != true && resPerson?.GidMap?.Count > 0)
                    {
                    }
                    else
                    {
                        var guid = Guid.NewGuid();
                        SyncLog.AddLogEntry(guid + " Error making empty person OneByOne items request: " + reqPersons.ToJson());
                        SyncLog.AddLogEntry(guid + " Error making empty person OneByOne items response: " + (resPerson?.ToJson() ?? string.Empty));
                        throw new API3ResponseException(resPerson);
                    }
                    // A single-person request is expected to map one person, so only the first
                    // entry is taken; a key already present from this slice is left as it is.
                    var pair = resPerson.GidMap.First();
                    if (!responsePerson.GidMap.ContainsKey(pair.Key))
                    {
                        responsePerson.GidMap.Add(pair.Key, pair.Value);
                    }
                    var attribPair = resPerson.AttributeIdMap.First();
                    if (!responsePerson.AttributeIdMap.ContainsKey(attribPair.Key))
                    {
                        responsePerson.AttributeIdMap.Add(attribPair.Key, attribPair.Value);
                    }
                }

                if (responsePerson.GidMap.Count <= 0)
                {
                    return null;
                }
                return responsePerson;
            };
            var isNeedClean = false;
            var createdPeople = 0;
            object lockCreatedPeople = new object();
            // Task for each
            var retval = Utils.RunParallelTasksWithAction(() =>
            {
                int currentInterval = -1;
                var provider = new ServiceProvider.CreatePersonsServiceProvider();
                do
                {
                    // The queue is shared by all workers, so Dequeue runs under the lock; -1 means
                    // no slices are left and the worker returns.
                    lock (intervalsBlocker)
                    {
                        if (intervals.Count > 0)
                        {
                            currentInterval = intervals.Dequeue();
                        }
                        else
                        {
                            currentInterval = -1;
                        }
                    }
                    // Cancellation is checked after taking a slice, so a slice taken at that
                    // moment is dropped unsent.
                    if (_cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                    if (currentInterval == -1)
                    {
                        return;
                    }
                    // End index of the slice from Utils.GetEndItem, given the start, the slice
                    // size of 20 and the list length.
                    var currentIntervalEnd = Utils.GetEndItem(currentInterval, kCount, people.Count);
                    // make request
                    var request = writer.CreatePersonsRequest(people, 0, currentInterval, currentIntervalEnd);

                    if (_cancellationToken.IsCancellationRequested || request == null)
                    {
                        break;
                    }
                    provider.PersonsRequest = request;

                    // Progress counts persons when they are sent, not when they succeed, so the
                    // bar can run ahead of failures.
                    lock (lockCreatedPeople)
                    {
                        // increment current Progress
                        createdPeople += request.Persons.Count;
                        UpdateStepText(string.Format(messageCreateEmptyPersons, createdPeople, people.Count));
                        ChangeStepProgressValue(createdPeople);
                    }
                    
                    var responce = provider.SendRequest();
                    if (responce != null && responce.Errors?.Any() != true)
                    {
                    }
                    else
                    {
                        // isNeedClean is only ever set to true, so one failed slice is enough for
                        // the caller to run placeholder cleanup.
                        isNeedClean = true;
                        var guid = Guid.NewGuid();
                        SyncLog.AddLogEntry(guid + " Error making empty person items request: " + request.ToJson());
                        SyncLog.AddLogEntry(guid + " Error making empty person items response: " + (responce?.ToJson() ?? string.Empty));
                        //find the item that trigger the error
                        responce = addPersonOneByOne(people, 0, currentInterval, currentIntervalEnd);
                        if (responce != null && responce.Errors?.Any() != true)
                        {
                        }
                        else
                        {
                            SyncLog.AddLogEntry(guid + " Error making empty person One By One - aborting");
                            // A null result from the one-by-one fallback also ends here and
                            // throws.
                            throw new API3ResponseException(responce);
                        }
                    }

                    // Results are gathered under a lock and merged after all workers finish; when
                    // keys repeat, the slice added first keeps its value.
                    lock (mapResultListLocker)
                    {
                        mapResultList.Add(new Tuple<Dictionary<String, Gid>, Dictionary<String, String>>(responce.GidMap, responce.AttributeIdMap));
                    }
                }
                while (currentInterval > -1);
            }, count);
            // Task.WaitAll rethrows a worker exception wrapped in AggregateException, which the
            // catch of API3BulkUpload handles like any other failure.
            System.Threading.Tasks.Task.WaitAll(retval);

            // create result map
            Dictionary<String, Gid> mapResult = new Dictionary<String, Gid>();
            Dictionary<String, String> mapAttributeResult = new Dictionary<String, String>();
            foreach (var item in mapResultList)
            {
                foreach (var map in item.Item1)
                {
                    if (!mapResult.ContainsKey(map.Key))
                    {
                        mapResult.Add(map.Key, map.Value);
                    }
                }
                foreach (var map in item.Item2)
                {
                    if (!mapAttributeResult.ContainsKey(map.Key))
                    {
                        mapAttributeResult.Add(map.Key, map.Value);
                    }
                }
            }
            var tupRes = new Tuple<Dictionary<String, Gid>, Dictionary<String, String>>(mapResult, mapAttributeResult);
            needClean = isNeedClean;
            return tupRes;
        }

        /// <summary>
        /// True on every multiple of threshold and on the last item: with threshold 20 and total
        /// 45, current 40 and 45 give true, 41 gives false.
        /// </summary>
        private bool ReachThreshold(int current, int total, int threshold)
        {
            return (current % threshold == 0) || current == total;
        }

        /// <summary>
        /// Sends the queued citation pairs with parallel workers. The first request creates
        /// citations; when it maps gids, the second request, with its citation gids rewritten from
        /// that map, updates the persons. Returns the merged gid map. A failing pair marks the
        /// persons of its citations as failed and the worker goes on, unless the first request has
        /// no citations, in which case the exception ends the upload.
        /// </summary>
        private Dictionary<String, Gid> MakeCitationsInItemsAncestryTree(Queue<Tuple<API3UpdateContainerRequest, API3UpdateContainerRequest>> updateCitations, HashSet<Gid> failedPersonsList, string messageUploadCitations)
        {
            Dictionary<String, Gid> ret = new Dictionary<String, Gid>();

            var mapResultList = new List<Dictionary<String, Gid>>();
            object mapResultListLocker = new object();
            object updateCitationsBlocker = new object();
            object failedPersonsBlocker = new object();
            var citationRequestsCount = updateCitations.Count;
            // The bar's total counts the citations in each pair's second request, and a pair adds
            // that same count once its creation succeeds; every pair must therefore have a second
            // request with a container.
            var totalCitations = updateCitations.Sum(rec => rec.Item2.Container.Citations.Count);
            object uploadedLocker = new object();
            int uploadedCount = 0;
            SetupCurrentProgress(string.Format(messageUploadCitations, uploadedCount, totalCitations), totalCitations);

            // Worker count from the number of pairs: 12 pairs give 12/5 + 1 = 3 workers, while 80
            // give 17 and are capped to 15.
            var count = citationRequestsCount / 5 + 1;
            if (count > MAX_TASK_COUNT)
            {
                count = MAX_TASK_COUNT;
            }

            var retval = Utils.RunParallelTasksWithAction(() =>
            {
                Tuple<API3UpdateContainerRequest, API3UpdateContainerRequest> currentTup = null;
                do
                {
                    // The queue is shared, so Dequeue runs under a lock; an empty queue breaks out
                    // of the do loop and ends the worker.
                    lock (updateCitationsBlocker)
                    {
                        if (updateCitations.Count == 0)
                        {
                            break;
                        }
                        currentTup = updateCitations.Dequeue();
                    }

                    var provider = new ServiceProvider.UpdateContainerProvider(currentTup.Item1);
                    provider.IsDownloadInformation = false;
                    if (_cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }
                    try
                    {
                        var responsePersons = provider.SendRequest();
                        if (responsePersons != null)
                        {
                            var citationsResponse = responsePersons.AddCitationsResponse;
                            if (citationsResponse == null || citationsResponse.Errors?.Any() == true || responsePersons.Errors?.Any() == true)
                            {
                                var guid = Guid.NewGuid();
                                SyncLog.AddLogEntry(guid + " Error making citations request #1 :" + (currentTup?.Item1?.ToJson() ?? string.Empty));
                                SyncLog.AddLogEntry(guid + " Error making citations response #1 :" + (citationsResponse?.ToJson() ?? responsePersons.ToJson() ?? string.Empty));
                                throw new API3ResponseException(citationsResponse);
                            }

                            // With no gids mapped, neither progress nor the second request happens
                            // for this pair.
                            if ((citationsResponse.GidMap?.Count ?? 0) > 0)
                            {

                                lock (uploadedLocker)
                                {
                                    uploadedCount += currentTup.Item2.Container.Citations.Count;
                                    UpdateStepText(string.Format(messageUploadCitations, uploadedCount, totalCitations));
                                    ChangeStepProgressValue(uploadedCount);
                                }

                                lock (mapResultListLocker)
                                {
                                    mapResultList.Add(citationsResponse.GidMap);
                                }

                                // update the citations of the currentTup.Item2 with response items
                                foreach (var item in currentTup.Item2.Container.Citations)
                                {
                                    // Each citation in the second request that the response mapped
                                    // receives its new gid before that request is sent.
                                    if (citationsResponse.GidMap.ContainsKey(item.Gid.V))
                                    {
                                        item.Gid = citationsResponse.GidMap[item.Gid.V];
                                    }
                                }

                                // This request asks for download information, while the creation
                                // request above does not.
                                var providerSouserUpdate = new ServiceProvider.UpdateContainerProvider(currentTup.Item2) { IsDownloadInformation = true };
                                var responsePersonSourceUpdate = providerSouserUpdate.SendRequest();
                                if (responsePersonSourceUpdate != null && responsePersonSourceUpdate.Errors?.Any() != true)
                                {
                                }
                                else
                                {
                                    var guid = Guid.NewGuid();
                                    SyncLog.AddLogEntry(guid + " Error updating citations request #2 : " + (currentTup?.Item2?.ToJson() ?? string.Empty));
                                    SyncLog.AddLogEntry(guid + " Error updating citations response #2 : " + (responsePersonSourceUpdate?.ToJson() ?? string.Empty));
                                    throw new API3ResponseException(responsePersonSourceUpdate);
                                }
                            }
                        }
                        else
                        {
                            var guid = Guid.NewGuid();
                            SyncLog.AddLogEntry(guid + " Error updating citations request * : " + (currentTup?.Item2?.ToJson() ?? string.Empty));
                            SyncLog.AddLogEntry(guid + " Error updating citations response * : " + "no responseSourcesResponse");
                            throw new API3ResponseException(responsePersons);
                        }
                        if (_cancellationToken.IsCancellationRequested)
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Each citation's person gid, Pgid, goes into the failed set, so the retry
                        // round re-creates those persons with their citations.
                        if ((currentTup.Item1?.Container?.Citations?.Count ?? 0) > 0)
                        {
                            var guid = Guid.NewGuid();
                            SyncLog.AddLogEntry(ex, guid + " Error create citations: - reapply for failed persons " + (currentTup?.Item1?.ToJson() ?? string.Empty));
                            foreach (var citation in currentTup.Item1.Container.Citations)
                            {
                                var personKey = citation.Pgid;

                                if (!string.IsNullOrEmpty(personKey?.V))
                                {
                                    lock (failedPersonsBlocker)
                                    {
                                        if (!failedPersonsList.Contains(personKey))
                                        {
                                            failedPersonsList.Add(personKey);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
                while (currentTup != null);
            }, count);
            System.Threading.Tasks.Task.WaitAll(retval);
            // collect result
            foreach (var item in mapResultList)
            {
                // Gid maps from all pairs are merged after the workers end; for a repeated key the
                // first map added keeps its value.
                foreach (var map in item)
                {
                    if (!ret.ContainsKey(map.Key))
                    {
                        ret.Add(map.Key, map.Value);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Updates people items gid from amt gid, and citation result Gid's added in fact items
        /// </summary>
        /// <returns>Dictionary mapping attribute id old gid to new gid</returns>
        private Dictionary<String, String> MakeUpdatePersonItemsAncestryTree(List<Person> people, AP3TreesDataWriter writer, HashSet<Gid> failedPersonsList, string messageUploadPersons)
        {
            // call updatePersons for each by kCount people
            int totalPeopleCount = people.Count;
            int count = 0;
            object intervalsBlocker = new object();
            var intervals = new Queue<int>();
            var mapResultList = new List<Dictionary<String, String>>();
            object mapResultListLocker = new object();
            Dictionary<String, String> result = new Dictionary<String, String>();
            object failedPersonsBlocker = new object();
            totalPeopleCount = people.Count;

            // Same slicing as the placeholder stage: slices of 20 people and people/20 + 1
            // workers, capped at MAX_TASK_COUNT.
            count = totalPeopleCount / 20 + 1;
            if (count > MAX_TASK_COUNT)
            {
                count = MAX_TASK_COUNT;
            }

            var kCount = 20;
            // Session id from the settings written at the start of API3BulkUpload.
            var sessionId = _syncManager.GetSettings()?.FTMSyncID;
            for (int currItem = 0; currItem < totalPeopleCount; currItem += kCount)
            {
                intervals.Enqueue(currItem);
            }
            var peopleGids = new HashSet<Gid>();
            object uploadingLocker = new object();
            var retval = Utils.RunParallelTasksWithAction(() =>
            {
                int currentInterval = -1;
                do
                {
                    lock (intervalsBlocker)
                    {
                        if (intervals.Count > 0)
                        {
                            // After each dequeue the bar is set to the people count minus what is
                            // still queued: for 45 people the three dequeues report 5, 25 and 45,
                            // and the last leaves the bar unchanged because
                            // IncrementCurrentProgress only accepts values below the maximum.
                            currentInterval = intervals.Dequeue();

                            // increment current Progress
                            IncrementCurrentProgress(totalPeopleCount - intervals.Count * kCount);
                        }
                        else
                        {
                            currentInterval = -1;
                        }
                    }
                    if (_cancellationToken.IsCancellationRequested || currentInterval == -1)
                    {
                        break;
                    }
                    var currentIntervalEnd = Utils.GetEndItem(currentInterval, kCount, people.Count);

                    var updateMeidaIds1 = new Dictionary<String, String>();
                    var toUpdatePersonFactCitationIds = new List<API3UpdateContainerRequest>();
                    API3UpdateContainerRequest personsRequest2 = null;
                    // Builds the main requests for this slice; personsRequest2 and
                    // toUpdatePersonFactCitationIds receive follow-up requests that are sent after
                    // the main ones, once their ids have been rewritten from the returned
                    // attribute map.
                    var requests = writer.GetPersonsRequestContainerList(people, ref personsRequest2, ref updateMeidaIds1, ref toUpdatePersonFactCitationIds, false, sessionId, out var dummyFactList, failedPersonsList, currentInterval, currentIntervalEnd);

                    if (requests != null)
                    {
                        var processedPeoplesText = (people.Count > 1) ? GlobalStrings.PeopleStringSmall : GlobalStrings.PersonStringSmall;
                        foreach (var request in requests)
                        {
                            if (_cancellationToken.IsCancellationRequested)
                            {
                                break;
                            }

                            if ((request?.Container?.Persons?.Count ?? 0) != 0)
                            {
                                // Persons already marked failed, by the citation stage or by
                                // another worker, are dropped, and a request left empty is not
                                // sent.
                                request.Container.Persons.RemoveAll(x => failedPersonsList.Contains(x.Gid));
                                if (request.Container.Persons.Any())
                                {
                                    var personResponseProviderSource = new ServiceProvider.UpdateContainerProvider(request);
                                    // Whether the provider asks for download information follows
                                    // the request's UpdateContainerCanBeRetry flag.
                                    personResponseProviderSource.IsDownloadInformation = request.UpdateContainerCanBeRetry;

                                    if (_cancellationToken.IsCancellationRequested)
                                    {
                                        break;
                                    }
                                    lock (uploadingLocker)
                                    {
                                        if (request.Container.Persons != null)
                                        {
                                            // The progress text counts distinct person gids sent
                                            // so far across all workers, guarded by
                                            // uploadingLocker.
                                            peopleGids.UnionWith(request.Container.Persons.Select(p => p.Gid));
                                        }
                                        UpdateStepText(string.Format(messageUploadPersons, peopleGids.Count, people.Count, processedPeoplesText));
                                    }

                                    try
                                    {
                                        var responsePersonSource = personResponseProviderSource.SendRequest();
                                        if (responsePersonSource != null)
                                        {

                                            UpdateContainerResponse resultResponse = responsePersonSource;
                                            if (resultResponse?.UpdatePersonsResponse?.Errors?.Any() != true && responsePersonSource?.Errors?.Any() != true)
                                            {
                                            }
                                            else
                                            {
                                                var guid = Guid.NewGuid();
                                                SyncLog.AddLogEntry(guid + " Error updating person items request : " + (request?.ToJson() ?? string.Empty));
                                                SyncLog.AddLogEntry(guid + " Error updating person items response: " + (resultResponse?.ToJson() ?? responsePersonSource?.ToJson() ?? string.Empty));
                                                throw new API3ResponseException(resultResponse);
                                            }
                                            // The returned attribute map replaces temporary ids in
                                            // the follow-up requests: gender ids in
                                            // personsRequest2, and name, gender and event ids in
                                            // the fact-citation requests. Each cancellation check
                                            // inside these loops leaves only the loop it sits in.
                                            if (resultResponse?.UpdatePersonsResponse?.AttributeIdMap != null)
                                            {
                                                lock (mapResultListLocker)
                                                {
                                                    mapResultList.Add(resultResponse.UpdatePersonsResponse.AttributeIdMap);
                                                }
                                                if (_cancellationToken.IsCancellationRequested)
                                                {
                                                    break;
                                                }
                                                if (personsRequest2?.Container?.Persons != null)
                                                {
                                                    foreach (var personItem in personsRequest2.Container.Persons)
                                                    {
                                                        if (_cancellationToken.IsCancellationRequested)
                                                        {
                                                            break;
                                                        }

                                                        foreach (var genItem in personItem.Genders)
                                                        {
                                                            if (resultResponse.UpdatePersonsResponse.AttributeIdMap.ContainsKey(genItem.Id))
                                                            {
                                                                genItem.Id = resultResponse.UpdatePersonsResponse.AttributeIdMap[genItem.Id];
                                                            }
                                                            if (_cancellationToken.IsCancellationRequested)
                                                            {
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    if (_cancellationToken.IsCancellationRequested)
                                                    {
                                                        break;
                                                    }
                                                }
                                                if (_cancellationToken.IsCancellationRequested)
                                                {
                                                    break;
                                                }
                                                if (toUpdatePersonFactCitationIds.Count > 0)
                                                {
                                                    foreach (var updateItem in toUpdatePersonFactCitationIds)
                                                    {
                                                        if (_cancellationToken.IsCancellationRequested)
                                                        {
                                                            break;
                                                        }
                                                        //when we create people for relations, without facts.
                                                        if (updateItem?.Container?.Persons != null)
                                                        {
                                                            foreach (var updatePersonItem in updateItem.Container.Persons)
                                                            {
                                                                if (_cancellationToken.IsCancellationRequested)
                                                                {
                                                                    break;
                                                                }
                                                                if (updatePersonItem?.Names != null)
                                                                {
                                                                    foreach (var names in updatePersonItem.Names)
                                                                    {
                                                                        if (resultResponse.UpdatePersonsResponse.AttributeIdMap.ContainsKey(names.Id))
                                                                        {
                                                                            names.Id = resultResponse.UpdatePersonsResponse.AttributeIdMap[names.Id];
                                                                        }
                                                                        if (_cancellationToken.IsCancellationRequested)
                                                                        {
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                                if (updatePersonItem?.Genders != null)
                                                                {
                                                                    foreach (var gender in updatePersonItem.Genders)
                                                                    {
                                                                        if (resultResponse.UpdatePersonsResponse.AttributeIdMap.ContainsKey(gender.Id))
                                                                        {
                                                                            gender.Id = resultResponse.UpdatePersonsResponse.AttributeIdMap[gender.Id];
                                                                        }
                                                                        if (_cancellationToken.IsCancellationRequested)
                                                                        {
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                                if (updatePersonItem?.Events != null)
                                                                {
                                                                    foreach (var eventItem in updatePersonItem.Events)
                                                                    {
                                                                        if (resultResponse.UpdatePersonsResponse.AttributeIdMap.ContainsKey(eventItem.Id))
                                                                        {
                                                                            eventItem.Id = resultResponse.UpdatePersonsResponse.AttributeIdMap[eventItem.Id];
                                                                        }
                                                                        if (_cancellationToken.IsCancellationRequested)
                                                                        {
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            var guid = Guid.NewGuid();
                                            SyncLog.AddLogEntry(guid + " Error updating person items request * :" + (request?.ToJson() ?? string.Empty));
                                            SyncLog.AddLogEntry(guid + " Error updating person items response* : " + "Empty responsePersons");
                                            throw new API3ResponseException(responsePersonSource);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure of a request that has persons marks all of
                                        // them failed and the worker goes on; only a failure
                                        // without persons is rethrown.
                                        if (request?.Container?.Persons?.Count > 0)
                                        {
                                            var guid = Guid.NewGuid();
                                            SyncLog.AddLogEntry(ex, guid + " Error update persons: - reapply for failed persons " + (request?.ToJson() ?? string.Empty));
                                            foreach (var person in request.Container.Persons)
                                            {
                                                var personKey = person.Gid;

                                                if (!string.IsNullOrEmpty(personKey?.V))
                                                {
                                                    lock (failedPersonsBlocker)
                                                    {
                                                        if (!failedPersonsList.Contains(personKey))
                                                        {
                                                            failedPersonsList.Add(personKey);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            throw;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Sent once per slice after all main requests; on failure its persons are
                    // marked failed in the same way.
                    if (!_cancellationToken.IsCancellationRequested && personsRequest2?.Container?.Persons != null)
                    {
                        var providerPersonItemsUpdate = new ServiceProvider.UpdateContainerProvider(personsRequest2) { IsDownloadInformation = personsRequest2.UpdateContainerCanBeRetry };
                        try
                        {
                            var updateContainerResponsePersonItemsUpdate = providerPersonItemsUpdate.SendRequest();
                            if (updateContainerResponsePersonItemsUpdate != null && updateContainerResponsePersonItemsUpdate.UpdatePersonsResponse?.Errors?.Any() != true)
                            {
                            }
                            else
                            {
                                var guid = Guid.NewGuid();
                                SyncLog.AddLogEntry(guid + " Error update gender media request : " + personsRequest2.ToJson());

                                SyncLog.AddLogEntry(guid + " Error update gender media response: " + (updateContainerResponsePersonItemsUpdate?.ToJson() ?? string.Empty));
                                throw new API3ResponseException(updateContainerResponsePersonItemsUpdate);
                            }
                        }
                        catch (Exception ex)
                        {
                            if (personsRequest2?.Container?.Persons?.Count > 0)
                            {
                                var guid = Guid.NewGuid();
                                SyncLog.AddLogEntry(ex, guid + " Error update persons: - reapply for failed persons " + (personsRequest2?.ToJson() ?? string.Empty));
                                foreach (var person in personsRequest2.Container.Persons)
                                {
                                    var personKey = person.Gid;

                                    if (!string.IsNullOrEmpty(personKey?.V))
                                    {
                                        lock (failedPersonsBlocker)
                                        {
                                            if (!failedPersonsList.Contains(personKey))
                                            {
                                                failedPersonsList.Add(personKey);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }

                    if (!_cancellationToken.IsCancellationRequested && toUpdatePersonFactCitationIds.Count > 0)
                    {
                        foreach (var updateRequest in toUpdatePersonFactCitationIds)
                        {
                            if ((updateRequest?.Container?.Persons?.Count ?? 0) != 0)
                            {
                                updateRequest.Container.Persons.RemoveAll(x => failedPersonsList.Contains(x.Gid));
                                if (updateRequest.Container.Persons.Any())
                                {
                                    // Error responses are retried: attempts 1 and 2 loop again,
                                    // and attempt 3 throws into the catch, which marks the persons
                                    // failed and stops. A request that throws is not retried and
                                    // goes straight to the catch.
                                    int countTosestAfterUpdate = 0;
                                    while (true)
                                    {
                                        if (_cancellationToken.IsCancellationRequested)
                                        {
                                            break;
                                        }
                                        var providerUpdate = new ServiceProvider.UpdateContainerProvider(updateRequest) { IsDownloadInformation = true };
                                        try
                                        {
                                            var updateContainerResponseUpdate = providerUpdate.SendRequest();
                                            if (updateContainerResponseUpdate != null && updateContainerResponseUpdate.UpdatePersonsResponse?.Errors?.Any() != true)
                                            {
                                            }
                                            else
                                            {
                                                countTosestAfterUpdate++;
                                                if (countTosestAfterUpdate < 3)
                                                {
                                                    continue;

                                                }

                                                var guid = Guid.NewGuid();
                                                SyncLog.AddLogEntry(guid + " Error update factAfterUpdate request : " + updateRequest?.ToJson());
                                                SyncLog.AddLogEntry(guid + " Error update factAfterUpdate response: " + updateContainerResponseUpdate?.ToJson());
                                                throw new API3ResponseException(updateContainerResponseUpdate);
                                            }
                                            break;
                                        }
                                        catch (Exception ex)
                                        {
                                            if (updateRequest?.Container?.Persons?.Count > 0)
                                            {
                                                var guid = Guid.NewGuid();
                                                SyncLog.AddLogEntry(ex, guid + " Error update persons: - reapply for failed persons " + (updateRequest?.ToJson() ?? string.Empty));
                                                foreach (var person in updateRequest.Container.Persons)
                                                {
                                                    var personKey = person.Gid;

                                                    if (!string.IsNullOrEmpty(personKey?.V))
                                                    {
                                                        lock (failedPersonsBlocker)
                                                        {
                                                            if (!failedPersonsList.Contains(personKey))
                                                            {
                                                                failedPersonsList.Add(personKey);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                throw;
                                            }

                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                while (currentInterval > -1);
            }, count);
            System.Threading.Tasks.Task.WaitAll(retval);

            // collect result
            foreach (var item in mapResultList)
            {
                // Attribute maps are merged after all workers finish; for a repeated key the first
                // map added keeps its value.
                foreach (var map in item)
                {
                    if (!result.ContainsKey(map.Key))
                    {
                        result.Add(map.Key, map.Value);
                    }
                }
            }
            // When attribute ids came back and the writer holds fact-to-citation links, the writer
            // index is cleared before returning.
            if ((result?.Count ?? 0) > 0)
            {
                if ((writer.FactToCitations?.Count ?? 0) > 0)
                {
                    writer.ClearIndex();
                }
            }
            return result;
        }
        /// <summary>
        /// Starts a new detailed stage at position 0 with the given maximum and label, and reports
        /// it at once.
        /// </summary>
        private void SetupCurrentProgress(string stepLabel, int stepMaximum = 100, bool isStepCountUnknow = false)
        {
            _currentDetailedStep = 0;
            _maximumDetailedStep = stepMaximum;
            _detailedStepDescription = stepLabel;
            _isDetailedStepCountUnknow = isStepCountUnknow;
            ClarificationExecutionProgress?.Invoke(this, new Tuple<int, int, string, bool>(_maximumDetailedStep, _currentDetailedStep, _detailedStepDescription, isStepCountUnknow));
        }

        /// <summary>
        /// Handler for the media uploader: a positive count below the maximum becomes the position,
        /// 0 or less adds one, and a count at or above the maximum leaves the position. With 10
        /// files, 4 shows 4 of 10, while 10 keeps the previous value.
        /// </summary>
        private void UploadedMediaFilesCountChanged(int uploadedMedia)
        {
            if (uploadedMedia > 0)
            {
                if (uploadedMedia < _maximumDetailedStep)
                {
                    _currentDetailedStep = uploadedMedia;
                }
            }
            else
            {
                _currentDetailedStep++;
            }
            UpdateStepText(string.Format(GlobalStrings.UploadMediaFilesFormatter, _currentDetailedStep, _maximumDetailedStep));
            ChangeStepProgressValue(_currentDetailedStep);
        }

        /// <summary>
        /// Same rule as the media handler, but it reports through ClarificationExecutionProgress
        /// with the stored description; called with no argument it adds one.
        /// </summary>
        private void IncrementCurrentProgress(int currentDetailedProgressValue = 0)
        {
            if (currentDetailedProgressValue > 0)
            {
                if (currentDetailedProgressValue < _maximumDetailedStep)
                {
                    _currentDetailedStep = currentDetailedProgressValue;
                }
            }
            else
            {
                _currentDetailedStep++;
            }
            ClarificationExecutionProgress?.Invoke(this, new Tuple<int, int, string, bool>(_maximumDetailedStep, _currentDetailedStep, _detailedStepDescription, _isDetailedStepCountUnknow));

        }

        /// <summary>
        /// Adds the value, or 1 when the value is 0 or less; the position is not capped at the
        /// maximum.
        /// </summary>
        private void IncrementCurrentProgressByValue(int valueToAdd)
        {
            if (valueToAdd > 0)
            {
                _currentDetailedStep += valueToAdd;
            }
            else
            {
                _currentDetailedStep++;
            }
            ClarificationExecutionProgress?.Invoke(this, new Tuple<int, int, string, bool>(_maximumDetailedStep, _currentDetailedStep, _detailedStepDescription, _isDetailedStepCountUnknow));
        }

        /// <summary>
        /// Attaches media one by one, retrying a failed item as a replacement
        /// </summary>
        /// <returns>true when a media item could not be attached</returns>
        private bool OnErrorAttachingMedia(API3UpdateContainerRequest updateMediaRequest)
        {
            var newGuid = Guid.NewGuid();
            SyncLog.AddLogEntry(newGuid + " Start attaching Media to Tree one by one.");
            var requestTrouble = false;
            // Each media item of the failed container is sent alone; a failed add is resent with
            // its update state set to Replace, and the first item that fails both ways stops the
            // loop and returns true, leaving the items after it untried.
            foreach (var media in updateMediaRequest.Container.Media)
            {
                API3UpdateContainerRequest requestOne = new API3UpdateContainerRequest();
                requestOne.Container = new Container(null, null, null, null, null, null, null, "3.0") { Media = new List<Media> { media } };
                var providerUpdateContainer = new ServiceProvider.UpdateContainerProvider(requestOne) { IsDownloadInformation = false };
                UpdateContainerResponse responseUpdateContainer = null;
                try
                {
                    responseUpdateContainer = providerUpdateContainer.SendRequest();
                }
                catch (Exception)
                {
                    responseUpdateContainer = null;
                }

                if (responseUpdateContainer?.AddMediaResponse?.ErrorCode == 0)
                {
                    continue;
                }
                else
                {
                    // Setting Us changes the media object itself, so the caller's container holds
                    // the Replace value afterwards.
                    media.Us = EntityBase.UsEnum.Replace;
                    // update the gid
                    API3UpdateContainerRequest requestOneReplace = new API3UpdateContainerRequest();
                    requestOneReplace.Container = new Container(null, null, null, null, null, null, null, "3.0") { Media = new List<Media> { media } };
                    var providerUpdateContainerReplace = new ServiceProvider.UpdateContainerProvider(requestOneReplace) { IsDownloadInformation = false };

                    var responseUpdateContainerReplace = providerUpdateContainerReplace.SendRequest();
                    if (responseUpdateContainerReplace == null || responseUpdateContainerReplace.ErrorCode != 0)
                    {
                        SyncLog.AddLogEntry(newGuid + " Error attaching Media to Tree request : " + (requestOneReplace.ToJson() ?? string.Empty));
                        SyncLog.AddLogEntry(newGuid + " Error attaching Media to Tree response : " + (responseUpdateContainerReplace?.ToJson() ?? string.Empty));
                        requestTrouble = true;
                        break;
                    }
                }
            }
            return requestTrouble;
        }

        /// <summary>
        /// Saves the state in the sync manager and then in both SyncProjects stores, the one opened
        /// with false and the one opened with true.
        /// </summary>
        private void UpdateSyncState(FtmSyncState syncState, bool syncFinished = false)
        {
            _syncManager.UpdateFtmState(syncState, syncFinished);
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
        /// Mapping import progress is taken as an absolute position on the detailed bar.
        /// </summary>
        private void SyncManager_MappingsImportProgress(object sender, EventArgs<int> e)
        {
            IncrementCurrentProgress(e.Data);
        }

        /// <summary>
        /// Adds the last overall step when the import starts and moves the detailed bar by one.
        /// </summary>
        private void SyncManager_MappingsImportStarting(object sender, EventArgs<FtmSyncState> e)
        {
            IncrementTotalProgress();
            IncrementCurrentProgress();
        }

        private void AddSyncLogEntry(string message, FtmSyncState state = null)
        {
            SyncLog.AddLogEntry(message, state);
        }

        /// <summary>
        /// Runs after the bulk upload whatever its result: a last error on the sync manager makes
        /// it false, and a canceled token makes it false and removes the tree's mappings, project
        /// records and remote tree, ignoring any failure. With a last error or no state the tree id
        /// stays 0, so no tree is removed.
        /// </summary>
        private bool SyncManager_ProccessUploadComplete()
        {
            bool success = true;
            AddSyncLogEntry("BulkUpload complete");

            FtmSyncState state = null;
            

            var lastError = _syncManager.GetLastError();
            long treeID = 0;
            if (lastError != null)
            {
                SyncLog.AddLogEntry(lastError);
                success = false;
            }
            else
            {

                try
                {
                    state = _syncManager.GetCurrentState();
                    if (state != null)
                    {
                        treeID = state.TreeId;
                    }
                    if (state != null)
                    {
                        AddSyncLogEntry("Get state in sync db", state);
                    }
                    else
                    {
                        AddSyncLogEntry("There is no state in sync db");
                    }
                }
                catch { }
            }

            if (_cancellationToken.IsCancellationRequested)
            {
                success = false;
                try
                {
                    AddSyncLogEntry("User canceled. Clear sync mappings.");
                    // Mappings are cleared on cancellation even when no tree id is known.
                    _syncManager.ClearMappings();
                }
                catch { }
                if (treeID > 0)
                {
                    try
                    {
                        AddSyncLogEntry("User canceled. Remove tree from AMT with TreeId: " + treeID.ToString(), state);
                        using (var ancestryProject = new SyncProjects(true))
                        {
                            // The project record is removed and saved in both stores before the
                            // tree is removed through the sync manager.
                            ancestryProject.RemoveProject(treeID);
                            ancestryProject.SaveChanges();
                        }
                        using (var ancestryProject = new SyncProjects(false))
                        {
                            ancestryProject.RemoveProject(treeID);
                            ancestryProject.SaveChanges();
                        }
                        _syncManager.RemoveTree(treeID);
                    }
                    catch { }
                }
            }
            return success;
        }

        /// <summary>
        /// Uploads media files through the shared uploader instance, passing MAX_TASK_COUNT,
        /// MAX_FAIL_COUNT and the token; the progress handler is attached only for this call, and
        /// ids of unsupported media are passed to the sync manager to be ignored.
        /// </summary>
        private void ProcessUploadMediaToAncestry(ref Project project, List<MediaUploaded> mediaToUpload, List<Tuple<int, Exception>> failedMediaIDs, Dictionary<String, String> successMedias)
        {
            // handle upload media to Ancestry
            WebServiceProxies.API3.API3MediaFilesUploader.Instance.MediaFileProcessed += UploadedMediaFilesCountChanged;

            WebServiceProxies.API3.API3MediaFilesUploader.Instance.ProcessUploadMediaToAncestry(ref project, mediaToUpload, failedMediaIDs, successMedias, (mediaID) =>
            {
                _syncManager?.IgnoreUnsupportedMedia(mediaID);
            },
            MAX_TASK_COUNT,MAX_FAIL_COUNT,_cancellationToken);

            // Detached right after the call, since the uploader instance is shared beyond this
            // object.
            WebServiceProxies.API3.API3MediaFilesUploader.Instance.MediaFileProcessed -= UploadedMediaFilesCountChanged;
        }
    }
}
