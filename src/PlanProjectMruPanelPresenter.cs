using System;
using System.Collections.Generic;
using FTM.Shared;
using FTM.UI.Common.ProgramSettingsInfoChanged;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using Microsoft.Practices.SmartClient.Library.Commands;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.PlanModule
{
    /// <summary>
    /// Presenter of the recent trees panel. It passes open, rename, delete and browse on to the main
    /// panel's commands, redraws the list when it changes or a tree opens or closes, and marks the
    /// start button of the new-tree view that is shown.
    /// </summary>
    public class PlanProjectMruPanelPresenter : Presenter<IPlanProjectMruPanel>
    {
        [EventPublication("FileMruChanged", PublicationScope.Global)]
        public event EventHandler<EventArgs> FileMruChanged;

        /// <summary>The file of the open tree, or null when none is open.</summary>
        public string CurrentFtmDatabase => WorkItem.Services.Get<IDataService>()?.FileName;

        /// <summary>The recent trees keyed by when they were last opened; null when there are none.</summary>
        public Dictionary<DateTime, string> GetMruList()
        {
            Dictionary<DateTime, string> mruList = null;
            if (Settings.Default.MRU.Count > 0)
            {
                mruList = new Dictionary<DateTime, string>(Settings.Default.MRU.Count);
                foreach (MRUItem mruItem in Settings.Default.MRU)
                {
                    mruList.Add(mruItem.LastAccessed, mruItem.Filename);
                }
            }

            return mruList;
        }

        public void OpenFtmDatabase(string file)
        {
            Execute("OpenFtmDatabase", file);
        }

        public void OpenFtmDatabaseInNewWindow(string file)
        {
            Execute("OpenFtmDatabaseNewWindow", file);
        }

        public void RenameFtmDatabase(string file)
        {
            Execute("RenameFtmDatabase", file);
        }

        public void DeleteFtmDatabase(string file)
        {
            Execute("DeleteFtmDatabase", file);
        }

        public void BrowseForFtmDatabase()
        {
            WorkItem.Commands["OpenFtmDialog"].Execute();
        }

        /// <summary>Takes the file off the recent list (the file itself stays) and tells every list.</summary>
        public void RemoveFtmDatabaseFromMru(string file)
        {
            Settings.Default.MRU.Remove(Settings.Default.MRU.Find(file));
            Settings.Default.TrySave();
            FileMruChanged?.Invoke(this, EventArgs.Empty);
        }

        // The command handlers may drop a missing file from the list without a FileMruChanged, so the
        // list is drawn again afterwards.
        private void Execute(string command, string file)
        {
            ((MyCommand)WorkItem.Commands[command]).Execute(new EventArgs<string>(file));
            View.DisplayMruList(CurrentFtmDatabase);
        }

        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, EventArgs<SettingsChanged> e)
        {
            View.PreferencesChanged(e.Data);
        }

        [EventSubscription("FileMruChanged", ThreadOption.UserInterface)]
        public void OnFileMruChanged(object sender, EventArgs e)
        {
            View.DisplayMruList(CurrentFtmDatabase);
        }

        [EventSubscription("FtmDatabaseOpened", ThreadOption.UserInterface)]
        public void OnFtmDatabaseOpened(object sender, EventArgs<string> e)
        {
            View.DisplayMruList(e.Data);
        }

        [EventSubscription("FtmDatabaseClosed", ThreadOption.UserInterface)]
        public void OnFtmDatabaseClosed(object sender, EventArgs e)
        {
            View.DisplayMruList(null);
        }

        // The start buttons follow the new-tree view shown, whichever control opened it.
        [CommandHandler("CreateNewDatabase")]
        public void OnCreateNewDatabase(object sender, EventArgs e)
        {
            View.SelectStartButton(0);
        }

        [CommandHandler("ImportNewDatabase")]
        public void OnImportNewDatabase(object sender, EventArgs e)
        {
            View.SelectStartButton(1);
        }

        [CommandHandler("DownloadNewDatabase")]
        public void OnDownloadNewDatabase(object sender, EventArgs e)
        {
            View.SelectStartButton(2);
        }

        [CommandHandler("DownloadFamilySearch")]
        public void OnDownloadFamilySearch(object sender, EventArgs e)
        {
            View.SelectStartButton(3);
        }

        [CommandHandler("CloudSync")]
        public void OnCloudSync(object sender, EventArgs e)
        {
            View.SelectStartButton(4);
        }
    }
}
