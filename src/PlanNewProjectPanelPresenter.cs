/*
 * Presenter for the plan panel where trees are created, imported, opened, deleted and restored. It
 * forwards event-broker notifications (sync completion, connectivity, settings, database opened,
 * MRU changes) to its view. Its command handlers first run Plan_View and then open the matching
 * sub-view. A new tree is built directly in a fresh database, and other files are imported through
 * SyncImportController or ImportDialog. In both cases the result is opened by publishing
 * OpenFtmFile. Before replacing the open tree, each path seeds RootWorkItem state
 * "CommandExecutionResult" with true, runs CloseFtmDatabase and gives up if the value reads back
 * false.
 */
using FTM.Connectivity;
using FTM.Data;
using FTM.Data.DB;
using FTM.Data.DF.Utils;
using FTM.Data.NextDB;
using FTM.Import;
using FTM.Services;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.Sync.Manager;
using FTM.Sync.Shared;
using FTM.UI.Common;
using FTM.UI.Common.Services;
using FTM.UI.Extra;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault.Behaviours;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared;
using MyFamily.Shared.DataChecker;
using MyFamily.Shared.Interfaces;
using ProgramSettingsInfoChanged = FTM.UI.Common.ProgramSettingsInfoChanged;
using Sync.SMK;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;



namespace FTM.UI.PlanModule
{
    public class PlanNewProjectPanelPresenter : Presenter<IPlanNewProjectPanel>, IInternalPlanNewProjectPanel
    {
        /// <summary>
        /// Path of the file this presenter last asked to open. OnFtmDatabaseOpened compares against
        /// it to switch to the People view once, then clears it. Null means no navigation is
        /// pending.
        /// </summary>
        string _newProjectFileName;

        /// <summary>
        /// Sync state passed to the latest ImportFile call, kept so the failure and cancel handlers
        /// can remove its project entry and downloaded file. It is null for non-sync imports, and
        /// the cleanup then does nothing.
        /// </summary>
        FtmSyncState _lastSyncState;

        /// <summary>
        /// Latest search service delivered by the ControlLogin_SearchService event; each event
        /// replaces the previous value.
        /// </summary>
        SearchService _controlLogin_SearchService;

        #region Event Handlers

        [EventSubscription("SyncUIComplete", ThreadOption.UserInterface)]
        public void HandleSyncComplete(object sender, EventArgs<FtmSyncState> args)
        {
            View.HandleSyncComplete(args);
        }


        #endregion

        #region Helpers

        internal ILocatorService Locator
        {
            // Passing true to Get makes the lookup throw if the service is not registered, unlike
            // DataService below, which returns null instead.
            get { return WorkItem.RootWorkItem.Services.Get<ILocatorService>(true); }
        }

        internal IDataService DataService
        {
            get { return WorkItem.RootWorkItem.Services.Get<IDataService>(); }
        }


        #endregion

        #region ReportStatus

        [EventPublication("StatusUpdate")]
        public event EventHandler<EventArgs<FtmStatusMessage>> StatusUpdate;
        /// <summary>
        /// Publishes with a null sender. The null check avoids a NullReferenceException when
        /// nothing has subscribed.
        /// </summary>
        public void OnStatusUpdate(FtmStatusMessage msg)
        {
            if (StatusUpdate != null)
                StatusUpdate(null, new EventArgs<FtmStatusMessage>(msg));
        }

        /// <summary>
        /// Carries the file path and whether to restore the MRU entry; DoDeleteFtmFile always sends
        /// true.
        /// </summary>
        [EventPublication("DeleteFtmFile")]
        public event EventHandler<EventArgs<(string filePath, bool restoreMru)>> DeleteFtmFile;

        /// <summary>
        /// The tuple holds the file path and whether to skip the exclusive-access check.
        /// </summary>
        [EventPublication("OpenFtmFile")]
        public event EventHandler<EventArgs<Tuple<string, bool>>> OpenFtmFile;


        [EventPublication("MergeFileFromTreeDownload")]
        public event EventHandler<EventArgs<string>> MergeFileFromTreeDownload;


        [EventPublication("SyncUIComplete")]
        public event EventHandler<EventArgs<FtmSyncState>> SyncUIComplete;
        public void OnSyncComplete(FtmSyncState state)
        {
            if (SyncUIComplete != null)
                SyncUIComplete(null, new EventArgs<FtmSyncState>(state));
        }


        [EventPublication("FileMruChanged")]
        public event EventHandler<EventArgs> FileMruChanged;
        /// <summary>
        /// Does nothing when the control has no parsed name. Only the first improbable result is
        /// shown on the control and published as a Warning status tied to that control.
        /// </summary>
        public void CheckForImprobableName(PersonNameWithIconControl ctl)
        {
            if (ctl.PersonName != null)
            {
                List<ImprobableName> improbables = DataChecker.Default.CheckPersonForErrors(null, ctl.PersonName, ctl.ParseError);
                if ((improbables != null) && (improbables.Count > 0))
                {
                    string message = StatusFormatter.Default.PersonNameImprobableError(null, ctl.PersonName, improbables[0]);
                    ctl.SetImprobableNameError(improbables[0], message);
                    FtmStatusMessage stmsg = new FtmStatusMessage(FtmStatusType.Warning, "Name", message, ctl);
                    OnStatusUpdate(stmsg);
                }
            }
        }

        /// <summary>
        /// The name may be null, in which case the formatter receives null. The message is
        /// published as Information, not Warning.
        /// </summary>
        public void BirthDateParseError(IPersonName name, DateParseError err, Control control)
        {
            string message = StatusFormatter.Default.PersonFactDateError(name?.ToString(), GlobalStrings.Birth, err);
            FtmStatusMessage stmsg = new FtmStatusMessage(FtmStatusType.Information, "Date", message, control);
            OnStatusUpdate(stmsg);
        }


        [EventSubscription("ConnectivityChanged", ThreadOption.UserInterface)]
        public void HandleConnectivityChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            View.ConnectionStateChanged(e.CurrentState);
        }

        [EventSubscription("ControlLogin_SearchService", ThreadOption.UserInterface)]
        public void HandleControlLogin_SearchService(object sender, EventArgs<SearchService> e)
        {
            _controlLogin_SearchService = e.Data;
        }

        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, EventArgs<ProgramSettingsInfoChanged.SettingsChanged> e)
        {
            View.PreferencesChanged(e.Data);
        }

        /// <summary>
        /// Navigation happens only for the file this presenter requested. The pending name is
        /// cleared first, so a later reopen of the same path does not navigate again. The view is
        /// notified in every case.
        /// </summary>
        [EventSubscription("FtmDatabaseOpened", Thread = ThreadOption.UserInterface)]
        public void OnFtmDatabaseOpened(object sender, EventArgs<string> e)
        {
            // we've just created this ftm, so trigger going to the People screen
            if (_newProjectFileName != null && e.Data == _newProjectFileName)
            {
                _newProjectFileName = null;
                WorkItem.RootWorkItem.Commands["People_View"].Execute();
            }
            View.FtmDatabaseOpened();
        }


        #endregion

        #region MergeFile

        /// <summary>
        /// Publishes the path for whichever subscriber performs the merge; with no subscribers the
        /// call has no effect.
        /// </summary>
        internal void MergeFile(string fileToImport)
        {
            if (MergeFileFromTreeDownload != null)
                MergeFileFromTreeDownload(this, new EventArgs<string>(fileToImport));
        }

        /// <summary>
        /// Plan_View runs before the sub-view opens so the panel is on screen first; the four
        /// handlers below follow the same order.
        /// </summary>
        [CommandHandler("CreateNewDatabase")]
        public void OnOpenNewTreeView(object sender, EventArgs e)
        {
            WorkItem.RootWorkItem.Commands["Plan_View"].Execute();
            View.OpenNewTreeView();
        }

        [CommandHandler("ImportNewDatabase")]
        public void OnOpenImportView(object sender, EventArgs e)
        {
            WorkItem.RootWorkItem.Commands["Plan_View"].Execute();
            // A bool or a string argument is passed to the matching view overload; any other
            // EventArgs falls back to OpenImportView(true).
            if (e is EventArgs<bool> ea)
            {
                View.OpenImportView(ea.Data);
            }
            else if (e is EventArgs<string> eas)
            {
                View.OpenImportView(eas.Data);
            }
            else
            {
                View.OpenImportView(true);
            }
        }

        [CommandHandler("DownloadNewDatabase")]
        public void OnOpenDownloadView(object sender, EventArgs e)
        {
            WorkItem.RootWorkItem.Commands["Plan_View"].Execute();
            View.OpenDownloadView();
        }

        [CommandHandler("DownloadFamilySearch")]
        public void OnOpenFamilySearchView(object sender, EventArgs e)
        {
            WorkItem.RootWorkItem.Commands["Plan_View"].Execute();
            View.OpenFamilySearchView();
        }

        [CommandHandler("CloudSync")]
        public void OnOpenCloudSyncView(object sender, EventArgs e)
        {
            WorkItem.RootWorkItem.Commands["Plan_View"].Execute();
            View.OpenCloudSyncView();
        }

        [CommandHandler("CloseFtmDatabase")]
        public void OnCloseFtmDatabase(object sender, EventArgs e)
        {
            View.FtmDatabaseClosed();
        }

        #endregion Helpers

        #region Command Handlers

        #region Command Handlers Helpers

        public void OpenGedzView()
        {
            View.OpenGedzView();
        }

        /// <summary>
        /// Returns false only if closing the current tree is vetoed; otherwise returns true after
        /// RunImport returns. The import's outcome arrives through the ImportCompleted,
        /// ImportFailed and ImportCancelled handlers wired below.
        /// </summary>
        internal bool ImportFile(string fileToImport, string fileToSave, bool useMemoryDatabase = false, LinkedUnlinkedAction linkAction = LinkedUnlinkedAction.Unlinked, FtmSyncState syncState = null)
        {
            FTM.Shared.Utils.InstrumentationTracer.TraceEvent(TraceEventType.Information, 0, "App.ImportFile");
            // Seeded with true so the close handler only has to write false to veto. A null read
            // back is not equal to false, so it does not abort.
            WorkItem.RootWorkItem.State["CommandExecutionResult"] = true;
            WorkItem.RootWorkItem.Commands["CloseFtmDatabase"].Execute();
            bool? commandSuccess = (bool?)WorkItem.RootWorkItem.State["CommandExecutionResult"];
            if (commandSuccess == false)
                return false;

            // Stored before the import starts so the failure and cancel handlers can clean up this
            // sync state.
            _lastSyncState = syncState;
            string ext = Path.GetExtension(fileToImport).ToLower();
            // The extension is lowercased, so ".XML" also takes this branch. This branch reads
            // syncState.TreeId, so an .xml import needs a non-null syncState.
            if (ext == ".xml")
            {
                var control = new SyncImportController(
                    syncState.TreeId,
                    fileToImport,
                    fileToSave,
                    WorkItem.Services.Get<ISyncService>(true) as SyncManager,
                    WorkItem.Services.Get<ILocatorService>(true),
                    WorkItem.Services.Get<IFTMMessageBoxService>(),
                    linkAction,
                    syncState);
                control.ImportCancelled += new EventHandler<EventArgs>(form_ImportCancelled);
                control.ImportCompleted += new EventHandler<EventArgs>(OnImportCompleted);
                control.ImportFailed += new EventHandler<EventArgs<string>>(form_ImportFailed);
                control.UseMemoryDbIfNotIncrementalSync = useMemoryDatabase;
                control.RunImport();
            }
            else
            {
                // The dialog's import runs inside this behaviour's scope, which is disposed once
                // RunImport returns. The dialog is centred on the view's owning form.
                using (new TreeVaultInitializeAtEndBehaviour(WorkItem))
                {
                    ImportDialog dlg = new ImportDialog(fileToImport, fileToSave, useMemoryDatabase)
                    {
                        StartPosition = FormStartPosition.CenterParent,
                        Owner = (View as Control).FindForm()
                    };
                    dlg.ImportCancelled += new EventHandler<EventArgs>(form_ImportCancelled);
                    dlg.ImportCompleted += new EventHandler<EventArgs>(OnImportCompleted);
                    dlg.ImportFailed += new EventHandler<EventArgs<string>>(form_ImportFailed);
                    dlg.RunImport();
                }
            }
            return true;
        }

        internal void DeleteGlobalSyncStateEntry(FtmSyncState syncState, bool deleteFile = true)
        {
            DeleteGlobalSyncStateEntryStatic(syncState, deleteFile);
        }

        /// <summary>
        /// Removes the project whose TreeId matches from SyncProjects and saves the list. It then
        /// deletes the downloaded file when deleteFile is set and the file exists. The path is read
        /// before removal, every exception is swallowed so cleanup never aborts the caller, and a
        /// null syncState does nothing.
        /// </summary>
        internal static void DeleteGlobalSyncStateEntryStatic(FtmSyncState syncState, bool deleteFile = true)
        {
            if (syncState != null)
            {
                try
                {
                    string downloadFile = syncState.DownloadFile;
                    SyncProjects projects = new SyncProjects(false, false);
                    FtmSyncState state = projects.FindProject(syncState.TreeId);
                    if (state != null)
                    {
                        projects.RemoveProject(state);
                        projects.SaveChanges();
                    }

                    // delete the .xml file for good measure
                    if (deleteFile && !String.IsNullOrEmpty(downloadFile) && File.Exists(downloadFile))
                        File.Delete(downloadFile);
                }
                catch (Exception)
                {
                    // ignore exceptions;
                }
            }
        }

        /// <summary>
        /// Cleanup runs first; the failure message is then thrown as an Exception back into
        /// whichever object raised the event.
        /// </summary>
        private void form_ImportFailed(object sender, EventArgs<string> e)
        {
            ImportFailedCancelled(sender);
            throw new Exception(e.Data);
        }

        private void form_ImportCancelled(object sender, EventArgs e)
        {
            ImportFailedCancelled(sender);
        }

        /// <summary>
        /// Uses the default deleteFile = true, so a failed or cancelled sync import also loses its
        /// downloaded .xml. A null _lastSyncState is skipped.
        /// </summary>
        private void ImportFailedCancelled(object sender)
        {
            DeleteGlobalSyncStateEntry(_lastSyncState);
            System.GC.Collect();
            View.ClearForms();
        }

        /// <summary>
        /// For either importer: opens the imported file without skipping the exclusive-access
        /// check, starts thumbnail generation and clears the forms. The cast to DataManager throws
        /// if IDataService has another implementation. Senders of any other type are ignored.
        /// </summary>
        void OnImportCompleted(object sender, EventArgs e)
        {
            System.GC.Collect();
            if (sender is ImportDialog)
            {
                ImportDialog dlg = sender as ImportDialog;
                // The dialog is hidden before the new file is opened.
                dlg.Hide();
                OpenNewFile(dlg.FileName, false);
                
                ((DataManager)WorkItem.Services.Get<IDataService>()).NextDB.GenerateAllMediaThumbnailsThreaded();
                View.ClearForms();
            }
            else if (sender is SyncImportController)
            {
                if (sender is SyncImportController c)
                {
                    OpenNewFile(c.FileName, false);
                    ((DataManager)WorkItem.Services.Get<IDataService>()).NextDB.GenerateAllMediaThumbnailsThreaded();
                    View.ClearForms();
                }
            }
        }

        /// <summary>
        /// Uses the same seeding as ImportFile but does not read the result back, so a vetoed close
        /// goes unnoticed here.
        /// </summary>
        internal void CloseFtmDatabase()
        {
            WorkItem.RootWorkItem.State["CommandExecutionResult"] = true;
            WorkItem.RootWorkItem.Commands["CloseFtmDatabase"].Execute();
        }

        /// <summary>
        /// Records the path so the next FtmDatabaseOpened for it switches to the People view.
        /// </summary>
        internal void OnNewFileOpening(string fileName)
        {
            _newProjectFileName = fileName;
        }

        /// <summary>
        /// The pending name is set only when someone subscribes to OpenFtmFile; with no subscribers
        /// nothing is recorded or opened.
        /// </summary>
        internal void OpenNewFile(string fileName, bool dontCheckExclusiveAccess = false)
        {
            if (OpenFtmFile != null)
            {
                _newProjectFileName = fileName;
                OpenFtmFile.Invoke(this, new EventArgs<Tuple<string, bool>>(new Tuple<string, bool>(_newProjectFileName, dontCheckExclusiveAccess)));
            }
        }

        /// <summary>
        /// Returns false if the file exists and forceCreate is false, if either close is vetoed, or
        /// if storage creation fails. The root person, optional parents and their relationships are
        /// written in one transaction, and the file is opened afterwards through OpenFtmFile.
        /// Example: with both parent names given, a Marriage relationship links father and mother,
        /// and the root person becomes its child.
        /// </summary>
        internal bool CreateNewProject(string filePath, bool forceCreate, IPersonName name, Sex sex, IDate birthDate, string birthPlace, IPlaceName placeName, IPersonName fatherName, IPersonName motherName,
            Dictionary<FactTypeID, string> yFixes, Dictionary<FactTypeID, string> fFixes, Dictionary<FactTypeID, string> mFixes)
        {
            FTM.Shared.Utils.InstrumentationTracer.TraceEvent(TraceEventType.Information, 0, "App.NewFile");
            if (File.Exists(filePath))
            {
                // The current tree is closed before the delete, since the existing file may be the
                // one that is open.
                if (forceCreate)
                {
                    WorkItem.RootWorkItem.State["CommandExecutionResult"] = true;
                    WorkItem.RootWorkItem.Commands["CloseFtmDatabase"].Execute();
                    bool? commandSuccess = (bool?)WorkItem.RootWorkItem.State["CommandExecutionResult"];
                    if (commandSuccess == false)
                        return false;

                    File.Delete(filePath);
                }
                else
                    return false;
            }

            // This second close also runs after the forced-delete path, where the first close has
            // already succeeded.
            WorkItem.RootWorkItem.State["CommandExecutionResult"] = true;
            WorkItem.RootWorkItem.Commands["CloseFtmDatabase"].Execute();
            bool? commandSuccess2 = (bool?)WorkItem.RootWorkItem.State["CommandExecutionResult"];
            if (commandSuccess2 == false)
                return false;

            IFtmFileDatabase storage = DbProviderFactory.Default.CreateStorageProvider(filePath);
            if (storage.Create())
            {
                IFtmDatabaseNext db = (IFtmDatabaseNext)DbProviderFactory.Default.CreateDataProvider(storage, true);
                ImportDbWrapper wrapper = new ImportDbWrapper(db);

                using (IDQTransaction trans = db.BeginTransaction())
                {
                    IDbPerson p = db.DbPersonManager.CreatePerson(0, Guid.Empty);

                    // name
                    IDbFact f = wrapper.CreatePreferredFact(p, FactTypeID.Name, name.Text);
                    p.SetFactPreferred(f);

                    // sex
                    f = wrapper.CreatePreferredFact(p, FactTypeID.Gender, sex.ToString("D"));
                    p.SetFactPreferred(f);

                    // birth
                    if (birthDate != null || !String.IsNullOrEmpty(birthPlace))
                    {
                        f = wrapper.CreatePreferredFact(p, FactTypeID.Birth);
                        if (birthDate != null)
                            f.Date = DateExtensions.EncodeDate((Date)birthDate);
                        if (!String.IsNullOrEmpty(birthPlace))
                            wrapper.CreateOrGetPlace(f, birthPlace, placeName);
                        wrapper.Save(f);
                        p.SetFactPreferred(f);
                    }

                    //autofix
                    if (yFixes != null)
                        CreateAutoFixes(wrapper, p, yFixes);

                    IDbPerson father = null;
                    if (fatherName != null)
                    {
                        father = db.DbPersonManager.CreatePerson(0, Guid.Empty);

                        // name
                        f = wrapper.CreatePreferredFact(father, FactTypeID.Name, fatherName.Text);
                        father.SetFactPreferred(f);

                        // sex
                        f = wrapper.CreatePreferredFact(father, FactTypeID.Gender, Sex.Male.ToString("D"));
                        father.SetFactPreferred(f);

                        //autofix
                        if (fFixes != null)
                            CreateAutoFixes(wrapper, father, fFixes);
                    }

                    IDbPerson mother = null;
                    if (motherName != null)
                    {
                        mother = db.DbPersonManager.CreatePerson(0, Guid.Empty);

                        // name
                        f = wrapper.CreatePreferredFact(mother, FactTypeID.Name, motherName.Text);
                        mother.SetFactPreferred(f);

                        // desired sex
                        f = wrapper.CreatePreferredFact(mother, FactTypeID.Gender, Sex.Female.ToString("D"));
                        mother.SetFactPreferred(f);

                        //autofix
                        if (mFixes != null)
                            CreateAutoFixes(wrapper, mother, mFixes);
                    }

                    IDbRelationship r = null;
                    // Only the two-parent case sets the Marriage status. A single parent gets a
                    // relationship with a null partner, and that parent's PreferredRelationship
                    // points to it.
                    if (father != null && mother != null)
                    {
                        r = db.DbRelationshipManager.CreateRelationship(father, mother);
                        r.Status = (int)RelationshipStatus.Marriage;
                        db.DbRelationshipManager.SaveObject(r);

                        father.PreferredRelationship = r;
                        db.DbPersonManager.SaveObject(father);
                        mother.PreferredRelationship = r;
                        db.DbPersonManager.SaveObject(mother);
                    }
                    else if (father != null)
                    {
                        r = db.DbRelationshipManager.CreateRelationship(father, null);

                        father.PreferredRelationship = r;
                        db.DbPersonManager.SaveObject(father);
                    }
                    else if (mother != null)
                    {
                        r = db.DbRelationshipManager.CreateRelationship(null, mother);

                        mother.PreferredRelationship = r;
                        db.DbPersonManager.SaveObject(mother);
                    }

                    // The root person becomes the child of whichever relationship was created;
                    // with no parents no child relationship is made.
                    if (r != null)
                    {
                        IDbChildRelationship cr = r.CreateChildRelationship(p);
                        p.PreferredChildRelationship = cr;
                        p.Save();
                        db.DbChildRelationshipManager.SaveObject(cr);
                    }

                    // Every object above is committed together; without this call the using block
                    // ends the transaction uncommitted.
                    trans.Commit();
                }

                // The new database is closed before OpenNewFile publishes the request to open the
                // same path.
                db.Close();
                wrapper = null;
                db = null;
                storage = null;

                OpenNewFile(filePath);

                View.ClearForms();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds one preferred fact per key, with that key's string as its value; an empty
        /// dictionary adds nothing.
        /// </summary>
        void CreateAutoFixes(ImportDbWrapper wrapper, IDbPerson person, Dictionary<FactTypeID,string> fixes)
        {
            IDbFact fact;
            foreach (FactTypeID key in fixes.Keys)
            {
                fact = wrapper.CreatePreferredFact(person, key, fixes[key]);
                person.SetFactPreferred(fact);
            }
        }

        /// <summary>
        /// Unlike OpenNewFile, this leaves _newProjectFileName untouched, so opening an existing
        /// file does not switch to the People view.
        /// </summary>
        internal void DoOpenFtmFile(string filePath)
        {
            if (OpenFtmFile != null)
                OpenFtmFile.Invoke(this, new EventArgs<Tuple<string, bool>>(new Tuple<string, bool>(filePath, false)));
        }

        internal void DoDeleteFtmFile(string filePath)
        {
            if (DeleteFtmFile != null)
                DeleteFtmFile.Invoke(this, new EventArgs<(string filePath, bool restoreMru)>((filePath, true)));
        }

        /// <summary>
        /// The path travels through RootWorkItem state "RestoreFileName", set before
        /// RestoreFtmDatabase runs; it is the only argument passed.
        /// </summary>
        internal void DoRestoreFtmBackupFile(string filePath)
        {
            WorkItem.RootWorkItem.State["RestoreFileName"] = filePath;
            WorkItem.RootWorkItem.Commands["RestoreFtmDatabase"].Execute();
        }

        [EventSubscription("DownloadFromAncestry", ThreadOption.UserInterface)]
        public void HandleDownloadFromAncestry(object sender, EventArgs e)
        {
            View.DownloadFromAncestry();
        }

        /// <summary>
        /// Returns whatever CheckSyncAndAskUserToCancel decides, given the tree-creation prompt
        /// strings and runSyncState set to false.
        /// </summary>
        internal bool CanNewProjectBeCreatedNow()
        {
            IWorkingSyncService syncService = WorkItem.Services.Get<IWorkingSyncService>();
            ISmkCloudTreeUploadService cloudService = WorkItem.Services.Get<ISmkCloudTreeUploadService>();

            return CheckFileSyncState.CheckSyncAndAskUserToCancel(
                WorkItem,
                syncService,
                GlobalStrings.CreatingFTMTree,
                GlobalStrings.CancelUploading_Message,
                GlobalStrings.StopAndOpen,
                cloudService,
                runSyncState: false);
        }

        #endregion INSERT HELPERS

        #endregion Command Handlers

        /// <summary>
        /// Publishes FileMruChanged. This class also subscribes to that topic, and its handler
        /// refreshes the view's MRU list.
        /// </summary>
        public void OnMruChanged()
        {
             FileMruChanged?.Invoke(this, EventArgs.Empty);
        }

        [EventSubscription("FileMruChanged", Thread = ThreadOption.UserInterface)]
        public void OnFileMruChanged(object sender, EventArgs e)
        {
            View.MRUChanged();
        }

        /// <summary>
        /// The explicit interface members forward to the internal methods so callers holding
        /// IInternalPlanNewProjectPanel reach the same logic.
        /// </summary>
        void IInternalPlanNewProjectPanel.DoOpenFtmFile(string filePath)
        {
            DoOpenFtmFile(filePath);
        }

        void IInternalPlanNewProjectPanel.DoRestoreFtmBackupFile(string filePath)
        {
            DoRestoreFtmBackupFile(filePath);
        }

        void IInternalPlanNewProjectPanel.DoDeleteFtmFile(string filePath)
        {
            DoDeleteFtmFile(filePath);
        }

        bool IInternalPlanNewProjectPanel.ImportFile(string fileToImport, string fileToSave, bool useMemoryDatabase, LinkedUnlinkedAction linkAction, FtmSyncState syncState)
        {
            return ImportFile(fileToImport, fileToSave, useMemoryDatabase, linkAction, syncState);
        }
    }
}
