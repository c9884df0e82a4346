using System.Windows.Controls;
using FTM.UI.Extra.BulkDownloadProgressDialog.Tabs;

namespace FTM.UI.Extra.BulkDownloadProgressDialog.Views
{
    /// <summary>The WPF face of the download progress dialog; its DataContext is a BulkDialogProgressVM.</summary>
    public class BulkDownloadProgressView : UserControl
    {
        public BulkDownloadProgressView()
        {
            Content = new ProgressTab();
        }
    }
}
