/*
 * Tab identifiers with explicit values 0 to 2, so each number stays fixed if members are
 * reordered.
 */
namespace FTM.UI.PlanModule
{
   public enum TabName
   {
      NewProject = 0,
      ProjectSummary = 1,
      ProjectTasks = 2
   }
}
