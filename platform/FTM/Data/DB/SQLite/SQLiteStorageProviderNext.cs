/*
 * Keeps one SQLite connection, either to a tree file or to an in-memory database that
 * ForceSaveFromMemory2File later copies into the file, and lends it to DatabaseManager through
 * Connection and SyncRoot. Create and Open each close any current connection first, so a provider
 * never holds two. Close, Delete and a failed Create end with no connection. IsOpen only says
 * whether a connection is held, while _inMemory tells a memory tree from a file tree until it is
 * saved. CopyTo, built on SQLite's online backup, serves both the save to file and BackupTo.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using FTM.Data.DF.Utils;
using FTM.Data.NextDB;

namespace FTM.Data.DB.SQLite
{
    /// <summary>A tree file in SQLite, or a new tree held in memory until it is saved to its file.</summary>
    public class SQLiteStorageProviderNext : IFtmFileDatabase
    {
        /// <summary>
        /// Null while closed, and Connection throws then, so callers must Open or Create first.
        /// </summary>
        private SQLiteConnection _connection;
        /// <summary>
        /// Set only by Create with useMemoryDatabase, and cleared by Close or by a finished save to
        /// file.
        /// </summary>
        private bool _inMemory;

        public SQLiteStorageProviderNext(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>
        /// Used by BackupTo to wrap an already open copy, so the new provider starts open.
        /// </summary>
        private SQLiteStorageProviderNext(string fileName, SQLiteConnection connection)
            : this(fileName)
        {
            _connection = connection;
        }

        public string FileName { get; }

        public bool IsOpen => _connection != null;

        public bool IsReadOnly { get; private set; }

        /// <summary>Locked around every use of the connection.</summary>
        internal object SyncRoot { get; } = new object();

        internal SQLiteConnection Connection => _connection ?? throw new InvalidOperationException("The tree " + FileName + " is not open.");

        public bool Create()
        {
            return Create(false, true, true, true, false);
        }

        public bool Create(bool forceupdate, bool createPersonView, bool createAncestorView, bool createRelativeView, bool useMemoryDatabase)
        {
            // An existing file is kept and false returned unless forceupdate is set, in which case
            // the file is deleted before anything is made.
            Close();
            if (File.Exists(FileName))
            {
                if (!forceupdate)
                {
                    return false;
                }

                File.Delete(FileName);
            }

            try
            {
                // ":memory:" makes a database that lives only on this connection until it is
                // copied out.
                _connection = ConnectionGenerator.Open(useMemoryDatabase ? ":memory:" : FileName, false);
                _inMemory = useMemoryDatabase;
                IsReadOnly = false;
                using (var transaction = _connection.BeginTransaction())
                {
                    // A memory tree gets no indexes here; IndexTables adds them later.
                    // Schema.Tables already holds the ChangeLog table and the default Setting
                    // rows.
                    Execute(Schema.Tables + (useMemoryDatabase ? string.Empty : Schema.Indexes)
                        + (createPersonView ? Schema.PersonView : string.Empty)
                        + (createAncestorView ? Schema.AncestorView : string.Empty)
                        + (createRelativeView ? Schema.RelativeView : string.Empty));
                    DbProviderFactory.Default.FileDescriptor.Write(_connection);
                    using (var command = new SQLiteCommand("INSERT INTO Setting (Name, StringValue) VALUES ('ProjectId', @id)", _connection))
                    {
                        command.Parameters.AddWithValue("@id", Guid.NewGuid().ToString());
                        command.ExecuteNonQuery();
                    }

                    // The schema, file descriptor and ProjectId commit together; if anything
                    // throws first, disposing the transaction rolls them back.
                    transaction.Commit();
                }

                return true;
            }
            catch (SQLiteException e)
            {
                // On a SQLite error, the half-made file is closed and deleted before the error is
                // rethrown as FtmDbException.
                Delete();
                throw new FtmDbException("Cannot create the tree file " + FileName + ".", e);
            }
        }

        public bool Open(bool exclusive)
        {
            Close();
            if (!File.Exists(FileName))
            {
                return false;
            }

            // The read-only file attribute decides the mode. Such a file opens read-only and is
            // not given the ChangeLog table.
            var readOnly = (File.GetAttributes(FileName) & FileAttributes.ReadOnly) != 0;
            SQLiteConnection connection = null;
            try
            {
                connection = ConnectionGenerator.Open(FileName, readOnly);
                // A file without the tree's descriptor is not a tree, so it is closed and false
                // returned, just as for a missing file.
                if (FileDescriptor.Read(connection) == null)
                {
                    connection.Dispose();
                    return false;
                }

                if (!readOnly)
                {
                    // Schema.ChangeLog uses IF NOT EXISTS, so this changes nothing on a tree that
                    // already has the table.
                    using (var command = new SQLiteCommand(Schema.ChangeLog, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }

                if (exclusive)
                {
                    // In exclusive locking mode, SQLite holds the file locks it takes until the
                    // connection closes.
                    using (var command = new SQLiteCommand("PRAGMA locking_mode = EXCLUSIVE", connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (SQLiteException)
            {
                // Any SQLite failure while opening counts as not opened: the connection is dropped
                // and false returned.
                connection?.Dispose();
                return false;
            }

            // The fields are set only after every step succeeded, so a failed Open leaves the
            // provider closed, since Close ran first.
            _connection = connection;
            IsReadOnly = readOnly;
            return true;
        }

        /// <summary>Opens the tree read-only; throws when it is missing or not a tree.</summary>
        internal void OpenReadOnly(bool immutable)
        {
            // Unlike Open, this throws instead of returning false when the file is not a tree.
            var connection = immutable ? ConnectionGenerator.OpenImmutable(FileName) : ConnectionGenerator.Open(FileName, true);
            if (FileDescriptor.Read(connection) == null)
            {
                connection.Dispose();
                throw new InvalidDataException(FileName + " is not a tree file.");
            }

            _connection = connection;
            IsReadOnly = true;
        }

        public void Close()
        {
            // Taken so that no DatabaseManager command is running on the connection while it is
            // disposed.
            lock (SyncRoot)
            {
                _connection?.Dispose();
                _connection = null;
                _inMemory = false;
            }
        }

        public void Delete()
        {
            Close();
            if (File.Exists(FileName))
            {
                File.Delete(FileName);
            }
        }

        public bool ForceSaveFromMemory2File(Func<int, bool> progress)
        {
            lock (SyncRoot)
            {
                // A file tree has nothing to save, so the result is true when it is open and false
                // when it is closed.
                if (!_inMemory)
                {
                    return IsOpen;
                }

                // The copy replaces any file at FileName. If progress stops it, the memory tree
                // stays open and _inMemory stays true.
                var file = CopyTo(FileName, progress);
                if (file == null)
                {
                    return false;
                }

                // From here the provider works on the file, and the memory database goes away with
                // its connection.
                _connection.Dispose();
                _connection = file;
                _inMemory = false;
                return true;
            }
        }

        public void IndexTables()
        {
            lock (SyncRoot)
            {
                Execute(Schema.Indexes);
            }
        }

        public DatabaseManager IDatabaseManager()
        {
            return new DatabaseManager(this);
        }

        public IList<string> CheckIntegrity(bool extended)
        {
            var problems = new List<string>();
            lock (SyncRoot)
            {
                using (var command = new SQLiteCommand(extended ? "PRAGMA integrity_check" : "PRAGMA quick_check", Connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        problems.Add(reader.GetString(0));
                    }
                }
            }

            // SQLite reports a sound file as a single row "ok"; removing it leaves an empty list.
            problems.Remove("ok");
            return problems;
        }

        public void Compact(bool rebuildIndexes)
        {
            lock (SyncRoot)
            {
                // REINDEX rebuilds every index before VACUUM rewrites the file without its free
                // pages.
                Execute((rebuildIndexes ? "REINDEX; " : string.Empty) + "VACUUM");
            }
        }

        /// <summary>Copies the tree to a new file and returns that copy, open; null (and no file) when progress stopped it.</summary>
        internal IFtmFileDatabase BackupTo(string fileName, Func<int, bool> progress)
        {
            lock (SyncRoot)
            {
                var copy = CopyTo(fileName, progress);
                // The copy is a file database, so the returned provider is open, writable and not
                // in memory.
                return copy == null ? null : new SQLiteStorageProviderNext(fileName, copy);
            }
        }

        private SQLiteConnection CopyTo(string fileName, Func<int, bool> progress)
        {
            // Any file already at the target is deleted, so the backup writes into an empty
            // database.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            var file = ConnectionGenerator.Open(fileName, false);
            var stopped = false;
            int pageCount;
            // The page count sets the step size to about a hundredth of the pages, at least 1. For
            // example, 250 pages are copied 2 at a time, giving roughly 1% steps.
            using (var command = new SQLiteCommand("PRAGMA page_count", Connection))
            {
                pageCount = Convert.ToInt32(command.ExecuteScalar());
            }

            Connection.BackupDatabase(file, "main", "main", Math.Max(1, pageCount / 100),
                (source, sourceName, destination, destinationName, pages, remaining, total, retry) =>
                {
                    // Percent done comes from the pages left: total 250 and remaining 50 give
                    // 200*100/250 = 80. The long product keeps large page counts from overflowing,
                    // and total 0 counts as 100. A false answer from progress stops the backup.
                    stopped = progress != null && !progress(total == 0 ? 100 : (int)((total - remaining) * 100L / total));
                    return !stopped;
                }, 0);
            // When stopped, the partial copy is closed and deleted, and null tells the caller.
            if (!stopped)
            {
                return file;
            }

            file.Dispose();
            File.Delete(fileName);
            return null;
        }

        private void Execute(string sql)
        {
            // The whole script, several statements separated by semicolons, runs as one command;
            // Connection throws if the tree is not open.
            using (var command = new SQLiteCommand(sql, Connection))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
