/*
 * The task commands differ only in their Action text. TaskCommand.Update fills the owner, item id
 * and subject from a task (its Text) or a person (its ToString).
 */
using FTM.Shared.Commands;
using MyFamily.Shared.Interfaces;

namespace FTM.Data.Commands.Tasks
{
    /// <summary>A command on tasks; Update names the task or person it changed.</summary>
    public abstract class TaskCommand : DataCommand
    {
        public void Update(ITask task)
        {
            // A null task or person leaves the command undescribed and raises no error.
            if (task != null)
            {
                Describe(CommandOwner.Task, (int)task.ID, task.Text);
            }
        }

        public void Update(IPerson person)
        {
            if (person != null)
            {
                Describe(CommandOwner.People, (int)person.ID, person.ToString());
            }
        }
    }

    public class CommandCreateTask : TaskCommand
    {
        protected override string Action => "Add task";
    }

    public class CommandEditTask : TaskCommand
    {
        protected override string Action => "Edit task";
    }

    public class CommandDeleteTask : TaskCommand
    {
        protected override string Action => "Delete task";
    }
}
