/*
 * Keeps a cached list of tasks for the tasks panel view and reloads it from the data service only
 * when the list is marked dirty and the work item is active. Database, person, task and
 * global-refresh event subscriptions either mark the list dirty or force a reload. The editing
 * methods wrap their changes in a command scope, set the dirty flag and then publish a global
 * TaskAdded, TaskChanged or TaskDeleted event. This presenter also subscribes to those same
 * events, so its own publications return to it and trigger the reload. Category lists and the
 * category filter list are read from, and saved to, the database settings and tags.
 */
namespace FTM.UI.PlanModule
{
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using Common;
using Data;
using Data.Commands;
using Data.Commands.CommandCreators;
using Data.Commands.Tasks;
using Data.NextDB;
using MyFamily.Shared.Interfaces;
using Shared;
using Shared.Commands;

public class PlanProjectTasksPanelPresenter : Presenter<IPlanProjectTasksPanel>
{
    /// <summary>
    /// Fetched lazily on the first activation and set back to null when the database closes, so the
    /// next activation fetches it again.
    /// </summary>
    private CommandManager commandManager;
    private IList<ITask> _taskList;
    /// <summary>
    /// _refreshing blocks a nested reload while View.RefreshTasks runs; _dirty records that the
    /// cached list no longer matches the database.
    /// </summary>
    private bool _refreshing;
    private bool _dirty;

    public PlanProjectTasksPanelPresenter()
    {
    }

    internal IDataService DataManager => WorkItem.Services.Get<IDataService>();
    internal IList<ITask> Tasks => _taskList;
    internal bool HasTasks => _taskList != null && _taskList.Count > 0;

    public override void OnBuiltUp(string id)
    {
        // Paired with the unsubscription in OnTearingDown, so a torn-down presenter no longer
        // reloads on activation.
        WorkItem.Activated += WorkItem_Activated;
        base.OnBuiltUp(id);
    }

    public override void OnTearingDown()
    {
        WorkItem.Activated -= WorkItem_Activated;
        base.OnTearingDown();
    }

    /// <summary>
    /// This runs on the UI thread, because ForcedRefresh leads to view calls.
    /// </summary>
    [EventSubscription("FtmDatabaseOpened", ThreadOption.UserInterface)]
    public void OnFtmDatabaseOpened(object sender, EventArgs eventArgs)
    {
        ForcedRefresh();
    }

    [EventSubscription("FtmDatabaseClosed", ThreadOption.UserInterface)]
    public void OnFtmDatabaseClosed(object sender, EventArgs eventArgs)
    {
        // Empties the existing list rather than dropping it, so HasTasks becomes false and the
        // view redraws with no rows.
        if (_taskList != null)
        {
            _taskList.Clear();
            View.RefreshTasks();
        }

        commandManager = null;
    }

    [EventPublication("Publish_TaskListReport")]
    public event EventHandler<EventArgs<Tuple<IPerson, bool>>> Publish_TaskListReport;

    private void WorkItem_Activated(object sender, EventArgs e)
    {
        if (commandManager == null)
        {
            commandManager = WorkItem.Services.Get<CommandManager>();
        }

        // On activation the list is reloaded only if something marked it dirty while the panel was
        // away; otherwise the cached list is kept.
        RefreshTaskList();
    }

    [EventSubscription("TaskSelected", ThreadOption.UserInterface)]
    public void HandleTaskSelected(object sender, EventArgs<ITask> e)
    {
        View.SelectTask(e.Data);
    }

    [EventSubscription("PersonDeleted", ThreadOption.UserInterface)]
    public void HandlePersonDeleted(object sender, EventArgs<PersonData> e)
    {
        ForcedRefresh();
    }
        
    [EventSubscription("ManyPersonsDeleted", ThreadOption.UserInterface)]
    public void HandleManyPersonsDeleted(object sender, EventArgs<IList<PersonData>> e)
    {
        ForcedRefresh();
    }

    [EventSubscription("TaskChanged", ThreadOption.UserInterface)]
    public void HandleTaskChanged(object sender, EventArgs<ITask> e)
    {
        // Events raised by this presenter already set _dirty before publishing, so only foreign
        // senders need to set it here; if the work item is inactive the flag stays set until the
        // next activation.
        if (sender != this)
        {
            _dirty = true;
        }

        if (WorkItem.Status == WorkItemStatus.Active)
        {
            RefreshTaskList();
            View.SelectTask(e.Data);
        }
    }

    [EventSubscription("TaskDeleted", ThreadOption.UserInterface)]
    public void HandleTaskDeleted(object sender, EventArgs<TaskData> e)
    {
        if (sender != this)
        {
            _dirty = true;
        }

        if (WorkItem.Status == WorkItemStatus.Active)
        {
            RefreshTaskList();
        }
    }

    [EventSubscription("TaskAdded", ThreadOption.UserInterface)]
    public void HandleTaskAdded(object sender, EventArgs<ITask> e)
    {
        if (sender != this)
        {
            _dirty = true;
        }

        if (WorkItem.Status == WorkItemStatus.Active)
        {
            RefreshTaskList();
            View.SelectTask(e.Data);
        }
    }
    
    [EventPublication("PersonSelected", PublicationScope.Global)]
    public event EventHandler<EventArgs<Tuple<IPerson, bool>>> PersonSelected;

    [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
    public void HandleProgramSettingsChanged(object sender, EventArgs<Common.ProgramSettingsInfoChanged.SettingsChanged> e)
    {
        View.PreferencesChanged(e.Data);
    }

    [EventSubscription("GlobalRefresh", ThreadOption.UserInterface)]
    public void HandleGlobalRefresh(object sender, EventArgs e)
    {
        ForcedRefresh(true);
    }
        
    [EventPublication("TaskAdded", PublicationScope.Global)]
    public event EventHandler<EventArgs<ITask>> TaskAdded;

    [EventPublication("TaskChanged", PublicationScope.Global)]
    public event EventHandler<EventArgs<ITask>> TaskChanged;

    [EventPublication("TaskDeleted", PublicationScope.Global)]
    public event EventHandler<EventArgs<TaskData>> TaskDeleted;

    internal void ForcedRefresh(bool invalidateCategoryCache = false)
    {
        // Setting the flag first makes RefreshTaskList do a real reload now, or on the next
        // activation if the work item is inactive.
        _dirty = true;
        RefreshTaskList(invalidateCategoryCache);
    }

    internal void RefreshTaskList(bool invalidateCategoryCache = false)
    {
        // An inactive work item returns without clearing _dirty, so the pending reload is kept for
        // later.
        if (WorkItem.Status != WorkItemStatus.Active)
        {
            return;
        }

        // A call made while View.RefreshTasks is running sees _refreshing as true and does
        // nothing.
        if (_dirty && !_refreshing)
        {
            View.Wait(true);
            var dataManager = WorkItem.Services.Get<IDataService>();

            if (dataManager == null)
            {
                // With no data service the view is refreshed with an empty list.
                _taskList = new List<ITask>();
            }
            else
            {
                _taskList = new List<ITask>(dataManager.Tasks.GetAll());
                if (invalidateCategoryCache)
                {
                    // Only the GlobalRefresh path passes true, which calls ResetCategoryCache on
                    // every loaded task.
                    foreach (var task in _taskList)
                    {
                        ((ICategorized2<string>)task)?.ResetCategoryCache();
                    }
                }
            }

            _refreshing = true;
            View.RefreshTasks();
            // The flag is cleared only after the view has redrawn from the new list.
            _dirty = false;
            _refreshing = false;
            View.Wait(false);
        }
    }

    internal void GotoObject(Tuple<ITask, object> tag)
    {
        // Only person targets navigate: the People view command runs first, then PersonSelected
        // carries the person to select. Other kinds of targets do nothing.
        if (tag.Item2 is IPerson)
        {
            WorkItem.RootWorkItem.Commands["People_View"].Execute();
            PersonSelected?.Raise(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(tag.Item2 as IPerson, false)));
        }
    }

    internal void PrintTaskList(bool showComplete)
    {
        // Publishes a null person together with the showComplete flag.
        Publish_TaskListReport?.Raise(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create((IPerson)null, showComplete)));
    }

    internal bool IsReadOnly()
    {
        var dataService = WorkItem.Services.Get<IDataService>();
        // A missing data service counts as read-only.
        return dataService == null || dataService.IsReadOnly;
    }

    internal void EditPerson(IPerson person)
    {
        PersonSelected?.Raise(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(person, false)));
        WorkItem.Commands["EditPerson"].Execute();
    }

    internal IList<string> GetTaskCategories()
    {
        IList<string> categories = new List<string>();
        // Categories are read only when the service is the concrete DataManager; otherwise an
        // empty list is returned.
        var dataManager = WorkItem.Services.Get<IDataService>() as DataManager;

        if (dataManager != null)
        {
            var rawTags = new List<Data.DB.IDbTag>(((IDbManagersProvider)dataManager.NextDB).DbTagManager.GetUniqueNameSortedTagsForTable(9));
            // Only the tag names are kept, in the unique, name-sorted order the tag manager
            // returns.
            categories = rawTags.ConvertAll(x => x.Name);
        }
        return categories;
    }

    internal void SaveFilterList(IList<string> list)
    {
        var dataManager = WorkItem.Services.Get<IDataService>();
        var lc = new Shared.ListConverter<string>();
        if (dataManager is DataManager dm)
        {
            // The whole list is stored as one converted string, which GetFilterList reads back;
            // without a DataManager nothing is saved.
            dm.NextDB.DbSettingsManager.TasksFilteredCategoriesList = lc.ConvertToString(list);
        }
    }

    internal IList<string> GetFilterList()
    {
        string listString = (WorkItem.Services.Get<IDataService>() as DataManager)?.NextDB.DbSettingsManager.TasksFilteredCategoriesList ?? string.Empty;

        var converter = new Shared.ListConverter<string>();
        var list = new List<string>();
        if (!string.IsNullOrEmpty(listString))
        {
            // The cast relies on the converter returning a List<string>.
            list = (List<string>)converter.ConvertFromString(listString);
        }

        // We need to trim the results from ConvertFromString because this function allows spaces between the commas
        for (var i = 0; i < list.Count; i++)
        {
            // Example: a stored value of "Census, Wills" gives "Census" and "Wills" rather than "
            // Wills".
            list[i] = list[i].Trim();
        }

        return list;
    }
        
    internal void CreateTask(TaskData data, IList<string> categories)
    {
        using (var command = TaskCommandCreator.Create<CommandCreateTask>(CommandOwner.NoOwner))
        {
            var task = WorkItem.Services.Get<IDataService>().Tasks.Create(data);
            command.Update(task);
            // If creation returns null, no categories are added and no TaskAdded event is raised.
            if (task == null)
            {
                return;
            }

            foreach (var catString in categories)
            {
                task.Categories.Add(catString);
            }

            // Set before raising, so HandleTaskAdded, which ignores this presenter as a sender,
            // still reloads.
            _dirty = true;
            TaskAdded?.Raise(this, new EventArgs<ITask>(task));
        }
    }
        
    internal void UpdateTask(ITask task, TaskData data, IList<string> categories, object owner)
    {
        // Create lists to determine if the categories need to be updated.
        var removedCategories = task.Categories.Except(categories).ToList();
        // Example: current categories {A, B} and new {B, C} give removed {A} and created {C};
        // hasCategoryChange is then true.
        var createdCategories = categories.Except(task.Categories).ToList();
        var hasCategoryChange = removedCategories.Any() || createdCategories.Any();

        // When nothing differs, the method returns without creating a command or raising
        // TaskChanged.
        if (!hasCategoryChange &&
            task.IsComplete == data.Complete &&
            task.DueDate == data.DueDate &&
            task.Priority == data.Priority &&
            task.Text == data.Text)
        {
            return;
        }

        WorkItem.Services.Get<IDataService>();

        var person = owner as IPerson;

        // The command is tied to the person owner when there is one, otherwise to the task; all
        // changes happen inside the using block so they fall within that command's scope.
        using (var command = owner is IPerson ? TaskCommandCreator.Create<CommandEditTask>((IPerson)owner) : TaskCommandCreator.Create<CommandEditTask>(task))
        {
            foreach (var category in removedCategories)
            {
                task.Categories.Remove(category);
            }

            foreach (var category in createdCategories)
            {
                task.Categories.Add(category);
            }

            task.IsComplete = data.Complete;
            task.DueDate = data.DueDate;
            task.Priority = data.Priority;
            task.Text = data.Text;
                    
            if (person != null)
            {
                command.Update(person);
            }
            else
            {
                command.Update(task);
            }

            _dirty = true;
            TaskChanged?.Raise(this, new EventArgs<ITask>(task));
        }
    }

    public void UpdateTaskComplete(ITask task, object owner, bool completed)
    {
        // Setting a task to the state it already has does nothing.
        if (task.IsComplete == completed)
        {
            return;
        }

        var person = owner as IPerson;
        // Like UpdateTask, this calls Update on the command and sets _dirty before raising
        // TaskChanged.
        using (var command = person != null ? TaskCommandCreator.Create<CommandEditTask>(person) : TaskCommandCreator.Create<CommandEditTask>(task))
        {
            task.IsComplete = completed;
            if (person != null)
            {
                command.Update(person);
            }
            else
            {
                command.Update(task);
            }

            _dirty = true;
            TaskChanged?.Raise(this, new EventArgs<ITask>(task));
        }
    }
        
    internal void RemoveTasks(IList<ITask> tasks, object owner)
    {
        // Tasks are deleted from the data service by default, or from the owning person's own task
        // container when the owner is a person.
        var container = WorkItem.Services.Get<IDataService>() as ITaskContainer;
        IPerson person = null;
        if (owner is IPerson ownerPerson)
        {
            container = ownerPerson as ITaskContainer;
            person = ownerPerson;
        }

        var numTasks = tasks?.Count ?? 0;
        // A null or empty list returns before any command is created.
        if (numTasks < 1)
        {
            return;
        }

        // Several tasks share one command built from the count and person; a single task gets a
        // command built from that task.
        using (numTasks > 1
            ? TaskCommandCreator.Create<CommandDeleteTask>(numTasks, person)
            : TaskCommandCreator.Create<CommandDeleteTask>(1, tasks.First()))
        {
            foreach (var task in tasks)
            {
                // Delete returns the removed task's data, which is what TaskDeleted publishes,
                // once per task.
                var data = container.Tasks.Delete(task);
                _dirty = true;
                TaskDeleted?.Raise(this, new EventArgs<TaskData>(data));
            }
        }
    }
}
}
