/*
 * Translates change-log activity into navigation for the plan module's changes panel. It builds a
 * ChangeLogViewModel when built up. When a database opens, it attaches to the model's RevealRecord
 * and hands the model the data and command services, then detaches when the database closes. A
 * reveal request becomes a command that switches to the matching view, and usually also a global
 * event or a work-item state entry that selects the record. Activation of the work item and
 * program-settings changes push refreshes down to the view.
 */
using System;

using FTM.Shared;
using FTM.Shared.Commands;
using FTM.UI.Common.ChangeLogControl;
using FTM.UI.Common.ProgramSettingsInfoChanged;
using FTM.UI.Common.ProjectTabView;
using MyFamily.Shared;
using Microsoft.Practices.SmartClient.Library;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.PlanModule.Views.PlanProjectChangesPanel
{
    public class PlanProjectChangesPanelPresenter: Presenter<IPlanProjectChangesPanel>
    {
        /// <summary>
        /// The model is created in OnBuiltUp and is null before then, which GetModel callers and
        /// OnFtmDatabaseClosed allow for.
        /// </summary>
        private ChangeLogViewModel _model;

        #region Event Publication

        /// <summary>
        /// Every raise in this class passes false as the tuple's second item.
        /// </summary>
        [EventPublication("PersonSelected", PublicationScope.Global)]
        public event EventHandler<EventArgs<Tuple<IPerson, bool>>> PersonSelected;

        [EventPublication("MediaReveal", PublicationScope.Global)]
        public event EventHandler<EventArgs<IMedia>> MediaReveal;

        [EventPublication("MasterSourceReveal", PublicationScope.Global)]
        public event EventHandler<EventArgs<IMasterSource>> MasterSourceReveal;

        [EventPublication("MasterRepositoryReveal", PublicationScope.Global)]
        public event EventHandler<EventArgs<IRepository>> RepositoryReveal;

        [EventPublication("TaskSelected", PublicationScope.Global)]
        public event EventHandler<EventArgs<ITask>> TaskSelected;

        /// <summary>
        /// Event raised when the selected citation changes.
        /// </summary>
        [EventPublication("SourceCitationSelected", PublicationScope.Global)]
        public event EventHandler<EventArgs<ICitation>> SourceCitationSelected;

        #endregion

        #region BuildUp/TearDown

        public override void OnBuiltUp(string id)
        {
            // The model is created before the Activated subscription, so an activation-driven
            // UpdateView after build-up finds a model to bind.
            _model = new ChangeLogViewModel(WorkItem);

            WorkItem.Activated += WorkItem_Activated;

            base.OnBuiltUp(id);
        }

        /// <summary>
        /// If no IDataService is registered, the handler does nothing. Owners without a case below
        /// are ignored. In most cases the view command runs first and the selection follows, but
        /// the People case raises PersonSelected before executing People_ViewFamily.
        /// </summary>
        private void _model_RevealRecord(object sender, RevealRecordEventArgs e)
        {
            var dataService = WorkItem.Services.Get<IDataService>();

            if (dataService == null)
                return;

            switch (e.Owner)
            {
                case CommandOwner.People:
                    if (e.ItemId.HasValue == true)
                    {
                        PersonSelected?.Invoke(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(dataService.People.Get(e.ItemId.Value), false)));
                    }

                    WorkItem.RootWorkItem.Commands["People_ViewFamily"].Execute();
                    break;

                // The relationship's Primary person is preferred and Secondary is the fallback. If
                // the relationship is not found or has neither person, the family view still opens
                // but nothing is selected.
                case CommandOwner.Relationship:
                {
                    WorkItem.RootWorkItem.Commands["People_ViewFamily"].Execute();

                    if (e.ItemId.HasValue == true)
                    {
                        //Find the person that uses the edited relationship and select that so that person's data is what will display
                        var relationship = dataService.Relationships.Get(e.ItemId.Value);
                        var person = relationship?.Primary ?? relationship?.Secondary;

                        if (person != null)
                        {
                            PersonSelected?.Invoke(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(person, false)));
                        }
                    }
                }
                break;

                // The place is stored in root state under SelectedPlaceByOpen before Places_View
                // executes, so the state is already set when the command runs. No event is raised
                // for places.
                case CommandOwner.Place:
                    {
                        if (e.ItemId.HasValue == true)
                        {
                            var selectPlace = dataService.Places.Get(e.ItemId.Value);

                            if (selectPlace != null)
                                WorkItem.RootWorkItem.State["SelectedPlaceByOpen"] = selectPlace;
                        }

                        base.WorkItem.RootWorkItem.Commands["Places_View"].Execute();
                    }
                    break;

                case CommandOwner.Media:

                    {
                        WorkItem.RootWorkItem.Commands["Media_View"].Execute();

                        if (e.ItemId.HasValue == true)
                        {
                            MediaReveal?.Invoke(this, new EventArgs<IMedia>(dataService.Media.Get(e.ItemId.Value)));
                        }
                    }

                    break;

                // This uses the local WorkItem's command rather than the root's.
                // PlanProjectTabViewPresenter handles Plan_View_Current_Tasks by showing the
                // current plan and then its tasks view.
                case CommandOwner.Task:

                    WorkItem.Commands["Plan_View_Current_Tasks"].Execute();

                    if (e.ItemId.HasValue == true)
                    {
                        TaskSelected?.Invoke(this, new EventArgs<ITask>(dataService.Tasks.Get(e.ItemId.Value)));
                    }
                    break;

                case CommandOwner.MasterSource:
                    // Master sources and repositories both open Sources_View and differ only in
                    // the event raised.
                    WorkItem.RootWorkItem.Commands["Sources_View"].Execute();

                    if (e.ItemId.HasValue == true)
                    {
                        MasterSourceReveal?.Invoke(this, new EventArgs<IMasterSource>(dataService.MasterSources.Get(e.ItemId.Value)));
                    }
                    break;

                case CommandOwner.Repository:
                    WorkItem.RootWorkItem.Commands["Sources_View"].Execute();

                    if (e.ItemId.HasValue == true)
                    {
                        RepositoryReveal?.Invoke(this, new EventArgs<IRepository>(dataService.Repositories.Get(e.ItemId.Value)));
                    }
                    break;

                case CommandOwner.SourceCitation:
                {
                    WorkItem.RootWorkItem.Commands["Sources_View_AllSourceCitations"].Execute();

                    if (e.ItemId.HasValue == true)
                    {
                        var citation = dataService.Citations.Get(e.ItemId.Value);

                        // The citation goes into root state and is also published. Listeners that
                        // read state and listeners that subscribe to the event therefore see the
                        // same object.
                        WorkItem.RootWorkItem.State["SelectedCitation"] = citation;

                        SourceCitationSelected?.Invoke(this, new EventArgs<ICitation>(citation));
                    }
                }
                break;

                // For groups, only the Media and Task category types cause navigation. Any other
                // type, or a missing ItemId, does nothing, and no selection event is raised.
                case CommandOwner.Group:
                {
                    if (e.ItemId.HasValue)
                    {
                        var categoryType = dataService.GetCategoryTypeById(e.ItemId.Value);

                        if (categoryType == CategoryType.Media)
                        {
                            WorkItem.RootWorkItem.Commands["Media_View"].Execute();
                        }
                        else if (categoryType == CategoryType.Task)
                        {
                            WorkItem.Commands["Plan_View_Current_Tasks"].Execute();
                        }
                    }
                }
                    break;
            }
        }

        public override void OnTearingDown()
        {
            // Undoes the subscription made in OnBuiltUp so that a torn-down presenter stops
            // refreshing its view.
            WorkItem.Activated -= WorkItem_Activated;

            base.OnTearingDown();
        }

        #endregion

        #region Subscriptions

        /// <summary>
        /// This runs on a background thread and uses _model without a null check, so it relies on
        /// build-up having completed. Each open adds one RevealRecord subscription and each close
        /// removes one.
        /// </summary>
        [EventSubscription("FtmDatabaseOpened", ThreadOption.Background)]
        public void OnFtmDatabaseOpened(object sender, EventArgs eventArgs)
        {
            _model.RevealRecord += _model_RevealRecord;

            _model.OnDatabaseOpened(WorkItem.Services.Get<IDataService>(), WorkItem.Services.Get<CommandManager>());
        }

        /// <summary>
        /// This runs on the UI thread. The null check covers a close that arrives before build-up
        /// created the model.
        /// </summary>
        [EventSubscription("FtmDatabaseClosed", ThreadOption.UserInterface)]
        public void OnFtmDatabaseClosed(object sender, EventArgs eventArgs)
        {
            if (_model != null)
            {
                _model.RevealRecord -= _model_RevealRecord;

                _model.OnDatabaseClosed();
            }
        }

        private void WorkItem_Activated(object sender, EventArgs e)
        {
            // Each activation refreshes the log fully, with clearOnly set to false.
            View.UpdateView(false);
        }

        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void HandleProgramSettingsChanged(object sender, EventArgs<SettingsChanged> e)
        {
            // The view handles the colour and living-people flags first, and then the model
            // refreshes its commands.
            View.PreferencesChanged(e.Data);

            _model?.UpdateCommands();
        }

        #endregion

        public ChangeLogViewModel GetModel()
        {
            return _model;
        }
    }
}
