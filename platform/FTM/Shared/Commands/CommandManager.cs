using System;
using System.Collections.Generic;

namespace FTM.Shared.Commands
{
    /// <summary>The kind of record a command changed.</summary>
    public enum CommandOwner
    {
        NoOwner,
        People,
        Relationship,
        Place,
        Media,
        Task,
        MasterSource,
        Repository,
        SourceCitation,
        Group
    }

    /// <summary>An undoable change, as the change log lists it.</summary>
    public abstract class Command
    {
        public string Description { get; protected internal set; }

        public CommandOwner Owner { get; protected internal set; }

        /// <summary>The ID of the changed record in the owner's table, or null.</summary>
        public int? ItemId { get; protected internal set; }

        public DateTime Date { get; protected internal set; } = DateTime.Now;

        public abstract void Undo();

        public abstract void Redo();
    }

    /// <summary>
    /// The undo and redo lists of the open tree. Make one for each opened tree and register it as a
    /// service: the newest one is Current, which command scopes are added to when they close.
    /// </summary>
    public class CommandManager
    {
        private readonly List<Command> _undo = new List<Command>();
        private readonly List<Command> _redo = new List<Command>();

        public CommandManager()
        {
            Current = this;
        }

        public static CommandManager Current { get; private set; }

        public event EventHandler Changed;

        /// <summary>Done commands, oldest first.</summary>
        public IReadOnlyList<Command> UndoCommands => _undo;

        /// <summary>Undone commands, oldest first (the last one is redone first).</summary>
        public IReadOnlyList<Command> RedoCommands => _redo;

        public void Add(Command command)
        {
            _undo.Add(command);
            _redo.Clear();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Undoes the last done command.</summary>
        public void Undo()
        {
            Move(_undo, _redo, command => command.Undo());
        }

        /// <summary>Redoes the last undone command.</summary>
        public void Redo()
        {
            Move(_redo, _undo, command => command.Redo());
        }

        public void Clear()
        {
            _undo.Clear();
            _redo.Clear();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void Move(List<Command> from, List<Command> to, Action<Command> action)
        {
            var command = from[from.Count - 1];
            action(command);
            from.RemoveAt(from.Count - 1);
            to.Add(command);
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
