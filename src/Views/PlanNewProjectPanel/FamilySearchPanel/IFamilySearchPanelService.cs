/*
 * Declares the panel's service contract. It covers login, message boxes, file browsing and
 * deletion, tree download, and async tree and person name lookups. It also has a connection flag
 * and events for connectivity, settings, login, file opening and form clearing.
 */
using FTM.UI.Common.ProgramSettingsInfoChanged;
using FTM.Shared;
using System;
using System.Threading.Tasks;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.FamilySearchPanel
{
    interface IFamilySearchPanelService
    {
        bool LoginToFamilySearch();
        void DoDeleteFtmFile(string filePath);
        /// <summary>
        /// The tuple elements are unnamed, so callers read them as Item1 to Item4 and must know
        /// their order from the implementation.
        /// </summary>
        Task<(bool, string, string, string)> GetFamilySearchTreeName();
        Task<string> GetFSPersonName(string fsId);
        void ShowOkMessageBox(string text, string caption);
        bool ShowOkCancelMessageBox(string text, string caption);
        void DownloadTree(TreeDownloaderArgs args);
        string OpenFileBrowserDialog();
        bool IsConnected { get; }

        event EventHandler<Connectivity.ConnectionStateChangedEventArgs> ConnectivityChanged;
        event EventHandler<EventArgs<SettingsChanged>> ProgramSettingsChanged;
        event EventHandler<EventArgs<Tuple<string, bool>>> OpenFtmFile;
        event EventHandler ClearForms;
        event EventHandler<EventArgs<bool>> LoginStateChanged;
        event EventHandler<EventArgs<string>> FtmDatabaseOpened;
    }
}
