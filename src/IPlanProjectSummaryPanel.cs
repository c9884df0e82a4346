using FTM.UI.Common.ProgramSettingsInfoChanged;
using MyFamily.Shared.Interfaces;
using System;
using System.IO;

namespace FTM.UI.PlanModule
{
   /// <summary>
   /// Summary description for IProjectSummaryPanel.
   /// </summary>
   public interface IPlanProjectSummaryPanel
   {
      /// <summary>
      /// Displays the filename of the current project FTM project
      /// </summary>
      /// <param name="ftmDbFilename"></param>
      void DisplayFtmFilename(String ftmDbFilename);

      /// <summary>
      /// Displays the P1 Name.
      /// </summary>
      /// <param name="person"></param>
      void DisplayFirstPerson(IPerson person);

      /// <summary>
      /// Displays the Working Name (Highlighted or 1st Patriarch)
      /// </summary>
      /// <param name="person"></param>
      void DisplayCurrentPerson(IPerson person);
      
      /// <summary>
      /// Displays the file creation and last modified date and file size
      /// </summary>
      /// <param name="fi"></param>
      void DisplayFileInfo(FileInfo fi);
      
      /// <summary>
      /// Displays the backup information for the open FTM Project
      /// </summary>
      /// <param name="date"></param>
      void DisplayBackupDate(DateTime? date);
      
      /// <summary>
      /// This method updates the UI components status.
      /// </summary>
      void UpdateUIComponentsState();
      
      /// <summary>
      /// Preferences have been changed, UI needs to be updated
      /// </summary>
      void PreferencesChanged(SettingsChanged info);

      /// <summary>
      /// Load the File Statistics Information
      /// </summary>
      void LoadFileStatistics();

   }
}
