using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms;
using FTM.Data.DB;
using FTM.Shared;
using Microsoft.Practices.SmartClient.Library;

namespace FTM.UI.PlanModule.Services
{
    /// <summary>
    /// Checks the tree file of State["Plan_Storage"] before it is compacted. When it has errors the
    /// user is told, and State["Cancelled"] stops the compaction.
    /// </summary>
    public class AnalyzeFileController : WorkItemController
    {
        /// <summary>Checks every record and index rather than the file's structure alone.</summary>
        public bool Extended { get; set; }

        public override void Run()
        {
            var storage = (IFtmFileDatabase)WorkItem.State["Plan_Storage"];
            IList<string> problems;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                problems = storage.CheckIntegrity(Extended);
            }
            catch (SQLiteException e)
            {
                problems = new[] { e.Message };
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            WorkItem.State["Cancelled"] = problems.Count > 0;
            if (problems.Count > 0)
                MessageBox.Show(GlobalStrings.CompactTreeErrors + "\n" + string.Join("\n", problems.Take(10)), GlobalStrings.CompactDialogTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
