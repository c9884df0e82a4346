/*
 * Exposes one settable Project for the conflict resolution dialog.
 */
using FTM.Sync.Data;

namespace FTM.UI.PlanModule.Views.SyncUI
{
    public interface ISyncConflictResolutionDialog
    {
        Project AmtProject { get; set; }
    }
}
