namespace FTM.UI.Common.Constants
{
    /// <summary>State keys common to the program's modules; each module extends them with its own.</summary>
    public class StateMemberNames
    {
    }

    /// <summary>Command names common to the program's modules.</summary>
    public class CommandNames
    {
    }

    /// <summary>Event topic names common to the program's modules.</summary>
    public class EventTopicNames
    {
    }

    /// <summary>UI extension site names common to the program's modules.</summary>
    public class UIExtensionSiteNames
    {
    }

    /// <summary>Workspace names common to the program's modules.</summary>
    public class WorkspaceNames
    {
        /// <summary>The workspace of the main window, where each module shows its main panel.</summary>
        public const string MainWorkspace = "MainWorkspace";
    }
}
