using System.Windows.Controls;
using FTM.UI.Extra.BulkDownloadProgressDialog.Tabs;

namespace FTM.UI.Common.SyncProgress
{
    /// <summary>The WPF face of an upload's progress dialog; its DataContext is the dialog's IProgressSyncViewModel.</summary>
    public class DetailedSyncInfoControl : UserControl
    {
        public DetailedSyncInfoControl()
        {
            Content = new ProgressTab();
        }
    }
}
