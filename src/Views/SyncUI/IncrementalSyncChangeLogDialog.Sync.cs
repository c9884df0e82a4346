namespace FTM.UI.PlanModule.Views.SyncUI
{
    /// <summary>The change log as the program's sync handler shows it.</summary>
    public partial class IncrementalSyncChangeLogDialog : FTM.UI.IChangeLogDialog
    {
    }
}
