/*
 * Downloads a FamilySearch tree into a new FTM file behind a modal two-level progress dialog, then
 * asks the host to open that file. DownloadTree copies its arguments into fields, builds the
 * dialog and starts GetDownloadTask. That task runs three stages on the dialog's progress object:
 * export from the FamilySearch service, reading the export into a Project, and importing it
 * through TreeImporter. Export errors become message boxes chosen by HTTP status and are then
 * rethrown, so DownloadTree only sees success or failure. The Cancel button and the export error
 * path both go through CancelDownload, which sets the shared _canceled flag and cancels the token
 * every stage receives.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using FTM.Data;
using FTM.UI.Common.CustomMessageBoxes;
using FTM.UI.Common.DoubleProgressDialog;
using FTM.Data.DB;
using FTM.Data.NextDB;
using FTM.Import;
using FTM.Shared;
using FTM.Shared.Controls.ResearchService;
using FTM.Shared.Helpers;
using FTM.Sync.Data;
using FTM.Shared.Services;
using FTM.Services.FamilySearch;
using FTM.Sync.Manager;
using FTM.Sync.Shared;
using FTM.Sync.Shared.API3;
using FTM.Sync.Shared.FS;
using MyFamily.Shared.Interfaces;
using FTM.UI.Common;
using FTM.UI.Common.Services;
using System.IO;
using FTM.Shared.Interfaces;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.FamilySearchPanel
{
    public class TreeDownloader
    {
        /// <summary>
        /// HTTP status 429 (Too Many Requests); the switch in GetDownloadTask casts it to
        /// HttpStatusCode to compare it with the response status.
        /// </summary>
        private const int TooManyRequestsStatusCode = 429;

        /// <summary>
        /// Created anew by each GetDownloadTask call; its token goes to the export, read and import
        /// stages, and CancelDownload cancels it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        private DataManager _dbManager;

        private IFamilySearchService _familySearchService;

        private IFTMMessageBoxService _messageBoxService;

        /// <summary>
        /// Generation counts copied from the arguments and handed on to ExportTreeAsync by
        /// StartFamilySearchDownload.
        /// </summary>
        private int _generationsOfDescendantsToInclude;

        private int _numberOfAncestorGenerations;

        private int _numberOfDescendantGenerations;

        /// <summary>
        /// Built per DownloadTree call; CancelDownload and ImportTree read it, and it is reset to
        /// null when DownloadTree returns.
        /// </summary>
        private ICustomDoubleProgressDialog _progressDlg;

        /// <summary>
        /// Set by CancelDownload, which also runs on every export error; while true, DownloadTree
        /// does not open the new file.
        /// </summary>
        private bool _canceled;

        private string _projectLocationText;

        private string _rootId;

        private SyncManager _syncManager;

        /// <summary>
        /// Raised with the new file's path and a flag asking to skip the exclusive-access check,
        /// only after a successful, uncanceled download.
        /// </summary>
        public event EventHandler<EventArgs<Tuple<string, bool>>> OpenFtmFile;

        /// <summary>
        /// Raised after OpenFtmFile once the download succeeded, so subscribers can reset their
        /// input.
        /// </summary>
        public event EventHandler ClearForms;

        /// <summary>
        /// Blocks in the modal dialog until the download task finishes. Each call overwrites the
        /// fields, so the instance holds the state of one download at a time.
        /// </summary>
        public void DownloadTree(TreeDownloaderArgs treeDownloaderArgs)
        {
            _familySearchService = treeDownloaderArgs.FamilySearchService;
            _messageBoxService = treeDownloaderArgs.MessageBoxService;
            _rootId = treeDownloaderArgs.RootId;
            _numberOfAncestorGenerations = treeDownloaderArgs.NumberOfAncestorGenerations;
            _numberOfDescendantGenerations = treeDownloaderArgs.NumberOfDescendantGenerations;
            _generationsOfDescendantsToInclude = treeDownloaderArgs.GenerationsOfDescendantsToInclude;
            _projectLocationText = treeDownloaderArgs.ProjectLocationText;
            _syncManager = treeDownloaderArgs.SyncManager;
            _dbManager = treeDownloaderArgs.DbManager;
            // Reset so a cancel from an earlier call does not suppress opening this file.
            _canceled = false;
            // The total bar counts three stages (export, read, import), hence a maximum of 3; the
            // inner bar runs 0 to 100 within a stage.
            _progressDlg = new CustomDoubleProgressDialog(GlobalStrings.DownloadProgress_Title)
            {
                Image = GlobalResources.FS_logo_win_big.ToBitmapSource(),
                HeaderText = GlobalStrings.DownloadingDataFromFamilySearch,
                BoldText2 = GlobalStrings.FTMTree,
                RegularText2 = FileUtils.GetFileNameWithoutExtension(treeDownloaderArgs.ProjectLocationText),
                TotalProgressText = GlobalStrings.Progress,
                TotalProgressMax = 3.0,
                IsTotalProgressIndeterminate = false,
                ProgressMax = 100.0,
                IsProgressIndeterminate = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            _progressDlg.AddButton(GlobalStrings.Cancel, CancelDownload, CustomButtonAlignment.Right);
            _progressDlg.AddButton(GlobalStrings.ButtonHelp, ShowFSHelp, CustomButtonAlignment.Left);
            // Calling the async method starts the export at once, before the dialog is shown; the
            // token source is created before its first await.
            Task<bool> downloadTask = GetDownloadTask(_progressDlg.Progress);
            bool errorFlag = false;
            try
            {
                // errorFlag becomes true when the dialog reports false or throws; GetDownloadTask
                // rethrows export errors after showing its message, so they land in the catch.
                errorFlag = !_progressDlg.ShowDialogAndWaitTask(downloadTask, true).Result;
            }
            catch
            {
                errorFlag = true;
            }
            // A run can report true while _canceled is set, for example when Cancel is pressed
            // after ImportTree returned, so both are checked.
            if (!errorFlag && !_canceled)
            {
                OpenNewFile(treeDownloaderArgs.ProjectLocationText);
                // Thumbnails are generated only when a DataManager with a NextDB was supplied.
                if (_dbManager?.NextDB != null)
                {
                    _dbManager.NextDB.GenerateAllMediaThumbnailsThreaded();
                }
                ClearForms?.Invoke(this, EventArgs.Empty);
            }
            _progressDlg = null;
        }

        /// <summary>
        /// Reports whether the new file may be opened. TotalProgressValue becomes 1 after the
        /// export, 2 after reading and 3 (the max) when done or failed, so the outer bar always
        /// ends full.
        /// </summary>
        private async Task<bool> GetDownloadTask(ICustomDoubleProgress progress)
        {
            _cancellationTokenSource = new CancellationTokenSource();
            CancellationToken cancelToken = _cancellationTokenSource.Token;
            (ExportPersonResponse response, string rootPerson, bool isIncomplete) result;
            try
            {
                result = await StartFamilySearchDownload(_rootId, _numberOfAncestorGenerations, _numberOfDescendantGenerations, _generationsOfDescendantsToInclude, progress, cancelToken);
            }
            catch (Exception error)
            {
                // Runs before any message, so every failed export also sets _canceled and cancels
                // the token.
                CancelDownload();
                // Only a WebException wrapped as the inner exception carries an HTTP status; for
                // example a 404 inside it leads to the person-not-found message.
                HttpWebResponse webResponse = (error?.InnerException as WebException)?.Response as HttpWebResponse;
                if (webResponse != null)
                {
                    switch (webResponse.StatusCode)
                    {
                        case HttpStatusCode.NotFound:
                        case HttpStatusCode.Forbidden:
                        case HttpStatusCode.Gone:
                        case HttpStatusCode.BadRequest:
                            ShowErrorMessagePersonNotFound(_rootId);
                            break;
                        case (HttpStatusCode)TooManyRequestsStatusCode:
                            ShowFSServerIsBusyMessage();
                            break;
                        default:
                            ShowErrorMessage();
                            break;
                    }
                }
                else if (!(error is OperationCanceledException))
                {
                    // Other failures get the generic connection message, while a plain
                    // OperationCanceledException from the user's cancel shows nothing.
                    ShowErrorMessage();
                }
                progress.TotalProgressValue = progress.TotalProgressMax;
                // Rethrown so the task faults and DownloadTree treats the run as an error.
                throw;
            }
            bool isIncomplete = result.isIncomplete;
            // An incomplete export is kept only when the user picks Import in the warning dialog;
            // declining ends the run with false.
            if (isIncomplete && !ShowIncompleteDownloadDialog())
            {
                // The response's collections are disposed only where they implement IDisposable;
                // every exit after a successful export repeats this.
                progress.TotalProgressValue = progress.TotalProgressMax;
                (result.response?.Persons as IDisposable)?.Dispose();
                (result.response?.Sources as IDisposable)?.Dispose();
                (result.response?.ChildRelations as IDisposable)?.Dispose();
                (result.response?.Relations as IDisposable)?.Dispose();
                return false;
            }
            // An export with no persons, where a null response or list counts as 0, is treated as
            // the root ID not being found.
            if ((result.response?.Persons?.Count ?? 0) < 1)
            {
                ShowErrorMessagePersonNotFound(_rootId);
                progress.TotalProgressValue = progress.TotalProgressMax;
                (result.response?.Persons as IDisposable)?.Dispose();
                (result.response?.Sources as IDisposable)?.Dispose();
                (result.response?.ChildRelations as IDisposable)?.Dispose();
                (result.response?.Relations as IDisposable)?.Dispose();
                return false;
            }
            // Stage two: the inner bar goes indeterminate while the export is converted into a
            // Project with the FamilySearch schema.
            progress.TotalProgressValue = 1.0;
            progress.IsProgressIndeterminate = true;
            progress.ProgressValue = 0.0;
            IProvideData provideData = ProvideDataCreator.Create(result.response);
            // The root person returned by the export is set on the project before it is read.
            provideData.Project.RootPerson = result.rootPerson;
            Project project = await new FSTreesDataReader(SchemaType.FamilySearch_TOGETHER, progress).ReadProjectAsync(provideData, cancelToken);
            // Stops before the import stage when cancel arrived during reading; this exception
            // leaves the task without any message and DownloadTree treats it as an error.
            cancelToken.ThrowIfCancellationRequested();
            progress.TotalProgressValue = 2.0;
            progress.ProgressValue = 0.0;
            // Stage three writes the Project to _projectLocationText; a canceled import or one
            // reporting failure returns false, while other importer exceptions propagate out of
            // this task.
            bool isSuccess = await ImportTree(project, cancelToken);
            progress.TotalProgressValue = progress.TotalProgressMax;
            progress.IsProgressIndeterminate = true;
            progress.ProgressValue = 100.0;
            // The "open file" text only shows when the import succeeded and no cancel arrived.
            if (isSuccess && !_canceled && !_cancellationTokenSource.IsCancellationRequested)
            {
                progress.ProgressText = GlobalStrings.OpenFile;
            }
            (result.response?.Persons as IDisposable)?.Dispose();
            (result.response?.Sources as IDisposable)?.Dispose();
            (result.response?.ChildRelations as IDisposable)?.Dispose();
            (result.response?.Relations as IDisposable)?.Dispose();
            // A failed import has removed its file: false keeps DownloadTree from opening it.
            return isSuccess;
        }

        /// <summary>
        /// Shows the not-found dialog with the root ID formatted into its main text.
        /// </summary>
        private void ShowErrorMessagePersonNotFound(string rootId)
        {
            CustomMessageBoxHelper.CreateSimpleDialog(_messageBoxService, string.Format(GlobalStrings.CannotFindFormatter1, rootId), GlobalStrings.FamilySearchIDNotFoundDescr).ShowDialog();
        }

        private void ShowErrorMessage()
        {
            CustomMessageBoxHelper.CreateSimpleDialog(_messageBoxService, GlobalStrings.SafeConnectionFailOnDownloadMessage, GlobalStrings.FamilySearchSafeConnectionFailOnUploadDetailedMessage).ShowDialog();
        }

        private void ShowFSServerIsBusyMessage()
        {
            CustomMessageBoxHelper.CreateSimpleDialog(_messageBoxService, GlobalStrings.FamilySearchServersAreBusyRightNow, GlobalStrings.TheOperationYouAreTryingToPerformCannotBeProcessed).ShowDialog();
        }

        /// <summary>
        /// Asks whether to import a partial tree. Cancel is both the default and the cancel button;
        /// only a result of 1, the import button's position in the array, returns true, and
        /// anything else, null included, declines.
        /// </summary>
        private bool ShowIncompleteDownloadDialog()
        {
            FTM.Shared.Services.MessageBoxService.ButtonInfo importButton = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.ButtonImport);
            FTM.Shared.Services.MessageBoxService.ButtonInfo cancelButton = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.Cancel);
            int? result = CustomMessageBoxHelper.CreateStandardDialog(_messageBoxService, GlobalStrings.ProductName, GlobalStrings.IncompleteDownloadFromFamilySearch, GlobalStrings.AnErrorOccurredSomePartsOfTheTreeHaveNotBeenDownloaded, FTM.Shared.Services.MessageBoxService.Image.Warning, new FTM.Shared.Services.MessageBoxService.ButtonInfo[2] { cancelButton, importButton }, cancelButton, cancelButton).ShowDialog();
            return result == 1;
        }

        private async Task<bool> ImportTree(Project project, CancellationToken token)
        {
            // The importer reports to the same dialog progress the earlier stages use.
            TreeImporter importer = new TreeImporter(_progressDlg.Progress, _syncManager);
            return await importer.ImportFile(project, _projectLocationText, token);
        }

        /// <summary>
        /// Sets both the flag read by DownloadTree and the token observed by the export, read and
        /// import stages.
        /// </summary>
        private void CancelDownload()
        {
            _canceled = true;
            _cancellationTokenSource?.Cancel();
            _progressDlg.ProgressText = GlobalStrings.Cancel;
        }

        private void ShowFSHelp()
        {
            HelpUtility.ShowHelp(Utils.GetHelpFilePath(), System.Windows.Forms.HelpNavigator.Topic, "c_Plan\\To_create_a_new_tree_from_FamilySearch.htm");
        }

        /// <summary>
        /// The service takes progress second, ahead of the generation counts, so the arguments are
        /// reordered here.
        /// </summary>
        private Task<(ExportPersonResponse result, string rootPerson, bool isIncomplete)> StartFamilySearchDownload(string rootId, int ancestNumGens, int descendNumGens, int ancestDescendNumGens, ICustomDoubleProgress progress, CancellationToken token)
        {
            return _familySearchService.ExportTreeAsync(rootId, progress, ancestNumGens, descendNumGens, ancestDescendNumGens, token);
        }

        /// <summary>
        /// DownloadTree calls this with the default false, so handlers are asked to check exclusive
        /// access.
        /// </summary>
        private void OpenNewFile(string fileName, bool dontCheckExclusiveAccess = false)
        {
            this.OpenFtmFile?.Invoke(this, new EventArgs<Tuple<string, bool>>(new Tuple<string, bool>(fileName, dontCheckExclusiveAccess)));
        }
    }
}
