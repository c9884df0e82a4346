/*
 * Reports whether the tree's SQLite store holds any sticky note: under the storage's lock, it
 * checks that the StickyNote table exists, then asks SQLite whether that table has a row.
 */
using System.Data.SQLite;
using FTM.Data.DB.SQLite;
using FTM.Data.DF.Utils;

namespace FTM.Data
{
    /// <summary>The sticky notes on the tree's records (table StickyNote, kept by trees that have notes).</summary>
    public sealed class StickyNoteManager
    {
        private readonly DataManager _data;

        internal StickyNoteManager(DataManager data)
        {
            _data = data;
        }

        public bool HasItems
        {
            get
            {
                var storage = (SQLiteStorageProviderNext)_data.NextDB.Storage;
                lock (storage.SyncRoot)
                {
                    // Trees without notes lack the table, and querying a missing table would raise
                    // an error.
                    if (!storage.Connection.IsTableExist("StickyNote", false))
                        return false;
                    // EXISTS gives 1 or 0, so an empty table yields false.
                    using (var command = new SQLiteCommand("SELECT EXISTS (SELECT 1 FROM StickyNote)", storage.Connection))
                        return System.Convert.ToInt64(command.ExecuteScalar()) == 1;
                }
            }
        }
    }
}
