/*
 * Shows the recent-project list for a given database, selects a start button by ID and applies
 * changed settings.
 */
using FTM.UI.Common.ProgramSettingsInfoChanged;

namespace FTM.UI.PlanModule
{
   public interface IPlanProjectMruPanel
   {
      void DisplayMruList(string currentFtmDatabase);
      void SelectStartButton(int buttonID);
      void PreferencesChanged(SettingsChanged info);
   }
}
