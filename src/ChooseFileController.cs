using System.Windows.Forms;
using FTM.Shared;
using Microsoft.Practices.SmartClient.Library;

namespace FTM.UI.PlanModule
{
    /// <summary>
    /// Lets the user pick a file: reads the filter from State["Plan_FileFilter"] (null: tree files) and
    /// leaves the chosen path in State["Plan_Filename"] (nothing when cancelled).
    /// </summary>
    public class ChooseFileController : WorkItemController
    {
        public override void Run()
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Filter = WorkItem.State["Plan_FileFilter"] as string ?? GlobalStrings.SaveFileDialogImportExportTree;
                dialog.InitialDirectory = Settings.Default.ProjectFolder;
                if (dialog.ShowDialog(FTMApplicationContext.Instance.MainForm) == DialogResult.OK)
                {
                    WorkItem.State["Plan_Filename"] = dialog.FileName;
                }
            }
        }
    }
}
