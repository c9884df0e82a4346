using Microsoft.Practices.CompositeUI;

namespace FTM.UI.Common
{
    /// <summary>Switches the main window between the program's workspaces.</summary>
    public static class WorkspaceSwitcher
    {
        /// <summary>Shows the Plan workspace, as its command does.</summary>
        public static void TrySwitchWorkspace(WorkItem workItem)
        {
            workItem.RootWorkItem.Commands["Plan_View"].Execute();
        }
    }
}
