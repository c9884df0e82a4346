/*
 * Serves the tree's rows through one SQLite connection. Every command runs under the storage's
 * SyncRoot lock, so the thumbnail thread and callers never interleave. Insert, Update and Delete
 * show the row to the writing thread's Journal: Update and Delete before the write, Insert after
 * it, once its ID is known. Each then stamps DataVersion and DataChanged through Changed. ReadRow
 * and WriteRow give the Journal whole-row images for undo and redo, and WriteRow stamps nothing.
 * Transactions do not nest: while one is open, BeginTransaction hands out scopes that neither
 * commit nor roll back.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using FTM.Data.DB;
using FTM.Data.DB.SQLite;
using FTM.Data.DF.Utils;
using FTM.Data.NextDB.Managers;

namespace FTM.Data.NextDB.SQLite
{
    /// <summary>
    /// The data provider of a SQLite tree. Every row is written through Insert, Update or Delete, which
    /// show the change to the command journal of the writing thread (see Journal).
    /// </summary>
    internal sealed class SQLiteDatabaseNext : IFtmDatabaseNext
    {
        private readonly SQLiteStorageProviderNext _storage;
        /// <summary>
        /// When true, Close also closes the storage; otherwise the storage outlives this provider.
        /// </summary>
        private readonly bool _ownsStorage;
        /// <summary>
        /// Starts set, letting the thumbnail thread run. SuspendUpdateOperations resets it, so the
        /// thread blocks before its next file, and Close sets it again.
        /// </summary>
        private readonly ManualResetEventSlim _updatesAllowed = new ManualResetEventSlim(true);
        /// <summary>
        /// The open outer transaction, or null; read and changed only under SyncRoot.
        /// </summary>
        private SQLiteTransaction _transaction;
        /// <summary>
        /// Receives failures of the thumbnail thread; while null, they are dropped.
        /// </summary>
        private IExceptionNotifyee _exceptionNotifyee;

        internal SQLiteDatabaseNext(SQLiteStorageProviderNext storage, bool ownsStorage)
        {
            _storage = storage;
            _ownsStorage = ownsStorage;
            Settings = new DbSettingsManager(this);
            People = new DbPersonManager(this);
            Facts = new DbFactManager(this);
            Relationships = new DbRelationshipManager(this);
            DbChildRelationshipManager = new DbChildRelationshipManager(this);
            DbPlaceManager = new DbPlaceManager(this);
            DbMediaFileManager = new DbMediaFileManager(this);
            DbTagManager = new DbTagManager(this);
            DbSourceManager = new DbSourceManager(this);
            DbNoteManager = new DbNoteManager(this);
            _deleted = new DbDeletedManager(this);
        }

        private readonly DbDeletedManager _deleted;

        public IDbDeletedManager DbDeletedManager => _deleted;

        public IFtmFileDatabase Storage => _storage;

        public DF.DataObjectProvider.Journal.ITreeVaultJournalProvider TreeVaultJournalJournalProvider => new TreeVaultJournalProvider(this);

        public string FileName => _storage.FileName;

        public bool IsOpen => _storage.IsOpen;

        public string MediaDirectory => StorageProvider.GetMediaDirectory(FileName);

        public IDbSettingsManager DbSettingsManager => Settings;

        public IDbPersonManager DbPersonManager => People;

        public IDbFactManager DbFactManager => Facts;

        public IDbRelationshipManager DbRelationshipManager => Relationships;

        public IDbChildRelationshipManager DbChildRelationshipManager { get; }

        public IDbPlaceManager DbPlaceManager { get; }

        public IDbMediaFileManager DbMediaFileManager { get; }

        public IDbTagManager DbTagManager { get; }

        public IDbSourceManager DbSourceManager { get; }

        public IDbNoteManager DbNoteManager { get; }

        internal DbSettingsManager Settings { get; }

        internal DbPersonManager People { get; }

        internal DbFactManager Facts { get; }

        internal DbRelationshipManager Relationships { get; }

        /// <summary>
        /// While a transaction is open, the returned scope has no provider and its Commit and
        /// Dispose do nothing. Only the first caller's Commit or Dispose decides the whole work.
        /// </summary>
        public IDQTransaction BeginTransaction(bool immediate = false)
        {
            lock (_storage.SyncRoot)
            {
                if (_transaction != null)
                {
                    return new Transaction(null);
                }

                // The SQLite library's argument is deferredLock. Passing !immediate makes a
                // default call deferred, taking the write lock at its first write, while immediate
                // true locks at once.
                _transaction = _storage.Connection.BeginTransaction(!immediate);
                return new Transaction(this);
            }
        }

        /// <summary>
        /// Nothing to save: each write reaches the file as it is made, or when the open
        /// transaction's Commit ends it.
        /// </summary>
        public void SaveAllChanges()
        {
        }

        public IFtmFileDatabase FullBackupTo(string fileName, Func<int, bool> progress)
        {
            return _storage.BackupTo(fileName, progress);
        }

        public IMediaConsolidator CreateMediaConsolidator()
        {
            return new MediaConsolidator(this);
        }

        /// <summary>
        /// Lists the media without thumbnails on the caller's thread, then makes the thumbnails on
        /// one background thread. A file that is not a picture stays without a thumbnail and is
        /// tried again at the next call.
        /// </summary>
        public void GenerateAllMediaThumbnailsThreaded()
        {
            var media = Query("SELECT ID, FileName FROM MediaFile WHERE Thumbnail IS NULL AND FileName IS NOT NULL");
            if (media.Count == 0)
            {
                return;
            }

            var mediaDirectory = MediaDirectory;
            new Thread(() =>
            {
                foreach (var row in media)
                {
                    // Blocks while updates are suspended. The check comes before each file, so a
                    // thumbnail already being made is still written.
                    _updatesAllowed.Wait();
                    // Path.Combine returns the stored name itself when it is absolute, so names
                    // relative to the media folder and absolute names are both found.
                    var thumbnail = MakeThumbnail(Path.Combine(mediaDirectory, (string)row[1]));
                    try
                    {
                        if (thumbnail != null)
                        {
                            // Journal is per thread and this thread never begins one, so thumbnail
                            // writes belong to no command's undo. They still stamp DataVersion and
                            // DataChanged.
                            Update("MediaFile", (long)row[0], ("Thumbnail", thumbnail));
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        return; // the tree was closed
                    }
                    catch (Exception e)
                    {
                        // Any other failure is reported, and the loop goes on with the next file.
                        _exceptionNotifyee?.Notify(e);
                    }
                }
            }) { IsBackground = true, Name = "Media thumbnails" }.Start();
        }

        public IExceptionNotifyee GetExceptionNotifyee() => _exceptionNotifyee;

        public void SetExceptionNotifyee(IExceptionNotifyee notifyee)
        {
            _exceptionNotifyee = notifyee;
        }

        /// <summary>None: this tree's saved lists are read when asked for, nothing follows each change.</summary>
        public IDbDynamicFilterManager DbDynamicFilterManager => null;

        public ISyncVersionManager SyncVersionManager => Settings;

        /// <summary>The tree is a privatized copy (living people hidden), which is not synced.</summary>
        public bool IsPrivitized => Settings["Privatized"] == "True";

        /// <summary>The sync version at the latest write to the tree's records (the Setting DataVersion): below the sync version when nothing changed since the last sync.</summary>
        public long GetLatestVersion() => Convert.ToInt64(Scalar("SELECT StringValue FROM Setting WHERE Name = 'DataVersion'") ?? 0);

        /// <summary>When a record of the tree was last written (UTC; MinValue: never).</summary>
        public DateTime GetLatestChange() => Scalar("SELECT StringValue FROM Setting WHERE Name = 'DataChanged'") is string date
            ? DateTime.Parse(date, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind) : DateTime.MinValue;

        /// <summary>Stamps a write to a record (settings and the change log are not records) with the sync version for GetLatestVersion, and its time for GetLatestChange.</summary>
        private void Changed(string table)
        {
            if (table == "Setting" || table == "ChangeLog")
                return;
            // Two upserts. Each UPDATE changes an existing setting, and `WHERE changes() = 0` lets
            // the INSERT add it only when that UPDATE touched no row. DataVersion takes the
            // SyncVersion current at this write, or '0' when unset. DataChanged takes the UTC time
            // in round-trip format, which GetLatestChange parses back. This runs inside the
            // caller's lock.
            using (var command = Command("UPDATE Setting SET StringValue = IFNULL((SELECT StringValue FROM Setting WHERE Name = 'SyncVersion'), '0') WHERE Name = 'DataVersion'; "
                + "INSERT INTO Setting (Name, StringValue) SELECT 'DataVersion', IFNULL((SELECT StringValue FROM Setting WHERE Name = 'SyncVersion'), '0') WHERE changes() = 0; "
                + "UPDATE Setting SET StringValue = @p0 WHERE Name = 'DataChanged'; "
                + "INSERT INTO Setting (Name, StringValue) SELECT 'DataChanged', @p0 WHERE changes() = 0", new object[] { DateTime.UtcNow.ToString("o") }))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Holds only the thumbnail thread, at its next file; writes from other threads go on.
        /// </summary>
        public void SuspendUpdateOperations()
        {
            _updatesAllowed.Reset();
        }

        public void ResumeUpdateOperations()
        {
            _updatesAllowed.Set();
        }

        /// <summary>
        /// Disposing an uncommitted SQLiteTransaction rolls it back, so writes still pending in an
        /// open transaction are lost on Close.
        /// </summary>
        public void Close()
        {
            lock (_storage.SyncRoot)
            {
                _transaction?.Dispose();
                _transaction = null;
                if (_ownsStorage)
                {
                    _storage.Close();
                }
            }

            // Set after the lock, so a thumbnail thread held by a suspension is not left blocked.
            _updatesAllowed.Set();
        }

        /// <summary>
        /// First column of the first row. SQL NULL and an empty result both come back as null.
        /// </summary>
        internal object Scalar(string sql, params object[] args)
        {
            lock (_storage.SyncRoot)
            {
                using (var command = Command(sql, args))
                {
                    var value = command.ExecuteScalar();
                    return value is DBNull ? null : value;
                }
            }
        }

        internal int Int(string sql, params object[] args)
        {
            // Convert.ToInt32 reads null as 0. SQLite integers arrive as long, and a value past
            // int range throws OverflowException.
            return Convert.ToInt32(Scalar(sql, args));
        }

        /// <summary>The rows of a query, their NULLs as null.</summary>
        internal List<object[]> Query(string sql, params object[] args)
        {
            lock (_storage.SyncRoot)
            {
                using (var command = Command(sql, args))
                using (var reader = command.ExecuteReader())
                {
                    // Every row is read into the list before the reader and lock are released.
                    // Callers may therefore write while walking the result, as MediaConsolidator
                    // does.
                    var rows = new List<object[]>();
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(Array.ConvertAll(row, value => value is DBNull ? null : value));
                    }

                    return rows;
                }
            }
        }

        internal long Insert(string table, params (string Column, object Value)[] values)
        {
            lock (_storage.SyncRoot)
            {
                // Columns and @p placeholders follow the order of values. For example, ("Name",
                // n), ("Text", t) on Note gives INSERT INTO Note (Name, Text) VALUES (@p0, @p1).
                // With no values, the table's defaults fill the row.
                var sql = values.Length == 0 ? $"INSERT INTO {table} DEFAULT VALUES"
                    : $"INSERT INTO {table} ({string.Join(", ", values.Select(v => v.Column))}) VALUES ({string.Join(", ", values.Select((v, i) => "@p" + i))})";
                using (var command = Command(sql, values.Select(v => v.Value).ToArray()))
                {
                    command.ExecuteNonQuery();
                }

                // LastInsertRowId belongs to the connection; the lock keeps another insert from
                // changing it before it is read.
                var id = _storage.Connection.LastInsertRowId;
                // Recorded after the write with no before-image, so undoing deletes the new row.
                Journal.Record(this, table, id, false);
                Changed(table);
                return id;
            }
        }

        internal void Update(string table, long id, params (string Column, object Value)[] values)
        {
            lock (_storage.SyncRoot)
            {
                // Taken before the UPDATE so the before-image is the old row. An ID with no row is
                // still journaled (before-image null) and still stamps the change.
                Journal.Record(this, table, id, true);
                // The ID is the last parameter: two values give SET A = @p0, B = @p1 WHERE ID =
                // @p2.
                var sql = $"UPDATE {table} SET {string.Join(", ", values.Select((v, i) => v.Column + " = @p" + i))} WHERE ID = @p{values.Length}";
                using (var command = Command(sql, values.Select(v => v.Value).Concat(new object[] { id }).ToArray()))
                {
                    command.ExecuteNonQuery();
                }

                Changed(table);
            }
        }

        internal void Delete(string table, long id)
        {
            lock (_storage.SyncRoot)
            {
                // Must precede the DELETE, while the row can still be read for its before-image.
                Journal.Record(this, table, id, true);
                // The deleted-rows manager is told before the row goes.
                _deleted.Record(table, id);
                using (var command = Command($"DELETE FROM {table} WHERE ID = @p0", new object[] { id }))
                {
                    command.ExecuteNonQuery();
                }

                Changed(table);
            }
        }

        /// <summary>A whole row by column name, or null when there is no such row.</summary>
        internal Dictionary<string, object> ReadRow(string table, long id)
        {
            lock (_storage.SyncRoot)
            {
                using (var command = Command($"SELECT * FROM {table} WHERE ID = @p0", new object[] { id }))
                using (var reader = command.ExecuteReader())
                {
                    // Values come as the reader gives them, DBNull included (unlike Query).
                    // WriteRow binds them back unchanged.
                    return reader.Read() ? Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, reader.GetValue) : null;
                }
            }
        }

        /// <summary>Puts a row back as ReadRow gave it (null: no row), out of any journal.</summary>
        internal void WriteRow(string table, long id, Dictionary<string, object> row)
        {
            lock (_storage.SyncRoot)
            {
                // Writes directly, so nothing is journaled or stamped. SELECT * includes ID, so
                // INSERT OR REPLACE restores a deleted row under its old ID or overwrites the
                // current one. A dictionary's Keys and Values enumerate in the same order, so each
                // @pN matches its column.
                var sql = row == null ? $"DELETE FROM {table} WHERE ID = @p0"
                    : $"INSERT OR REPLACE INTO {table} ({string.Join(", ", row.Keys)}) VALUES ({string.Join(", ", row.Keys.Select((k, i) => "@p" + i))})";
                using (var command = Command(sql, row == null ? new object[] { id } : row.Values.ToArray()))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        private SQLiteCommand Command(string sql, object[] args)
        {
            var command = new SQLiteCommand(sql, _storage.Connection);
            for (var i = 0; i < args.Length; i++)
            {
                // A bool is stored as 1 or 0, an enum (such as a TableID) as its int value, and
                // null as DBNull so it binds as SQL NULL.
                var value = args[i] is bool flag ? (flag ? 1 : 0) : args[i] is Enum e ? Convert.ToInt32(e) : args[i];
                command.Parameters.AddWithValue("@p" + i, value ?? DBNull.Value);
            }

            return command;
        }

        /// <summary>A thumbnail of at most 96 pixels a side, as PNG bytes; null when the file is not a picture.</summary>
        private static byte[] MakeThumbnail(string fileName)
        {
            // Any failure to load or scale, such as a missing file or one that is not a picture,
            // gives null.
            try
            {
                using (var image = Image.FromFile(fileName))
                {
                    // Scales the larger side to 96 and never enlarges. 400×300 gives scale 0.24
                    // and 96×72; 50×40 stays 50×40. A 1000×5 strip gives 96×0, and Math.Max lifts
                    // the 0 to 1.
                    var scale = Math.Min(1.0, 96.0 / Math.Max(image.Width, image.Height));
                    using (var thumbnail = new Bitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale))))
                    using (var stream = new MemoryStream())
                    {
                        thumbnail.Save(stream, ImageFormat.Png);
                        return stream.ToArray();
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>An outer transaction, or (db null) a scope joined to the open one.</summary>
        private sealed class Transaction : IDQTransaction
        {
            /// <summary>
            /// Null for a joined scope, and set to null once ended, so a second Commit or Dispose
            /// does nothing.
            /// </summary>
            private SQLiteDatabaseNext _db;

            public Transaction(SQLiteDatabaseNext db)
            {
                _db = db;
            }

            public void Commit()
            {
                End(true);
            }

            public void Dispose()
            {
                End(false);
            }

            private void End(bool commit)
            {
                if (_db == null)
                {
                    return;
                }

                // Commit followed by Dispose ends the transaction with its writes kept. Dispose
                // alone rolls it back. The ?. skips both when Close has already ended the
                // transaction.
                lock (_db._storage.SyncRoot)
                {
                    if (commit)
                    {
                        _db._transaction?.Commit();
                    }

                    _db._transaction?.Dispose();
                    _db._transaction = null;
                }

                _db = null;
            }
        }
    }
}
