/*
 * Extends each shared constant class from the common UI layer with this module's own names, so
 * callers can reach both the inherited and the added constants through one class name. All values
 * are string keys. EventTopicNames and UIExtensionSiteNames add nothing beyond what they inherit.
 */
using FTM.UI.Common.Constants;

namespace FTM.UI.PlanModule.Constants
{
   public class StateMemberNames : FTM.UI.Common.Constants.StateMemberNames
   {
      /// <summary>
      /// Unlike the four keys below them, these four state keys carry a Plan_ prefix.
      /// </summary>
      public const string Storage = "Plan_Storage";
      public const string FileFilter = "Plan_FileFilter";
      public const string InitialDirectory = "Plan_InitialDirectory";
      public const string Filename = "Plan_Filename";

      public const string Cancelled = "Cancelled";
      public const string Succeeded = "Succeeded";
      public const string InitialFileSize = "InitialFileSize";
      public const string IsDownloadingCounter = "IsDownloadingCounter";
   }

   public class CommandNames : FTM.UI.Common.Constants.CommandNames
   {
      public const string DEBUG_StartJournaling = "DEBUG_StartJournaling";
      public const string DEBUG_StopJournaling = "DEBUG_StopJournaling";
   }

   public class EventTopicNames : FTM.UI.Common.Constants.EventTopicNames
   {
   }

   public class UIExtensionSiteNames : FTM.UI.Common.Constants.UIExtensionSiteNames
   {
   }

   public class WorkspaceNames : FTM.UI.Common.Constants.WorkspaceNames
   {
      public const string DashboardWorkspace = "dashboardWorkspace";
   }
}
