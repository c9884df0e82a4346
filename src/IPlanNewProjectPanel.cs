using FTM.Connectivity;
using FTM.Shared;
using FTM.UI.Common.ProgramSettingsInfoChanged;
using System;

namespace FTM.UI.PlanModule
{
   /// <summary>
   /// Interface to the view for Sync.
   /// </summary>
   public interface IPlanNewProjectPanel
   {
      /// <summary>
      /// Clears all the forms in the collection tab..
      /// </summary>
      void ClearForms();

      
      /// <summary>
      ///  Handler called when the New_Project_View Button is Clicked
      /// </summary>
      void OpenNewTreeView();

      
      /// <summary>
      ///  Handler called when the Import API Button is Clicked
      /// </summary>
      void OpenImportView(bool launchBrowse);

      /// <summary>
      ///  Handler called when the Import API Button is Clicked
      ///  This calls the Import API to Import the FTM Tree
      /// </summary>
      void OpenImportView(string filename);
      
      /// <summary>
      ///  Handler called when the Download Ancestry is Clicked
      ///  This calls the Download Ancestry API to Download the FTM Tree
      /// </summary>
      void OpenDownloadView();
      
      /// <summary>
      ///  Handler called when the Family search is Clicked
      /// </summary>
      void OpenFamilySearchView();


      /// <summary>
      ///  Handler called when the Amt Sync is Clicked
      /// </summary>
      void OpenCloudSyncView();

      /// <summary>
      ///  Handler called when the Amt Sync is Gedz
      /// </summary>
      void OpenGedzView();

      /// <summary>
      /// Called when the network state changes.
      /// </summary>
      /// <param name="cs"></param>
      void ConnectionStateChanged(ConnectionState cs);
      
      /// <summary>
      /// Called when the Settings/Preferences are changed.
      /// </summary>
      void PreferencesChanged(SettingsChanged info);

      /// <summary>
      /// Called to start Downloading from Ancestry.
      /// </summary>
      void DownloadFromAncestry();
      /// <summary>
      /// Called when the Ftm Sqlite Database is opened
      /// 1) Update the Last Since Sync time for the tree
      /// 2) Restore the State of the Previously Synced Tree.
      /// </summary>
      void FtmDatabaseOpened();
      
      /// <summary>
      ///  Called when the Ftm Sqlite Database is closed
      /// </summary>
      void FtmDatabaseClosed();
      
      /// <summary>
      ///  Called when the synEngine Complete the Synchronization
      /// </summary>
      void HandleSyncComplete(EventArgs<FtmSyncState> args);

      /// <summary>
      ///  Most Recently Used (MRU) changed.  Update the ListView.
      /// </summary>
      void MRUChanged();
   }
}
