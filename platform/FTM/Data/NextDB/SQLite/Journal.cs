using System;
using System.Collections.Generic;
using FTM.Shared.Commands;

namespace FTM.Data.NextDB.SQLite
{
    /// <summary>
    /// The rows a command changes, each with its image before the command (null: the row was new). One
    /// journal records per thread at a time, from Begin to End; undoing puts the before-images back and
    /// keeps the after-images for redoing.
    /// </summary>
    internal sealed class Journal
    {
        [ThreadStatic]
        private static Journal _current;

        private readonly List<Entry> _entries = new List<Entry>();
        private readonly HashSet<(SQLiteDatabaseNext, string, long)> _recorded = new HashSet<(SQLiteDatabaseNext, string, long)>();

        internal bool IsEmpty => _entries.Count == 0;

        /// <summary>A new journal for this thread; null when one is already recording (the changes go there).</summary>
        internal static Journal Begin()
        {
            return _current == null ? _current = new Journal() : null;
        }

        internal void End()
        {
            if (_current == this)
            {
                _current = null;
            }
        }

        /// <summary>Called before a row is written (after, for a new row: existed false).</summary>
        internal static void Record(SQLiteDatabaseNext db, string table, long id, bool existed)
        {
            var journal = _current;
            if (journal != null && journal._recorded.Add((db, table, id)))
            {
                journal._entries.Add(new Entry { Db = db, Table = table, Id = id, Before = existed ? db.ReadRow(table, id) : null });
            }
        }

        /// <summary>Keeps what a recording command did in the tree file (table ChangeLog) among its changes, so undoing it drops the record.</summary>
        internal void Log(Command command)
        {
            _entries[0].Db.Insert("ChangeLog", ("Date", command.Date.ToString("o")), ("Owner", command.Owner), ("ItemID", command.ItemId), ("Description", command.Description));
        }

        internal void Undo()
        {
            Replay(true);
        }

        internal void Redo()
        {
            Replay(false);
        }

        private void Replay(bool undo)
        {
            var outer = _current;
            _current = null;
            try
            {
                for (var i = 0; i < _entries.Count; i++)
                {
                    var entry = _entries[undo ? _entries.Count - 1 - i : i];
                    if (undo)
                    {
                        entry.After = entry.Db.ReadRow(entry.Table, entry.Id);
                    }

                    entry.Db.WriteRow(entry.Table, entry.Id, undo ? entry.Before : entry.After);
                }
            }
            finally
            {
                _current = outer;
            }
        }

        private sealed class Entry
        {
            public SQLiteDatabaseNext Db;
            public string Table;
            public long Id;
            public Dictionary<string, object> Before;
            public Dictionary<string, object> After;
        }
    }
}
