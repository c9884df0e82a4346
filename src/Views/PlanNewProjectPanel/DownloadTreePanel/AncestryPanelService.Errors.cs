using System;
using System.IO;
using System.Windows.Forms;
using FTM.Shared;
using FTM.Sync.Shared;
using FTM.UI.PlanModule.Views.SyncUI;
using WebServiceProxies.API3.Exception;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel
{
    public partial class AncestryPanelService
    {
        /// <summary>Whether a downloaded tree is linked to its online tree (the "gedz" panel's copy is not).</summary>
        public LinkedUnlinkedAction LinkAction { get; set; } = LinkedUnlinkedAction.Linked;

        /// <summary>
        /// Logs a failed download, reports it (a lost connection or another error), and tells the user: a lost
        /// connection with the connection dialog, anything else with the message (the view model's, when given).
        /// </summary>
        private void LogAndDisplayError(Sync.Manager.SyncManager syncManager, string message, string detailedMessage, Exception syncException, SyncErrorDialogVM viewModel)
        {
            SyncLog.AddLogEntry(syncException ?? new Exception(message), detailedMessage + ": " + message);
            string treeId = syncManager?.LastTreeAttributes?.TreeId.ToString();
            string ftmId = FileUtils.FtmProjectId.ToString();
            if (_progressDlg.IsNoConnection || syncException is AggregateException || syncException is API3ResponseException || syncException is RestServiceProviderException)
            {
                SendSMKEventDownloadNetworkFailed(treeId, ftmId, syncManager?.IsCriticalPhase == true, syncException);
                ShowAncestryConnectionErrorDialog(WorkItem, syncManager);
                return;
            }

            SendSMKEventDownloadOtherFailed(treeId, ftmId, syncException);
            MessageBox.Show(viewModel?.Message ?? message, viewModel?.DetailedMessage ?? detailedMessage, MessageBoxButtons.OK,
                syncException is DirectoryNotFoundException ? MessageBoxIcon.Warning : MessageBoxIcon.Error);
        }
    }
}
