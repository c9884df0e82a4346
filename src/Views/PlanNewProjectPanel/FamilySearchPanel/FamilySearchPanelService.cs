/*
 * Links the family-search panel to the composite application. It looks up shared services through
 * the injected work item and passes global broker events (connectivity, settings, login, database
 * opened) on through its own plain events. It also publishes delete and open requests back onto
 * the broker. WorkItem must be injected before any member that touches services runs, because the
 * service properties read it on every call. Tree downloads go to a new TreeDownloader after this
 * service fills its argument object and forwards the downloader's open and clear events. The
 * folder last chosen in the folder dialog is remembered until a settings change no longer matches
 * it.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;

using FTM.Connectivity;
using FTM.Shared;
using FTM.UI.Common;
using FTM.UI.Common.CustomMessageBoxes;
using FTM.UI.Common.ProgramSettingsInfoChanged;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.FamilySearchPanel
{
    public class FamilySearchPanelService : IFamilySearchPanelService
    {
        /// <summary>
        /// Folder last accepted by OpenFileBrowserDialog. It stays null until one is chosen and is
        /// reset by OnProgramSettingsChanged.
        /// </summary>
        private string _lastSelectedFolder;

        #region service being injected

        /// <summary>
        /// Looked up on each access rather than cached, so it is null when no such service is
        /// registered. LoginToFamilySearch guards with ?., while the other callers dereference it
        /// directly.
        /// </summary>
        private FTM.Shared.Controls.ResearchService.IFamilySearchService FamilySearchService => WorkItem.Services.Get<FTM.Shared.Controls.ResearchService.IFamilySearchService>();

        [ServiceDependency]
        public WorkItem WorkItem { private get; set; }

        #endregion

        #region public events

        /// <summary>
        /// Published globally with the path and a shouldCreateLink flag, which DoDeleteFtmFile
        /// always sets to true.
        /// </summary>
        [EventPublication("DeleteFtmFile", PublicationScope.Global)]
        public event EventHandler<EventArgs<(string filePath, bool shouldCreateLink)>> DeleteFtmFile;

        public event EventHandler<ConnectionStateChangedEventArgs> ConnectivityChanged;

        /// <summary>
        /// Queries the root work item's connection manager on each read; a missing manager yields
        /// false rather than an exception.
        /// </summary>
        public bool IsConnected => WorkItem.RootWorkItem.Services.Get<IConnectionManager>()?.ConnectionState == ConnectionState.Connected;

        public event EventHandler<EventArgs<SettingsChanged>> ProgramSettingsChanged;

        [EventPublication("OpenFtmFile")]
        public event EventHandler<EventArgs<Tuple<string, bool>>> OpenFtmFile;

        public event EventHandler ClearForms;

        public event EventHandler<EventArgs<bool>> LoginStateChanged;

        public event EventHandler<EventArgs<string>> FtmDatabaseOpened;

        #endregion

        #region public methods

        /// <summary>
        /// Returns true at once when already logged in, otherwise returns the login attempt's
        /// result. A missing service reads as not logged in and then as a failed login, giving
        /// false.
        /// </summary>
        public bool LoginToFamilySearch()
        {
            if (FamilySearchService?.IsLoggedIn != true)
            {
                return FamilySearchService?.Login() == true;
            }

            return true;
        }

        public void DoDeleteFtmFile(string filePath)
        {
            DeleteFtmFile?.Invoke(this, new EventArgs<(string, bool)>((filePath, true)));
        }

        /// <summary>
        /// Returns (success, person id, display name, tree name), where success is true only when a
        /// non-empty tree name is derived. With no user returned, the id and name come back null,
        /// while any exception gives false and three empty strings.
        /// </summary>
        public async Task<(bool, string, string, string)> GetFamilySearchTreeName()
        {
            try
            {
                var result = await FamilySearchService.GetCurrentUserAsync(CancellationToken.None);
                var fsUser = result.Users.FirstOrDefault();
                var fsUserTreeName = GetTreeNameByUser(fsUser);
                return (!string.IsNullOrEmpty(fsUserTreeName), fsUser?.PersonId, fsUser?.DisplayName, fsUserTreeName);
            }
            catch (Exception)
            {
                return (false, string.Empty, string.Empty, string.Empty);
            }
        }

        public async Task<string> GetFSPersonName(string fsId)
        {
            return await FamilySearchService.GetFSPersonName(fsId);
        }

        public void ShowOkMessageBox(string text, string caption)
        {
            // Uses the application's message box service, while ShowOkCancelMessageBox below uses
            // the plain WPF message box with a warning icon.
            var okDialog = CustomMessageBoxHelper.CreateSimpleDialog(WorkItem.Services.Get<FTM.UI.Common.Services.IFTMMessageBoxService>(), caption, text);
            okDialog.ShowDialog();
        }

        public bool ShowOkCancelMessageBox(string text, string caption)
        {
            var result = System.Windows.MessageBox.Show(text, caption, MessageBoxButton.OKCancel, MessageBoxImage.Warning);
            return result == MessageBoxResult.OK;
        }

        /// <summary>
        /// Overwrites the service fields of the caller's args before starting the download. The
        /// data manager uses a direct cast, so another implementation throws InvalidCastException,
        /// and the sync manager uses "as", which gives null instead.
        /// </summary>
        public void DownloadTree(TreeDownloaderArgs args)
        {
            var treeDownloader = new TreeDownloader();
            args.FamilySearchService = FamilySearchService;
            args.MessageBoxService = WorkItem.Services.Get<FTM.UI.Common.Services.IFTMMessageBoxService>();
            args.DbManager = (FTM.Data.DataManager)WorkItem.Services.Get<MyFamily.Shared.Interfaces.IDataService>();
            args.SyncManager = WorkItem.Services.Get<FTM.Shared.Services.ISyncService>(true) as FTM.Sync.Manager.SyncManager;
            // Each call creates a new downloader and subscribes to it, so its events reach this
            // service's subscribers with the downloader as sender.
            treeDownloader.OpenFtmFile += (sender, eventArgs) => OpenFtmFile?.Invoke(sender, eventArgs);
            treeDownloader.ClearForms += (sender, eventArgs) => ClearForms?.Invoke(sender, eventArgs);
            treeDownloader.DownloadTree(args);
        }

        /// <summary>
        /// Opens at the remembered folder, or else at the project folder setting, and returns null
        /// when the user cancels.
        /// </summary>
        public string OpenFileBrowserDialog()
        {
            var fbd = new FolderBrowserDialog
            {
                SelectedPath = string.IsNullOrEmpty(_lastSelectedFolder) ?
                    Settings.Default.ProjectFolder : _lastSelectedFolder
            };
            while (fbd.ShowDialog() == DialogResult.OK)
            {
                // A folder that fails the file-creation test reopens the dialog at the project
                // folder instead of being returned.
                if (Utils.TestFileCreation(fbd.SelectedPath))
                {
                    _lastSelectedFolder = fbd.SelectedPath;
                    return fbd.SelectedPath;
                }
                fbd.SelectedPath = Settings.Default.ProjectFolder;
            }

            return null;
        }

        #endregion

        #region event subscriptions

        [EventSubscription("ConnectivityChanged", ThreadOption.UserInterface)]
        public void HandleConnectivityChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            ConnectivityChanged?.Invoke(sender, e);
        }

        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, EventArgs<SettingsChanged> e)
        {
            // Any remembered folder that differs from the current project folder is dropped, so
            // the next dialog opens at the setting. For example, remembered C:\Trees with project
            // folder C:\Docs resets it.
            if (_lastSelectedFolder != Settings.Default.ProjectFolder)
            {
                _lastSelectedFolder = null;
            }
            ProgramSettingsChanged?.Invoke(sender, e);
        }

        [EventSubscription("UserLoggedInFS", ThreadOption.UserInterface)]
        public void HandleLoginStateChanged(object sender, EventArgs<bool> e)
        {
            LoginStateChanged?.Invoke(sender, e);
        }

        [EventSubscription("FtmDatabaseOpened", Thread = ThreadOption.UserInterface)]
        public void OnFtmDatabaseOpened(object sender, EventArgs<string> e)
        {
            FtmDatabaseOpened?.Invoke(sender, e);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Prefers the family name, then the last space-separated word of the full name, then of
        /// the display name; a full name "X Y Z" with no family name gives "Z". A trailing space
        /// makes the last word empty, and a null user gives an empty string.
        /// </summary>
        private static string GetTreeNameByUser(Gx.Fs.Users.User user)
        {
            if (!string.IsNullOrEmpty(user?.FamilyName))
            {
                return user.FamilyName;
            }
            if (!string.IsNullOrEmpty(user?.FullName))
            {
                return user.FullName.Split(' ').LastOrDefault();
            }
            if (!string.IsNullOrEmpty(user?.DisplayName))
            {
                return user.DisplayName.Split(' ').LastOrDefault();
            }
            return string.Empty;
        }

        #endregion
    }
}
