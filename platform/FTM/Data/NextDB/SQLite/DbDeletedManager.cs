/*
 * Keeps a title for each deleted person, fact, source, repository, citation or media file in a
 * DeletedItem table, which is created on the first deletion recorded, and looks that title up
 * again by table and ID. Record must run while the row still exists, because it reads the row to
 * build the title. GetTitleFromDeletedItem reads back the newest title kept for an item.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using Newtonsoft.Json;
using TableID = FTM.Data.NextDB.NextDbUtil.TableID;

namespace FTM.Data.NextDB.SQLite
{
    /// <summary>
    /// The titles of the records deleted from the tree (table DeletedItem), so that the sync can name
    /// what it deletes: a person's name, a source's title, a repository's name, and for a fact, a
    /// citation or a media file its fields as JSON.
    /// </summary>
    internal sealed class DbDeletedManager : IDbDeletedManager
    {
        /// <summary>
        /// Maps the table names Record is given to the TableID stored with each title; rows of a
        /// table not listed here are never recorded.
        /// </summary>
        private static readonly Dictionary<string, TableID> Tables = new Dictionary<string, TableID>
        {
            { "Person", TableID.PERSON }, { "Fact", TableID.FACT }, { "MasterSource", TableID.SOURCE }, { "Repository", TableID.REPOSITORY },
            { "Citation", TableID.CITATION }, { "MediaFile", TableID.MEDIAOBJECT }
        };

        private readonly SQLiteDatabaseNext _db;

        public DbDeletedManager(SQLiteDatabaseNext db)
        {
            _db = db;
        }

        public string GetTitleFromDeletedItem(string id, TableID table)
        {
            // Only the part after the last colon is parsed, so "12:345" and "345" both look up
            // item 345. A null, empty or non-numeric ID gives null, and so does a tree with no
            // DeletedItem table yet.
            if (!int.TryParse(id?.Split(':').Last(), out int itemId) || !HasTable())
                return null;
            // Newest row first, so an item recorded more than once gives its latest title.
            return _db.Scalar("SELECT Title FROM DeletedItem WHERE TableID = @p0 AND ItemID = @p1 ORDER BY ID DESC LIMIT 1", (int)table, itemId) as string;
        }

        /// <summary>Keeps the title of a row about to be deleted (rows of other tables are not kept).</summary>
        internal void Record(string table, long id)
        {
            if (!Tables.TryGetValue(table, out TableID tableId))
                return;
            // Nothing is kept when the row cannot be read.
            var row = _db.ReadRow(table, id);
            if (row == null)
                return;
            string Text(string column) => row.TryGetValue(column, out object value) ? value as string : null;
            string title;
            switch (tableId)
            {
                case TableID.PERSON:
                    title = Text("FullName");
                    break;
                case TableID.SOURCE:
                    title = Text("Title");
                    break;
                case TableID.REPOSITORY:
                    title = Text("Name");
                    break;
                case TableID.FACT:
                    var type = (FactTypeID)Convert.ToInt32(row["FactTypeID"]);
                    var date = Date.Parse(Text("Date"), out _);
                    // The PlaceID key carries the place's name, looked up from Place, or null when
                    // the fact's PlaceID is NULL.
                    var place = row["PlaceID"] is DBNull ? null : _db.Scalar("SELECT Name FROM Place WHERE ID = @p0", row["PlaceID"]) as string;
                    // A parsed date becomes a yyyymmdd number: year 1902, month 3, day 7 gives
                    // 1902*10000 + 3*100 + 7 = 19020307. An unparsed date gives null.
                    title = JsonConvert.SerializeObject(new
                    {
                        FactTypeId = (int)type, FactTypeName = type.ToString(), Text = Text("Text"), PlaceID = place,
                        Date = date == null ? null : (date.Year * 10000 + date.Month * 100 + date.Day).ToString(CultureInfo.InvariantCulture)
                    });
                    break;
                case TableID.CITATION:
                    title = JsonConvert.SerializeObject(new { Page = Text("Page"), Text = (string)null });
                    break;
                // Only MediaFile rows reach here, because every other table in Tables has its own
                // case.
                default:
                    title = JsonConvert.SerializeObject(new { FileName = Text("FileName"), Caption = Text("Caption") });
                    break;
            }
            // The table is created here, on the first record, which is why the lookup checks that
            // it exists before querying it.
            _db.Scalar("CREATE TABLE IF NOT EXISTS DeletedItem (ID INTEGER PRIMARY KEY, TableID INTEGER NOT NULL, ItemID INTEGER NOT NULL, Title TEXT)");
            _db.Scalar("INSERT INTO DeletedItem (TableID, ItemID, Title) VALUES (@p0, @p1, @p2)", (int)tableId, id, title);
        }

        private bool HasTable()
        {
            return _db.Scalar("SELECT name FROM sqlite_master WHERE type = 'table' AND name = 'DeletedItem'") != null;
        }
    }
}
