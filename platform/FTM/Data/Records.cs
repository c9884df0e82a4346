/*
 * Wraps rows of the tree file as the shared interfaces' person, task, relationship, place, media,
 * source, fact and note objects. A record holds only its DataManager, table and ID. Every property
 * runs a query through Data.Db when read, and Set runs an Update, so values match the file at that
 * moment, undone commands included. Related objects such as children, a task's owner, a photo or a
 * master source are looked up by ID on each access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MyFamily.Shared.Interfaces;
using TableID = FTM.Data.NextDB.NextDbUtil.TableID;

namespace FTM.Data
{
    /// <summary>A row of the open tree: each property reads or writes the file, so a record never goes stale (an undo included).</summary>
    internal abstract class Record
    {
        protected Record(DataManager data, string table, int id)
        {
            Data = data;
            Table = table;
            Id = id;
        }

        protected DataManager Data { get; }

        protected string Table { get; }

        protected int Id { get; }

        /// <summary>
        /// Type, DataManager and ID decide equality, so two wrappers of one row are equal;
        /// GetHashCode uses the ID alone, consistent with this.
        /// </summary>
        public override bool Equals(object obj) => obj is Record other && other.GetType() == GetType() && other.Data == Data && other.Id == Id;

        public override int GetHashCode() => Id;

        /// <summary>
        /// One query per call; a missing row or NULL gives null. Column and table go into the SQL
        /// text, and only the ID is a parameter.
        /// </summary>
        protected object Get(string column) => Data.Db.Scalar($"SELECT {column} FROM {Table} WHERE ID = @p0", Id);

        /// <summary>
        /// NULL or a missing row reads as 0.
        /// </summary>
        protected int GetInt(string column) => Convert.ToInt32(Get(column));

        /// <summary>
        /// Through Update, so each set is journaled for undo and stamps the tree's change.
        /// </summary>
        protected void Set(string column, object value) => Data.Db.Update(Table, Id, (column, value));

        /// <summary>formatProvider's ICustomFormatter formats the record when it has one.</summary>
        protected string Format(IFormatProvider formatProvider) =>
            (formatProvider?.GetFormat(typeof(ICustomFormatter)) as ICustomFormatter)?.Format(null, this, formatProvider) ?? ToString();
    }

    internal sealed class PersonRecord : Record, IPerson
    {
        public PersonRecord(DataManager data, int id)
            : base(data, "Person", id)
        {
        }

        public PersonID ID => Id;

        /// <summary>
        /// Two queries: Name holds the "Given /Surname/" text, and FullName the display form.
        /// </summary>
        public IPersonName Name => new StoredName(Get("Name") as string, Get("FullName") as string);

        public IEnumerable<IChild> GetChildren()
        {
            // Children of every couple the person belongs to, as either partner. A child linked to
            // two such couples appears once per couple.
            return Data.Db.Query("SELECT ChildRelationship.PersonID FROM ChildRelationship JOIN Relationship ON Relationship.ID = ChildRelationship.RelationshipID WHERE @p0 IN (Relationship.Person1ID, Relationship.Person2ID)", Id)
                .Select(row => new ChildLink(Data.People.Get(Convert.ToInt32(row[0])))).ToList();
        }

        public Sex Sex => (Sex)GetInt("Sex");

        /// <summary>
        /// A person without a preferred photo reads PreferredMediaFileID as 0, which is passed to
        /// Media.Get as it is.
        /// </summary>
        public IMedia Photo => Data.Media.Get(PreferredMediaFileId);

        /// <summary>Stored as "x,y,width,height".</summary>
        public Rectangle? PreferredMediaFileCrop
        {
            get
            {
                // "10,20,100,80" gives Rectangle(10, 20, 100, 80). Any other count of parts gives
                // null, and a part that is not a number throws FormatException.
                var parts = (Get("PreferredMediaFileCrop") as string)?.Split(',').Select(part => int.Parse(part, CultureInfo.InvariantCulture)).ToArray();
                return parts?.Length == 4 ? new Rectangle(parts[0], parts[1], parts[2], parts[3]) : (Rectangle?)null;
            }
        }

        public IObjectManager<TaskID, ITask, TaskData> Tasks => new TaskManager(Data, this);

        /// <summary>
        /// A new manager on each read; it keeps only the person's ID.
        /// </summary>
        public IPersonFactManager Facts => new PersonFactManager(Data, Id);

        internal int PreferredMediaFileId => GetInt("PreferredMediaFileID");

        /// <summary>The years of the preferred birth and death facts, e.g. "1900-1975"; empty when neither has one.</summary>
        private string LifeSpan
        {
            get
            {
                // Only preferred birth and death facts count. The first run of three or four
                // digits in each date is its year, so "12 Mar 1900" gives "1900".
                var years = Data.Db.Query("SELECT FactTypeID, Date FROM Fact WHERE LinkTableID = @p0 AND LinkID = @p1 AND Preferred = 1 AND FactTypeID IN (@p2, @p3)",
                        TableID.PERSON, Id, FactTypeID.Birth, FactTypeID.Death)
                    .ToDictionary(row => (FactTypeID)Convert.ToInt32(row[0]), row => Regex.Match(row[1] as string ?? string.Empty, @"\d{3,4}").Value);
                years.TryGetValue(FactTypeID.Birth, out var birth);
                years.TryGetValue(FactTypeID.Death, out var death);
                // Either year may be empty: birth only gives "1900-", death only "-1975".
                return string.IsNullOrEmpty(birth) && string.IsNullOrEmpty(death) ? string.Empty : birth + "-" + death;
            }
        }

        /// <summary>
        /// Only the format "ls" is special; any other gives the full name.
        /// </summary>
        public string ToString(string format) => format == "ls" ? LifeSpan : ToString();

        public string ToString(IFormatProvider formatProvider) => Format(formatProvider);

        /// <summary>
        /// A person with no FullName prints as empty.
        /// </summary>
        public override string ToString() => Get("FullName") as string ?? string.Empty;
    }

    /// <summary>A person's name: the text of the Name fact ("Given /Surname/") and its display form.</summary>
    internal sealed class StoredName : IPersonName
    {
        private readonly string _display;

        public StoredName(string text, string display)
        {
            // A null name is kept as empty, so the splits below never meet null.
            Text = text ?? string.Empty;
            _display = display ?? string.Empty;
        }

        public string Text { get; }

        /// <summary>
        /// "John /Smith/ Jr" splits into "John ", "Smith" and " Jr": family Smith, given John,
        /// suffix Jr. "John /Smith" has only two parts and so no family name.
        /// </summary>
        public string FamilyName => Text.Split('/').Length > 2 ? Text.Split('/')[1].Trim() : string.Empty;

        public string GivenName => Text.Split('/')[0].Trim();

        public string NameSuffix => Text.Split('/').Length > 2 ? Text.Split('/')[2].Trim() : string.Empty;

        /// <summary>
        /// Every format gives the display form.
        /// </summary>
        public string ToString(string format) => _display;

        public string ToString(IFormatProvider formatProvider) =>
            (formatProvider?.GetFormat(typeof(ICustomFormatter)) as ICustomFormatter)?.Format(null, this, formatProvider) ?? _display;

        public override string ToString() => _display;
    }

    internal sealed class TaskRecord : Record, ITask
    {
        public TaskRecord(DataManager data, int id)
            : base(data, "Task", id)
        {
        }

        public TaskID ID => Id;

        public string Text
        {
            get => Get("Text") as string ?? string.Empty;
            set => Set("Text", value);
        }

        public int Priority
        {
            get => GetInt("Priority");
            set => Set("Priority", value);
        }

        public DateTime? DueDate
        {
            get => ToDate(Get("DueDate"));
            // Stored as invariant "yyyy-MM-ddTHH:mm:ss" text, and null clears it. Reading parses
            // it back with the invariant culture.
            set => Set("DueDate", ToText(value));
        }

        public bool IsComplete
        {
            get => GetInt("IsComplete") != 0;
            // The bool goes in as 1 or 0 through the database's parameter binding, and any
            // non-zero value reads back as true.
            set => Set("IsComplete", value);
        }

        /// <summary>
        /// MinValue when no creation date is stored.
        /// </summary>
        public DateTime CreateDate => ToDate(Get("CreateDate")) ?? DateTime.MinValue;

        /// <summary>The person or place the task is about, or null for a general task.</summary>
        public object Owner
        {
            get
            {
                // LinkTableID decides which table LinkID points into; any other table gives null.
                var id = GetInt("LinkID");
                switch ((TableID)GetInt("LinkTableID"))
                {
                    case TableID.PERSON:
                        return Data.People.Get(id);
                    case TableID.PLACE:
                        return Data.Places.Get(id);
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// A live view over TagLink rows; each call on it queries the file.
        /// </summary>
        public ICollection<string> Categories => new TaskCategories(Data, Id);

        /// <summary>Nothing to do: the categories are read from the file each time.</summary>
        public void ResetCategoryCache()
        {
        }

        public override string ToString() => Text;

        internal static string ToText(DateTime? date) => date?.ToString("s", CultureInfo.InvariantCulture);

        private static DateTime? ToDate(object text) => text is string s ? DateTime.Parse(s, CultureInfo.InvariantCulture) : (DateTime?)null;
    }

    /// <summary>The category names of a task: tags of the Task table linked to it.</summary>
    internal sealed class TaskCategories : ICollection<string>
    {
        private readonly DataManager _data;
        private readonly int _taskId;

        public TaskCategories(DataManager data, int taskId)
        {
            _data = data;
            _taskId = taskId;
        }

        public int Count => Links().Count;

        public bool IsReadOnly => false;

        public void Add(string item)
        {
            // Adding a name the task already has does nothing, so Add never links one name twice.
            if (Contains(item))
            {
                return;
            }

            // Reuses the task tag of that name or creates one. Scalar's boxed ID and Insert's long
            // both bind as the TagID parameter.
            var tag = _data.Db.Scalar("SELECT ID FROM Tag WHERE TableID = @p0 AND Name = @p1", TableID.TASK, item)
                ?? _data.Db.Insert("Tag", ("TableID", TableID.TASK), ("Name", item));
            _data.Db.Insert("TagLink", ("TagID", tag), ("LinkID", _taskId));
        }

        public bool Remove(string item)
        {
            // Removes every link with that exact (ordinal) name and returns whether any existed.
            // Tag rows are kept.
            var links = Links().Where(link => (string)link[1] == item).ToList();
            links.ForEach(link => _data.Db.Delete("TagLink", (long)link[0]));
            return links.Count > 0;
        }

        public void Clear()
        {
            // Deletes only this task's links; the tags remain for other tasks.
            Links().ForEach(link => _data.Db.Delete("TagLink", (long)link[0]));
        }

        public bool Contains(string item) => this.Any(name => name == item);

        public void CopyTo(string[] array, int arrayIndex) => Links().Select(link => (string)link[1]).ToList().CopyTo(array, arrayIndex);

        /// <summary>
        /// Enumerates a list read up front, so adding or removing during enumeration does not
        /// disturb it.
        /// </summary>
        public IEnumerator<string> GetEnumerator() => Links().Select(link => (string)link[1]).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>(TagLink.ID, Tag.Name) of each category, by name.</summary>
        private List<object[]> Links() => _data.Db.Query(
            "SELECT TagLink.ID, Tag.Name FROM TagLink JOIN Tag ON Tag.ID = TagLink.TagID WHERE Tag.TableID = @p0 AND TagLink.LinkID = @p1 ORDER BY Tag.Name",
            TableID.TASK, _taskId);
    }

    internal sealed class RelationshipRecord : Record, IRelationship
    {
        public RelationshipRecord(DataManager data, int id)
            : base(data, "Relationship", id)
        {
        }

        public RelationshipID ID => Id;

        /// <summary>
        /// Each partner is looked up again from Person1ID or Person2ID at every access.
        /// </summary>
        public IPerson Primary => Data.People.Get(GetInt("Person1ID"));

        public IPerson Secondary => Data.People.Get(GetInt("Person2ID"));

        public RelationshipStatus Status => (RelationshipStatus)GetInt("Status");

        /// <summary>The tree keeps no nature of a couple: a couple is by birth.</summary>
        public RelationshipNature Nature => RelationshipNature.Birth;

        /// <summary>
        /// A null partner is left out, giving "A &amp; B" or just "A".
        /// </summary>
        public override string ToString() => string.Join(" & ", new[] { Primary, Secondary }.Where(person => person != null));
    }

    internal sealed class PlaceRecord : Record, IPlace
    {
        public PlaceRecord(DataManager data, int id)
            : base(data, "Place", id)
        {
        }

        public PlaceID ID => Id;

        public string Name => Get("Name") as string ?? string.Empty;

        public override string ToString() => Name;
    }

    internal sealed class MediaRecord : Record, IMedia
    {
        public MediaRecord(DataManager data, int id)
            : base(data, "MediaFile", id)
        {
        }

        public MediaID ID => Id;

        public string Filename
        {
            get => Get("FileName") as string ?? string.Empty;
            set => Set("FileName", value);
        }

        /// <summary>
        /// Null, not empty, when unset, so ToString can fall back to the file name.
        /// </summary>
        public string Caption => Get("Caption") as string;

        public Image Thumbnail
        {
            get
            {
                try
                {
                    // new Bitmap throws ArgumentException for bytes that are not an image. The
                    // stream is left to the Bitmap, which needs it open while the image lives.
                    return Get("Thumbnail") is byte[] bytes ? new Bitmap(new MemoryStream(bytes)) : null;
                }
                catch (ArgumentException)
                {
                    return null; // not a picture
                }
            }
        }

        /// <summary>
        /// With no caption, "C:\Photos\a.jpg" prints as "a.jpg".
        /// </summary>
        public override string ToString() => Get("Caption") as string ?? Path.GetFileName(Filename);
    }

    internal sealed class MasterSourceRecord : Record, IMasterSource
    {
        public MasterSourceRecord(DataManager data, int id)
            : base(data, "MasterSource", id)
        {
        }

        public SourceID ID => Id;

        public string Title => Get("Title") as string ?? string.Empty;

        public override string ToString() => Title;
    }

    internal sealed class RepositoryRecord : Record, IRepository
    {
        public RepositoryRecord(DataManager data, int id)
            : base(data, "Repository", id)
        {
        }

        public RepositoryID ID => Id;

        public string Name => Get("Name") as string ?? string.Empty;

        public override string ToString() => Name;
    }

    internal sealed class CitationRecord : Record, ICitation
    {
        public CitationRecord(DataManager data, int id)
            : base(data, "Citation", id)
        {
        }

        public SourceID ID => Id;

        public IMasterSource MasterSource => Data.MasterSources.Get(GetInt("MasterSourceID"));

        public string Page => Get("Page") as string ?? string.Empty;

        /// <summary>
        /// "Census 1900, p. 4" with a page, only the title without one. A null master source with a
        /// page gives ", p. 4".
        /// </summary>
        public override string ToString() => string.IsNullOrEmpty(Page) ? MasterSource?.Title ?? string.Empty : MasterSource?.Title + ", " + Page;

        public string ToString(string format) => ToString();
    }

    internal sealed class FactRecord : Record, IFact, IText
    {
        public FactRecord(DataManager data, int id)
            : base(data, "Fact", id)
        {
        }

        public FactID ID => Id;

        public FactTypeID FactType => (FactTypeID)GetInt("FactTypeID");

        public string Text => Get("Text") as string ?? string.Empty;

        /// <summary>
        /// The date text as stored; null when unset.
        /// </summary>
        public string Date => Get("Date") as string;

        /// <summary>A fact of a couple is shared by both partners.</summary>
        public IFactType Type => new MyFamily.Shared.FactType(FactType, GetInt("LinkTableID") == (int)TableID.RELATIONSHIP);

        public override string ToString() => Text;
    }

    internal sealed class NoteRecord : Record, INote
    {
        public NoteRecord(DataManager data, int id)
            : base(data, "Note", id)
        {
        }

        public NoteID ID => Id;

        public string Text
        {
            get => Get("Text") as string ?? string.Empty;
            set => Set("Text", value);
        }

        public override string ToString() => Text;
    }

    /// <summary>A child of a person; the tree keeps no nature of a child's link: the child is by birth.</summary>
    internal sealed class ChildLink : IChild, IChildRelationship
    {
        public ChildLink(IPerson person)
        {
            Person = person;
        }

        public IPerson Person { get; }

        /// <summary>
        /// Both parent links are this same object, so each reads as by birth.
        /// </summary>
        public IChildRelationship RelationshipWithFather => this;

        public IChildRelationship RelationshipWithMother => this;

        public RelationshipNature Nature => RelationshipNature.Birth;
    }
}
