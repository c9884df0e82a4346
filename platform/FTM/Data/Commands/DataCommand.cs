using FTM.Shared.Commands;
using System;
using System.Globalization;
using FTM.Data.NextDB.SQLite;

namespace FTM.Data.Commands
{
    /// <summary>
    /// A command scope: the rows written through the data layer on this thread, from its creation to its
    /// Dispose, are journaled with their images from before; if any were, the command is kept in the tree
    /// file's change log and added to CommandManager.Current, and undoing it puts them back (and drops it
    /// from the log). A scope opened inside another one adds its changes to the outer one.
    /// </summary>
    public abstract class DataCommand : Command, IDisposable
    {
        private readonly Journal _journal = Journal.Begin();
        private bool _open = true;

        /// <summary>What the command does, e.g. "Add task"; the description adds the record it was done to.</summary>
        protected abstract string Action { get; }

        public void Dispose()
        {
            if (!_open || _journal == null)
            {
                return;
            }

            _open = false;
            if (!_journal.IsEmpty)
            {
                _journal.Log(this);
            }

            _journal.End();
            if (!_journal.IsEmpty)
            {
                CommandManager.Current?.Add(this);
            }
        }

        public override void Undo()
        {
            _journal.Undo();
        }

        public override void Redo()
        {
            _journal.Redo();
        }

        internal void Describe(CommandOwner owner, int? itemId, string subject)
        {
            Owner = owner;
            ItemId = itemId;
            Description = string.IsNullOrEmpty(subject) ? Action : Action + ": " + subject;
        }
    }

    /// <summary>A change that the tree file keeps (a row of its ChangeLog, see Journal.Log), as the change log lists it; it is not on an undo list.</summary>
    public sealed class LoggedChange : Command
    {
        internal LoggedChange(object[] row)
        {
            Date = DateTime.Parse((string)row[0], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            Owner = (CommandOwner)Convert.ToInt32(row[1]);
            ItemId = row[2] == null ? (int?)null : Convert.ToInt32(row[2]);
            Description = (string)row[3];
        }

        public override void Undo()
        {
            throw new NotSupportedException();
        }

        public override void Redo()
        {
            throw new NotSupportedException();
        }
    }
}
