namespace FTM.UI.PlanModule
{
   /// <summary>
   /// Summary description for IPlanProjectSummaryContainerControl.
   /// </summary>
   public interface IPlanProjectSummaryContainerControl
   {
      /// <summary>
      /// Switches the summary between the panel for unshared trees and the one for shared trees.
      /// </summary>
      void ShowSyncNotSharedPanel();
      void ShowSyncSharedPanel();
   }
}
