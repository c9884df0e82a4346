using System.Data.SQLite;
using System.IO;
using System.Windows.Forms;
using FTM.Data.DB;
using FTM.Shared;
using Microsoft.Practices.SmartClient.Library;

namespace FTM.UI.PlanModule.Services
{
    /// <summary>
    /// Compacts the tree file of State["Plan_Storage"], and tells the file's size before (State["InitialFileSize"],
    /// measured now when null) and after.
    /// </summary>
    public class CompactFileController : WorkItemController
    {
        /// <summary>Tells the user the sizes when done.</summary>
        public bool ShowSummary { get; set; }

        /// <summary>Leaves the indexes as they are rather than rebuilding them too.</summary>
        public bool UseCompactLite { get; set; }

        public override void Run()
        {
            var storage = (IFtmFileDatabase)WorkItem.State["Plan_Storage"];
            long before = WorkItem.State["InitialFileSize"] as long? ?? new FileInfo(storage.FileName).Length;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                storage.Compact(!UseCompactLite);
            }
            catch (SQLiteException e)
            {
                MessageBox.Show(string.Format(GlobalStrings.CompactTreeFailed, e.Message), GlobalStrings.CompactDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            if (ShowSummary)
                MessageBox.Show(string.Format(GlobalStrings.CompactTreeSummary, before / 1024, new FileInfo(storage.FileName).Length / 1024), GlobalStrings.CompactDialogTitle);
        }
    }
}
