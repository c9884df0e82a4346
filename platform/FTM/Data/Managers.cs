/*
 * Turns the rows of one tree table into live record objects and, for people, tasks and media,
 * creates and deletes those rows. Manager narrows the table with an optional SQL filter, maps each
 * row ID to a record through the record factory, and reads counts through Data.Reader but single
 * records and lists through Data.Db. Manager2 adds Create and Delete. Each Delete override first
 * saves the item's data, then removes or unlinks the rows that point at the item, then removes the
 * item's own row, and returns the saved data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using TableID = FTM.Data.NextDB.NextDbUtil.TableID;

namespace FTM.Data
{
    /// <summary>The records of one table (or of its rows that a filter keeps), as live objects.</summary>
    public class Manager<TId, T> : IObjectManager<TId, T>
        where T : class
    {
        /// <summary>
        /// Turns a typed ID into the integer row ID that the queries bind.
        /// </summary>
        private readonly Func<TId, int> _toInt;
        /// <summary>
        /// Builds a live record for a row ID; Get calls it only after the row has been found, and
        /// GetAll calls it for each row found.
        /// </summary>
        private readonly Func<int, T> _record;
        /// <summary>
        /// An SQL condition pasted into every query; "1" keeps every row.
        /// </summary>
        private readonly string _filter;
        private readonly object[] _filterArgs;

        /// <summary>filter is an SQL condition on the table with parameters @p0, @p1 ... for filterArgs.</summary>
        internal Manager(DataManager data, string table, Func<TId, int> toInt, Func<int, T> record, string filter = "1", params object[] filterArgs)
        {
            Data = data;
            Table = table;
            _toInt = toInt;
            _record = record;
            _filter = filter;
            _filterArgs = filterArgs;
        }

        /// <summary>
        /// Counts go through Reader, so a view can take them on another thread when a reader
        /// factory was given.
        /// </summary>
        public int Count => Data.Reader.Int($"SELECT count(*) FROM {Table} WHERE {_filter}", _filterArgs);

        internal DataManager Data { get; }

        internal string Table { get; }

        public T Get(TId id)
        {
            var row = _toInt(id);
            // The ID parameter is numbered after the filter's own. For example, a person's
            // TaskManager has two filter arguments, so the ID is bound as @p2. A row that the
            // filter excludes gives null, just as a missing row does.
            return Data.Db.Scalar($"SELECT ID FROM {Table} WHERE {_filter} AND ID = @p{_filterArgs.Length}", _filterArgs.Concat(new object[] { row }).ToArray()) == null
                ? null : _record(row);
        }

        public IList<T> GetAll()
        {
            // Convert.ToInt32 is needed because SQLite returns IDs as 64-bit integers.
            return Data.Db.Query($"SELECT ID FROM {Table} WHERE {_filter} ORDER BY ID", _filterArgs).Select(row => _record(Convert.ToInt32(row[0]))).ToList();
        }
    }

    /// <summary>A Manager whose records are also made and deleted from their data.</summary>
    public abstract class Manager2<TId, T, TData> : Manager<TId, T>, IObjectManager<TId, T, TData>
        where T : class
    {
        internal Manager2(DataManager data, string table, Func<TId, int> toInt, Func<int, T> record, string filter = "1", params object[] filterArgs)
            : base(data, table, toInt, record, filter, filterArgs)
        {
        }

        public abstract T Create(TData data);

        public abstract TData Delete(T item);

        /// <summary>Deletes the rows of a table that a query (of their IDs) gives.</summary>
        internal void DeleteRows(string table, string idQuery, params object[] args)
        {
            // The query's first column must be the row ID as a long; each row is then removed by
            // its own Delete call.
            foreach (var row in Data.Db.Query(idQuery, args))
            {
                Data.Db.Delete(table, (long)row[0]);
            }
        }
    }

    /// <summary>What a list of people is sorted by.</summary>
    public enum FtmPersonSortOrder
    {
        /// <summary>Surname, then given names.</summary>
        Name,

        /// <summary>The name as a PersonFormatInfo shows it.</summary>
        DisplayName,

        BirthDate
    }

    public sealed class FtmPersonManager : Manager2<PersonID, IPerson, PersonData>
    {
        internal FtmPersonManager(DataManager data)
            : base(data, "Person", id => (int)id, id => new PersonRecord(data, id))
        {
        }

        /// <summary>Everyone, sorted by order and then by thenBy, made on a worker thread.</summary>
        public Task<List<IPerson>> GetSortedBySortOrder(FtmPersonSortOrder order, FtmPersonSortOrder thenBy, PersonFormatInfo formatInfo)
        {
            return Task.Run(() =>
            {
                // Gets the ID, the name and the date text of the preferred Birth fact of each
                // person. A missing name or birth becomes an empty string, so every key can be
                // compared.
                var rows = Data.Db.Query("SELECT ID, Name, (SELECT Date FROM Fact WHERE LinkTableID = @p0 AND LinkID = Person.ID AND FactTypeID = @p1 AND Preferred = 1) FROM Person",
                    TableID.PERSON, FactTypeID.Birth).Select(row => (Person: (IPerson)new PersonRecord(Data, Convert.ToInt32(row[0])), Name: row[1] as string ?? string.Empty, Birth: row[2] as string ?? string.Empty)).ToList();
                // The Name key takes the text between the first two slashes as the surname. For
                // example, "John /Smith/" splits into "John ", "Smith" and "", which gives
                // "Smith,John". A name without slashes, such as "John", gives ",John".
                string Key((IPerson Person, string Name, string Birth) row, FtmPersonSortOrder by) =>
                    by == FtmPersonSortOrder.BirthDate ? row.Birth
                    : by == FtmPersonSortOrder.DisplayName ? row.Person.ToString(formatInfo)
                    : row.Name.Split('/').ElementAtOrDefault(1)?.Trim() + "," + row.Name.Split('/')[0].Trim();
                // Birth dates are compared as text, with the same case-insensitive comparer that
                // the other keys use.
                return rows.OrderBy(row => Key(row, order), StringComparer.CurrentCultureIgnoreCase).ThenBy(row => Key(row, thenBy), StringComparer.CurrentCultureIgnoreCase)
                    .Select(row => row.Person).ToList();
            });
        }

        /// <summary>A person with a preferred Name fact (when data has a name) and Gender fact.</summary>
        public override IPerson Create(PersonData data)
        {
            var db = Data.Db;
            var person = db.People.CreatePerson(0, Guid.Empty);
            // Sex is written as its numeric value ("D"), so it is never null and the person always
            // gets a Gender fact. The Name fact is made only when data.Name is not null.
            foreach (var (type, text) in new[] { (FactTypeID.Name, data.Name), (FactTypeID.Gender, data.Sex.ToString("D")) })
            {
                if (text != null)
                {
                    var fact = db.Facts.CreateFact(person, type);
                    fact.Text = text;
                    db.Facts.SaveObject(fact);
                    person.SetFactPreferred(fact);
                }
            }

            return Get(person.ID);
        }

        /// <summary>Deletes the person with the facts, tasks and child links, and takes the person out of the couples.</summary>
        public override PersonData Delete(IPerson item)
        {
            // The data is taken before any row goes, since the record cannot be read afterwards.
            var data = new PersonData { Name = item.Name.Text, Sex = item.Sex };
            var id = (int)item.ID;
            // Uses the person's own task manager, so each task's category links are deleted with
            // it.
            foreach (var task in item.Tasks.GetAll())
            {
                item.Tasks.Delete(task);
            }

            DeleteRows("Fact", "SELECT ID FROM Fact WHERE LinkTableID = @p0 AND LinkID = @p1", TableID.PERSON, id);
            DeleteRows("ChildRelationship", "SELECT ID FROM ChildRelationship WHERE PersonID = @p0", id);
            // Couples stay in the tree; only this person's side is emptied.
            foreach (var column in new[] { "Person1ID", "Person2ID" })
            {
                foreach (var row in Data.Db.Query($"SELECT ID FROM Relationship WHERE {column} = @p0", id))
                {
                    Data.Db.Update("Relationship", (long)row[0], (column, null));
                }
            }

            // The Person row is deleted last, after every row that points at it.
            Data.Db.Delete("Person", id);
            return data;
        }
    }

    /// <summary>The tasks of the tree, or of one person.</summary>
    public sealed class TaskManager : Manager2<TaskID, ITask, TaskData>
    {
        private readonly IPerson _owner;

        internal TaskManager(DataManager data, IPerson owner)
            : base(data, "Task", id => (int)id, id => new TaskRecord(data, id),
                owner == null ? "1" : "LinkTableID = @p0 AND LinkID = @p1", owner == null ? new object[0] : new object[] { TableID.PERSON, (int)owner.ID })
        {
            _owner = owner;
        }

        public override ITask Create(TaskData data)
        {
            // A task made by the tree-wide manager gets null link columns. It then matches the
            // tree-wide filter "1", but no person's filter. Dates are stored as text through
            // TaskRecord.ToText.
            var id = Data.Db.Insert("Task", ("LinkTableID", _owner == null ? (object)null : TableID.PERSON), ("LinkID", _owner == null ? (object)null : (int)_owner.ID),
                ("Text", data.Text), ("Priority", data.Priority), ("DueDate", TaskRecord.ToText(data.DueDate)), ("IsComplete", data.Complete),
                ("CreateDate", TaskRecord.ToText(DateTime.Now)));
            return Get((int)id);
        }

        /// <summary>Deletes the task and its category links.</summary>
        public override TaskData Delete(ITask item)
        {
            var data = new TaskData { Text = item.Text, Priority = item.Priority, DueDate = item.DueDate, Complete = item.IsComplete };
            // The join on Tag.TableID keeps only task categories, because the same LinkID number
            // could be the ID of a row in another table.
            DeleteRows("TagLink", "SELECT TagLink.ID FROM TagLink JOIN Tag ON Tag.ID = TagLink.TagID WHERE Tag.TableID = @p0 AND TagLink.LinkID = @p1",
                TableID.TASK, (int)item.ID);
            Data.Db.Delete("Task", (int)item.ID);
            return data;
        }
    }

    public sealed class MediaManager : Manager2<MediaID, IMedia, MediaData>
    {
        internal MediaManager(DataManager data)
            : base(data, "MediaFile", id => (int)id, id => new MediaRecord(data, id))
        {
        }

        public override IMedia Create(MediaData data)
        {
            return Get((int)Data.Db.Insert("MediaFile", ("FileName", data.Filename), ("Caption", data.Caption)));
        }

        /// <summary>Deletes the media record and its links (the file stays).</summary>
        public override MediaData Delete(IMedia item)
        {
            var id = (int)item.ID;
            // The caption is read from the table, not from the record.
            var data = new MediaData { Filename = item.Filename, Caption = Data.Db.Scalar("SELECT Caption FROM MediaFile WHERE ID = @p0", id) as string };
            DeleteRows("MediaLink", "SELECT ID FROM MediaLink WHERE MediaFileID = @p0", id);
            // People who show this media as their picture lose it, so no person points at a
            // deleted MediaFile row.
            foreach (var row in Data.Db.Query("SELECT ID FROM Person WHERE PreferredMediaFileID = @p0", id))
            {
                Data.Db.Update("Person", (long)row[0], ("PreferredMediaFileID", null));
            }

            Data.Db.Delete("MediaFile", id);
            return data;
        }
    }
}
