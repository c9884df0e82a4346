/*
 * Builds data commands ready to be used as using scopes. Each factory makes a new command, whose
 * journal begins as the command is constructed. It then sets the owner, item id and subject
 * through Describe or TaskCommand.Update, so the description reads as the Action plus the record
 * changed. Changes are only logged and added to the undo list when the command is disposed, so the
 * result must be disposed.
 */
using FTM.Shared.Commands;
using FTM.Data.Commands.Tasks;
using MyFamily.Shared.Interfaces;

namespace FTM.Data.Commands.CommandCreators
{
    /// <summary>Opens command scopes on people: using (PersonCommandCreator.Create&lt;CommandSetHomePerson&gt;(name, id)) { ... }, name and id being the changed person's.</summary>
    public static class PersonCommandCreator
    {
        public static T Create<T>(string personName, int personId)
            where T : DataCommand, new()
        {
            var command = new T();
            command.Describe(CommandOwner.People, personId, personName);
            return command;
        }
    }

    /// <summary>Opens command scopes on tasks.</summary>
    public static class TaskCommandCreator
    {
        public static T Create<T>(CommandOwner owner)
            where T : TaskCommand, new()
        {
            var command = new T();
            // With no item id or subject, the description is the bare Action, e.g. "Add task".
            command.Describe(owner, null, null);
            return command;
        }

        public static T Create<T>(IPerson person)
            where T : TaskCommand, new()
        {
            var command = new T();
            // Update does nothing when person is null, so Describe is never called from here in
            // that case.
            command.Update(person);
            return command;
        }

        public static T Create<T>(ITask task)
            where T : TaskCommand, new()
        {
            var command = new T();
            command.Update(task);
            return command;
        }

        /// <summary>A command on count tasks of a person (or of no one).</summary>
        public static T Create<T>(int count, IPerson person)
            where T : TaskCommand, new()
        {
            var command = new T();
            // With no person, the command belongs to tasks and has no item id. For example, count
            // 3 with person P gives owner People, P's ID and the subject "3 tasks of " plus P's
            // ToString.
            command.Describe(person == null ? CommandOwner.Task : CommandOwner.People, person == null ? (int?)null : (int)person.ID,
                count + " tasks" + (person == null ? string.Empty : " of " + person));
            return command;
        }

        public static T Create<T>(int count, ITask task)
            where T : TaskCommand, new()
        {
            var command = Create<T>(task);
            // A single task keeps the description that Update gave it from the task's Text. With
            // more than one, the subject becomes, e.g., "2 tasks", while the item id stays that of
            // the given task.
            if (count > 1)
            {
                command.Describe(CommandOwner.Task, command.ItemId, count + " tasks");
            }

            return command;
        }
    }
}
