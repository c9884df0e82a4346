namespace FTM.UI.PlanModule.Views.SyncUI
{
    /// <summary>The conflicts dialog as the program's sync handler shows it.</summary>
    public partial class AutoResolveConflictsDialog : FTM.UI.IConflictsDialog
    {
    }
}
