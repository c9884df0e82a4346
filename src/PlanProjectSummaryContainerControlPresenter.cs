/*
 * Chooses whether the plan view shows the shared or the not-shared sync panel, and reacts when a
 * sync task finishes. UpdateView uses the sync service's live state if there is one, or else a
 * stored project record looked up by the open database's project ID. It runs on work item
 * activation, on database open and on sync-online changes. The _viewUpdated flag lets it do its
 * work once until one of those handlers, or closing the database, clears the flag.
 * HandleSyncComplete checks for a sync error on a background task, then either shows a message or
 * switches to the shared panel, picks a person and raises refresh, selection and home-person
 * events.
 */
namespace FTM.UI.PlanModule
{
    using Microsoft.Practices.CompositeUI;
    using Microsoft.Practices.CompositeUI.EventBroker;
    using Microsoft.Practices.SmartClient.Library;
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using FTM.Data;
    using FTM.Services;
    using FTM.Shared;
    using FTM.Shared.Services;
    using FTM.Sync.Manager;
    using FTM.Sync.Shared;
    using FTM.UI.PlanModule.Views.PlanProjectSummaryPanel;
    using Microsoft.Win32;
    using MyFamily.Shared.Interfaces;
    using FTM.UI.PlanModule.Views;


    /// <summary>
    /// Owns the four sharing-related panels and keeps the view's panel choice in step with the
    /// tree's sync state.
    /// </summary>
    public class PlanProjectSummaryContainerControlPresenter : Presenter<IPlanProjectSummaryContainerControl>
    {
        private PlanProjectSummaryPanel _projectSummaryPanel = null;
        private PlanProjectSharingNotSharedPanel _projectSharingNotSharedPanel = null;
        private PlanProjectSharingSharedPanel _projectSharingSharedPanel = null;
        private PlanProjectTreeVaultPanel _treeVaultPanel = null;
        /// <summary>
        /// Set true only after an active work item has chosen its panel; handlers reset it to force
        /// a recompute. An exception before that point leaves it false, so the next call retries.
        /// </summary>
        private bool _viewUpdated = false;

        /// <summary>
        /// Raised after a successful upload or synchronize so global subscribers reload their data.
        /// </summary>
        [EventPublication("GlobalRefresh", PublicationScope.Global)]
        public event EventHandler<System.EventArgs> GlobalRefresh;

        /// <summary>
        /// Carries the chosen person and a flag; this class always passes true, which makes the
        /// summary panel presenter do a full refresh.
        /// </summary>
        [EventPublication("PersonSelected", PublicationScope.Global)]
        public event EventHandler<FTM.Shared.EventArgs<Tuple<IPerson, bool>>> PersonSelected;

        [EventPublication("HomePersonChanged", PublicationScope.Global)]
        public event EventHandler<FTM.Shared.EventArgs<IPerson>> HomePersonChanged;

        public override void OnBuiltUp(string id)
        {
            // Activation is the trigger that retries UpdateView when an earlier call ran while the
            // work item was inactive.
            base.WorkItem.Activated += new EventHandler(WorkItem_Activated);
        }

        public override void OnTearingDown()
        {
            // Removing with a new delegate works because delegate equality compares target and
            // method.
            base.WorkItem.Activated -= new EventHandler(WorkItem_Activated);
        }

        private void WorkItem_Activated(object sender, EventArgs e)
        {
            UpdateView();
        }

        /// <summary>
        /// Creates the panel in the work item's items on first request and returns the same
        /// instance afterwards.
        /// </summary>
        internal PlanProjectSummaryPanel GetProjectSummaryPanel()
        {
            if (_projectSummaryPanel == null)
                _projectSummaryPanel = WorkItem.Items.AddNew<PlanProjectSummaryPanel>();

            return _projectSummaryPanel;
        }

        internal PlanProjectSharingNotSharedPanel GetProjectSharingNotSharedPanel()
        {
            if (_projectSharingNotSharedPanel == null)
                _projectSharingNotSharedPanel = WorkItem.Items.AddNew<PlanProjectSharingNotSharedPanel>();

            return _projectSharingNotSharedPanel;
        }

        internal PlanProjectSharingSharedPanel GetProjectSharingSharedPanel()
        {
            if (_projectSharingSharedPanel == null)
                _projectSharingSharedPanel = WorkItem.Items.AddNew<PlanProjectSharingSharedPanel>();

            return _projectSharingSharedPanel;
        }

        internal PlanProjectTreeVaultPanel GetProjectTreeVaultPanel()
        {
            // Same create-once pattern as the other getters, written with the null-coalescing
            // operator.
            return _treeVaultPanel ?? (_treeVaultPanel = WorkItem.Items.AddNew<PlanProjectTreeVaultPanel>());
        }

        #region Event Handlers

        [EventSubscription("FtmDatabaseOpened", Thread = ThreadOption.UserInterface)]
        public void HandleFtmDatabaseOpened(object sender, FTM.Shared.EventArgs<string> e)
        {
            // A newly opened database may belong to a different project, so the cached decision is
            // discarded before recomputing.
            _viewUpdated = false;
            UpdateView();
        }

        [EventSubscription("SyncOnlineChanged", ThreadOption.UserInterface)]
        public void SyncOnlineChanged(object sender, FTM.Shared.EventArgs<FtmSyncState> arguments)
        {
            // A change in online sync state can flip the panel choice, so the cached decision is
            // dropped.
            _viewUpdated = false;
            UpdateView();
        }

        /// <summary>
        /// Picks the panel from the sync state. Example: there is no live state, and the stored
        /// record has TreeId 42. If this machine's sync record for tree 42 has the same SyncId, the
        /// tree counts as online. Otherwise the stored project entry is removed and the not-shared
        /// panel is shown.
        /// </summary>
        internal void UpdateView()
        {
            try
            {
                if (!_viewUpdated)
                {
                    // While inactive the flag stays false, so WorkItem_Activated later redoes the
                    // work.
                    if (WorkItem.Status == WorkItemStatus.Active)
                    {
                        var syncService = WorkItem.RootWorkItem.Services.Get<ISyncService>(true);
                        FtmSyncState syncState = syncService.GetCurrentState();
                        FtmSyncState fromXml = GetSyncStateFromXml();
                        syncService.GetLastError();
                        bool treeOnline = false;

                        // With no live sync state, the stored project record is the only evidence
                        // that the tree is shared.
                        if (syncState == null)
                        {
                            if (fromXml != null && fromXml.TreeId > 0)
                            {
                                var tree = syncService.GetTreeAttributes(fromXml.TreeId);
                                var syncRecord = syncService.GetSyncRecordForMachine(tree);
                                // A stored record counts only if its SyncId matches this machine's
                                // record for the tree. A mismatch removes the stale entry so it is
                                // not matched again.
                                if (syncRecord != null && syncRecord.SyncId == fromXml.SyncId)
                                {
                                    treeOnline = true;
                                }
                                else
                                {
                                    using (SyncProjects syncProjects = new SyncProjects())
                                    {
                                        syncProjects.RemoveProject(fromXml);
                                    }
                                }
                            }
                        }
                        else if (syncState.TreeId > 0)
                        {
                            treeOnline = true;
                        }

                        // Even for an online tree, the not-shared panel is shown while a sync is
                        // still running.
                        if (treeOnline && !syncService.SyncIsInProgress)
                        {
                            View.ShowSyncSharedPanel();
                        }
                        else
                        {
                            View.ShowSyncNotSharedPanel();
                        }
                        _viewUpdated = true;
                    }
                    else
                    {
                        _viewUpdated = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged as warnings, using the exception's HRESULT as the event
                // id, and the flag stays false.
                TraceSources.Default.TraceEvent(TraceEventType.Warning, Marshal.GetHRForException(ex), ex.ToString());
            }
        }

        /// <summary>
        /// Finds the project record by the ProjectID in the data manager's settings. Returns null
        /// when the data service is not a DataManager, which UpdateView treats as not shared.
        /// </summary>
        internal FtmSyncState GetSyncStateFromXml()
        {
            var dbManager = WorkItem.Services.Get<IDataService>() as DataManager;
            if (dbManager != null)
            {
                Guid projectId = dbManager.Settings.ProjectID;
                return new SyncProjects().FindProject(projectId);
            }
            return null;

        }

        [EventSubscription("FtmDatabaseClosed", Thread = ThreadOption.UserInterface)]
        public void OnFtmDatabaseClosed(object sender, System.EventArgs e)
        {
            // The panel switches right away. Clearing the flag makes the next open or activation
            // recompute the panel.
            View.ShowSyncNotSharedPanel();
            _viewUpdated = false;
        }

        [EventSubscription("SyncUIComplete", Thread = ThreadOption.UserInterface)]
        public async void HandleSyncComplete(object sender, FTM.Shared.EventArgs<FtmSyncState> e)
        {
            FtmSyncState ftmSyncState = e.Data;
            if (ftmSyncState == null)
            {
                return;
            }

            try
            {
                Exception ce = null;
                SyncManager syncManager = WorkItem.Services.Get<ISyncService>() as SyncManager;

                // Runs the online-changes update and error fetch off the UI thread. A null
                // SyncManager yields null, which then follows the no-error path.
                ce = await System.Threading.Tasks.Task<Exception>.Run(() => 
                {
                    if (syncManager == null) { return null; }

                    syncManager.UpdateOnlineVersionHasChanges();
                    var tce = syncManager.GetLastError();
                    return tce;
                });

                // On error, only an upload failure produces UI: a message and the not-shared
                // panel. Other task types return without changing the view.
                if (ce != null)
                {
                    if (ftmSyncState.TaskType == SyncType.UploadTree)
                    {
                        var smb = new SyncMessageBox(false);
                        // Uses the first open form as the dialog owner, so at least one form must
                        // be open. Otherwise the index throws and the outer catch swallows it.
                        smb.Show(Application.OpenForms[0],
                            (FTM.Shared.GlobalStrings.ThereWasAnErrorUploadingYourTreeToAncestry + ce.Message),
                            FTM.Shared.GlobalStrings.SyncStatus, MessageBoxIcon.Exclamation);
                        View.ShowSyncNotSharedPanel();
                        return;
                    }
                    else if (ftmSyncState.TaskType == SyncType.FileBackUp)
                    {
                    }
                    else if (ftmSyncState.TaskType == SyncType.Syncronize)
                    {
                        return;
                    }
                }
                else
                {
                    // With no error reported, an aborted status still shows a message and falls
                    // back to the not-shared panel.
                    if (ftmSyncState.Status != null && ftmSyncState.Status.State == SyncState.Aborted)
                    {
                        var smb = new SyncMessageBox(false);
                        smb.Show(Application.OpenForms[0],
                            FTM.Shared.GlobalStrings.TheLastProcessWasAborted, FTM.Shared.GlobalStrings.SyncStatus, MessageBoxIcon.Exclamation);
                        View.ShowSyncNotSharedPanel();

                        return;
                    }
                    else if (ftmSyncState.TaskType == SyncType.CheckForChanges)
                    {
                    }
                    else if (ftmSyncState.TaskType == SyncType.UploadTree || ftmSyncState.TaskType == SyncType.Syncronize)
                    {
                        // After a successful upload or synchronize, the tree is shared. Something
                        // must also be selected, so a person is found when the current person no
                        // longer resolves.
                        bool personChanged = false;
                        View.ShowSyncSharedPanel();

                        var ds = WorkItem.Services.Get<IDataService>();
                        if (ds != null)
                        {
                            IPerson person = ds.People.Get(ds.CurrentPerson);
                            if (person == null)
                            {
                                // Fallback order: current person, home person, first existing
                                // person by ID, and finally a newly created one. Example: Count is
                                // 3, so last is 4 and IDs 1, 2 and 3 are tried in turn.
                                person = ds.People.Get(ds.HomePerson);
                                if (person == null)
                                {
                                    int last = ds.People.Count + 1;
                                    for (int i = 1; i < last; i++)
                                    {
                                        person = ds.People.Get(i);
                                        if (person != null)
                                        {
                                            break;
                                        }
                                    }
                                    if (person == null)
                                    {
                                        DataManager dbManager = ds as DataManager;
                                        if (dbManager != null)
                                        {
                                            // A new person is created only through a DataManager;
                                            // otherwise person stays null.
                                            person = dbManager.People.Create(new PersonData());
                                        }
                                    }

                                    // Reached only when both current and home person were missing,
                                    // so the chosen person becomes the new home person.
                                    ds.HomePerson = person.ID;
                                    personChanged = true;
                                }
                                // Stores the person in root work item state under "SelectedPerson"
                                // for other components to read.
                                WorkItem.RootWorkItem.State["SelectedPerson"] = person;

                                PersonSelected.Raise(this,
                                    new FTM.Shared.EventArgs<Tuple<IPerson, bool>>(Tuple.Create(person, true)));
                            }
                            try
                            {
                                // Raised with null arguments. Any exception from subscribers is
                                // swallowed by the inner catch.
                                GlobalRefresh.Raise(this, null);
                                if (personChanged)
                                {
                                    // Re-reads the home person from the data service rather than
                                    // passing the local variable.
                                    HomePersonChanged.Raise(this,
                                        new FTM.Shared.EventArgs<IPerson>(ds.People.Get(ds.HomePerson)));
                                }

                                return;
                            }
                            catch
                            {
                                return;
                            }
                        }
                   }
                }
    
            }
            catch (Exception)
            {
            }
        }

        #endregion Event Handlers
    }
}
