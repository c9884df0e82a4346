/*
 * Fills the plan summary panel with file details, backup date, home and current person, and counts
 * loaded on a background task. FtmDatabaseOpened stores the file path and data service, resets the
 * counts to -1 and calls UpdateSummaryDisplay. Later events refresh the panel only while a data
 * service is held. _dataAvailable blocks refreshes from database closing until the next open. The
 * token source _cts is shared between UI-thread handlers and the background task, which cancel it
 * on closing and on every deactivation after the first.
 */
namespace FTM.UI.PlanModule
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Practices.CompositeUI;
    using Microsoft.Practices.CompositeUI.Commands;
    using Microsoft.Practices.CompositeUI.EventBroker;
    using FTM.Data.Commands.CommandCreators;
    using MyFamily.Shared.Interfaces;
    using Microsoft.Practices.SmartClient.Library;
    using System.IO;
    using FTM.Data;
    using FTM.Shared;
    using FTM.Shared.Data;
    using FTM.UI.Common;
    using FTM.UI.Common.ProgramSettingsInfoChanged;


    public class PlanProjectSummaryPanelPresenter : Presenter<IPlanProjectSummaryPanel>
    {
        

        /// <summary>
        /// Path passed by the database-opened event; null when no database is open.
        /// </summary>
        private string _currentFtmFile = null;
        /// <summary>
        /// -1 marks a count not yet loaded. LoadFileInformation fills only the person and marriage
        /// counts.
        /// </summary>
        private int _personCount = -1;
        private int _marriageCount = -1;
        private int _surnameCount = -1;
        private int _generationCount = -1;
        private Job _jobLoadFileInfo;

        private IDataService _dbManager;
        /// <summary>
        /// Cleared as soon as the database starts closing, so refresh events during the close do
        /// not start new loads.
        /// </summary>
        private bool _dataAvailable;

        /// <summary>
        /// The running statistics task and its token source; both are set to null together when
        /// loading is cancelled.
        /// </summary>
        private Task _loadFileTask = null;
        private CancellationTokenSource _cts = null;

        /// <summary>
        /// Counts Deactivating calls; the first call only increments it and never cancels.
        /// </summary>
        private int _deactivateCount = 0;


        [EventPublication("PersonSelected", PublicationScope.Global)]
        public event EventHandler<FTM.Shared.EventArgs<Tuple<IPerson, bool>>> PersonSelected;

        [EventPublication("HomePersonChanged", PublicationScope.Global)]
        public event EventHandler<FTM.Shared.EventArgs<IPerson>> HomePersonChanged;

        private void WorkItem_Activated(object sender, System.EventArgs e)
        {
        }

        #region EventHandlers

        /// <summary>
        /// Sets the data service before calling UpdateSummaryDisplay, because that method and the
        /// other handlers do nothing while it is null.
        /// </summary>
        [EventSubscription("FtmDatabaseOpened", Thread = ThreadOption.UserInterface)]
        public void OnFtmDatabaseOpened(object sender, FTM.Shared.EventArgs<string> e)
        {
            _dataAvailable = true;
            _currentFtmFile = e.Data;
            _dbManager = WorkItem.Services.Get<IDataService>();
            // Resets the counts so the view does not show the previous file's numbers while new
            // ones load.
            _personCount = -1;
            _marriageCount = -1;
            _surnameCount = -1;
            _generationCount = -1;
            UpdateSummaryDisplay();
        }

        [EventSubscription("Update_Summary_Panel", Thread = ThreadOption.UserInterface)]
        public void UpdateSummaryPanel(object Sender, EventArgs e)
        {
            if (_dbManager != null)
            {
                UpdateSummaryDisplay();
            }
        }

        /// <summary>
        /// Refreshes the people and file info, then the backup date, then starts a background load
        /// of counts. The backup date is null when the setting is blank and DateTime.MinValue when
        /// it is unparseable, such as "abc". It assumes the data service is a DataManager.
        /// </summary>
        private void UpdateSummaryDisplay()
        {
            if (!_dataAvailable)
                return;

            if (_currentFtmFile != null && _dbManager != null)
            {
                UpdateSummaryPeople();

                FileInfo fileInfo = new System.IO.FileInfo(_currentFtmFile);

                View.DisplayFileInfo(fileInfo);

                DateTime? backupDate = null;
                string backupDateText = (_dbManager as DataManager).Settings.FileBackupDate;
                if (!string.IsNullOrWhiteSpace(backupDateText))
                {
                    DateTime tryDate;
                    backupDate = DateTime.TryParse(backupDateText, out tryDate) ? tryDate : DateTime.MinValue;
                }

                View.DisplayBackupDate(backupDate);

                // A new token source is created for each load; the background task reads this same
                // field, so cancelling it stops the next step.
                _cts = new CancellationTokenSource();
                _loadFileTask = Task.Run(LoadFileInformation, _cts.Token);
            }
        }

        /// <summary>
        /// Shows the home and current person as the data service currently resolves them; either
        /// may be null.
        /// </summary>
        private void UpdateSummaryPeople()
        {
            if (_currentFtmFile != null && _dbManager != null)
            {
                IPerson homePerson = _dbManager.People.Get(_dbManager.HomePerson);
                IPerson currentPerson = _dbManager.People.Get(_dbManager.CurrentPerson);

                View.DisplayFirstPerson(homePerson);
                View.DisplayCurrentPerson(currentPerson);
            }
        }

        /// <summary>
        /// Runs on a pool thread. It re-checks _cts before each count because the UI thread may
        /// cancel it and set it to null. Example: if the database closes after the person count is
        /// read, the second check returns before the marriage count.
        /// </summary>
        private void LoadFileInformation()
        {
            try
            {
                if (_cts == null)
                {
                    return;
                }

                if (!_cts.IsCancellationRequested)
                {
                    _personCount = _dbManager.People.Count;
                    View.LoadFileStatistics();
                }

                if (_cts == null)
                {
                    return;
                }

                if (!_cts.IsCancellationRequested)
                {
                    _marriageCount = _dbManager.MarriageCount;
                    View.LoadFileStatistics();
                }
            }
            catch
            {
                //try just in case we were canceled
            }
        }

        public void Deactivating()
        {
            // Postfix increment: on the first call 0 > 0 is false, so only later deactivations
            // cancel a running load.
            if ((_deactivateCount++ > 0) && (_loadFileTask != null))
            {
                _cts.Cancel();
                _cts.Dispose();
                _cts = null;
                _loadFileTask = null;
            }
        }

        /// <summary>
        /// Re-entering the panel reloads the whole summary, starting a fresh background load.
        /// </summary>
        public void Activating()
        {
            UpdateSummaryDisplay();
        }

        [EventSubscription("FtmDatabaseClosing", ThreadOption.UserInterface)]
        public void OnFtmDatabaseClosing(object sender, EventArgs e)
        {
            _dataAvailable = false;

            if (_loadFileTask != null)
            {
                _cts.Cancel();
                _cts.Dispose();
                _cts = null;
                _loadFileTask = null;
            }
        }

        [EventSubscription("FtmDatabaseClosed", Thread = ThreadOption.UserInterface)]
        public void OnFtmDatabaseClosed(object sender, System.EventArgs e)
        {
            // With the data service cleared, every handler guarded by _dbManager becomes a no-op.
            _currentFtmFile = null;
            _dbManager = null;
            View.DisplayFirstPerson(null);
            View.DisplayCurrentPerson(null);
        }

        [EventSubscription("ProgramSettingsChanged", Thread = ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, FTM.Shared.EventArgs<FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged> e)
        {
            // Reloads the summary before passing the changed settings to the view.
            UpdateSummaryDisplay();
            View.PreferencesChanged(e.Data);
        }

        
        /// <summary>
        /// Read by the view, together with the count properties below, when LoadFileStatistics is
        /// called.
        /// </summary>
        internal string CurrentFtmFile
        {
            get { return _currentFtmFile; }
        }

        internal int PersonCount
        {
            get { return _personCount; }
        }

        internal int SurnameCount
        {
            get { return _surnameCount; }
        }

        internal int GenerationCount
        {
            get { return _generationCount; }
        }

        internal int MarriageCount
        {
            get { return _marriageCount; }
        }

        [EventSubscription("HomePersonChanged", Thread = ThreadOption.UserInterface)]
        public void HandleHomePersonChanged(object sender, FTM.Shared.EventArgs<IPerson> e)
        {
            // Re-reads the person by ID from the open database when possible. e.Data must not be
            // null.
            IPerson person = e.Data;

            if (_dbManager != null)
            {
                person = _dbManager.People.Get(e.Data.ID);
            }

            View.DisplayFirstPerson(person);
        }

        [EventSubscription("PersonSelected", Thread = ThreadOption.UserInterface)]
        public void OnPersonSelected(object sender, FTM.Shared.EventArgs<Tuple<IPerson, bool>> e)
        {
            if (_dbManager != null)
            {
                // A full refresh happens only when the flag is true or the sender is a
                // WorkItemController. GotoHomePerson and GotoCurrentPerson pass false, so they
                // update only the person displays.
                if (e.Data.Item2 || sender is WorkItemController)
                    UpdateSummaryDisplay();

                UpdateSummaryPeople();
            }
        }

        #endregion //EventHandlers

        [EventSubscription("GlobalRefresh", Thread = ThreadOption.UserInterface)]
        public void OnGlobalRefresh(object sender, EventArgs e)
        {
            if (_dbManager != null)
            {
                UpdateSummaryDisplay();
            }
        }


        /// <summary>
        /// Offers person selection starting from the current home person. Only a valid ID that
        /// differs from the current one is applied, inside a command built from the person's text
        /// and numeric ID, and then HomePersonChanged is raised.
        /// </summary>
        internal void SetHomePerson()
        {
            if (_dbManager != null)
            {
                PersonID currentId = _dbManager.HomePerson;
                IPerson person = _dbManager.People.Get(_dbManager.HomePerson);
                PersonID id = WorkItem.FindPerson(person, null, null);
                if ((id.IsValid) && (id != currentId))
                {
                    using (FTM.Data.Commands.CommandCreators.PersonCommandCreator.Create<FTM.Data.Commands.Person.CommandSetHomePerson>(_dbManager.People.Get(id).ToString(), (int)id))
                    {
                        _dbManager.HomePerson = id;
                        HomePersonChanged.Raise(this, new FTM.Shared.EventArgs<IPerson>(_dbManager.People.Get(id)));
                    }
                }
            }
        }

        /// <summary>
        /// Selects the home person without a full summary refresh, then switches to the people
        /// view.
        /// </summary>
        internal void GotoHomePerson()
        {
            if (_dbManager != null)
            {
                PersonSelected.Raise(this, new FTM.Shared.EventArgs<Tuple<IPerson, bool>>(Tuple.Create(_dbManager.People.Get(_dbManager.HomePerson), false)));
                WorkItem.RootWorkItem.Commands[@"People_View"].Execute();
            }
        }

        /// <summary>
        /// Same as GotoHomePerson, but for the current person.
        /// </summary>
        internal void GotoCurrentPerson()
        {
            if (_dbManager != null)
            {
                PersonSelected.Raise(this, new FTM.Shared.EventArgs<Tuple<IPerson, bool>>(Tuple.Create(_dbManager.People.Get(_dbManager.CurrentPerson), false)));
                WorkItem.RootWorkItem.Commands[@"People_View"].Execute();
            }
        }

        /// <summary>
        /// Reports false when no database is open.
        /// </summary>
        internal bool IsReadOnly()
        {
            bool isReadOnly = false;

            if (_dbManager != null)
            {
                isReadOnly = _dbManager.IsReadOnly;
            }
            return isReadOnly;
        }

        public override void OnBuiltUp(string id)
        {
            base.WorkItem.Activated += new EventHandler(WorkItem_Activated);
        }

        public override void OnTearingDown()
        {
            base.WorkItem.Activated -= new EventHandler(WorkItem_Activated);
        }

        internal void LaunchFileStatisticsDialog()
        {
            WorkItem.RootWorkItem.Commands[@"LaunchFileStatisticsDialog"].Execute();
        }

        /// <summary>
        /// Media changes can affect how people are shown, so only the person displays are
        /// refreshed.
        /// </summary>
        [EventSubscription("MediaChanged", Thread = ThreadOption.UserInterface)]
        public void OnMediaChanged(object sender, FTM.Shared.EventArgs<Tuple<FTM.Shared.MediaEventArgs, bool>> args)
        {
            UpdateSummaryPeople();
            return;
        }

        [EventSubscription("MediaDeleted", Thread = ThreadOption.UserInterface)]
        public void OnMediaDeleted(object sender, FTM.Shared.MediaEventArgs e)
        {
            // Deleting media refreshes only the home and current person displays.
            UpdateSummaryPeople();
        }

    }
}
