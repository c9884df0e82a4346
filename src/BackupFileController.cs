/*
 * Shows the backup view in the modal windows workspace while database updates and cloud file sync
 * are suspended. The work item's Succeeded flag is first set to false, so it reads false unless
 * the view's code sets it.
 */
using System.Windows.Forms;
using Microsoft.Practices.SmartClient.Library;
using FTM.UI.PlanModule.Views;

namespace FTM.UI.PlanModule
{
    public class BackupFileController : WorkItemController
    {
        public override void Run()
        {
            var db = WorkItem.RootWorkItem?.Services?.Get<FTM.Data.NextDB.IFtmDatabaseNext>();
            var sync = WorkItem.Services?.Get<MyFamily.Shared.IFileSyncSmkCloudServiceController>();

            try
            {
                // Either service may be missing, and the null-conditional calls then skip it. The
                // finally block resumes sync and then updates, even if showing the view throws.
                db?.SuspendUpdateOperations();
                sync?.SuspendSync();

                WorkItem.State["Succeeded"] = false;

                var form = WorkItem.Items.AddNew<BackupFileView>();
                WorkItem.Workspaces["ModalWindows"].Show(form);
            }
            finally
            {
                sync?.ResumeSync();
                db?.ResumeUpdateOperations();
            }
        }
    }
}
