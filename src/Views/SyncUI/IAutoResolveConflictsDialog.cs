/*
 * Exposes one settable Project for the auto-resolve conflicts dialog.
 */
using FTM.Sync.Data;

namespace FTM.UI.PlanModule.Views.SyncUI
{
    public interface IAutoResolveConflictsDialog
    {
        Project OriginalAmtProject { get; set; }
    }
}
