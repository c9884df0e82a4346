/*
 * Implements the tree's table managers over SQLiteDatabaseNext, running each manager's SQL at
 * once: every Create inserts a row and every Save or SaveObject updates one immediately. Row
 * objects such as DbPerson, DbFact and DbRelationship are built from a query row by column
 * position and are snapshots. Changes to their settable properties reach the file only through
 * their manager's SaveObject. DbPersonManager.Apply, called by both DbPerson.SetFactPreferred and
 * DbFactManager.SaveObject, copies a person's preferred Name or Gender fact into the Person row
 * and into the home person settings. Settings are kept as text in the Setting table, with numbers
 * written in invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FTM.Data.DB;
using FTM.Data.NextDB.Managers;
using MyFamily.Shared.Interfaces;
using TableID = FTM.Data.NextDB.NextDbUtil.TableID;

namespace FTM.Data.NextDB.SQLite
{
    /// <summary>
    /// Also serves as the sync version manager, keeping the version in the same Setting table as
    /// the other settings.
    /// </summary>
    internal sealed class DbSettingsManager : IDbSettingsManager, ISyncVersionManager
    {
        private readonly SQLiteDatabaseNext _db;

        public DbSettingsManager(SQLiteDatabaseNext db)
        {
            _db = db;
        }

        /// <summary>A setting's text, null when there is none.</summary>
        internal string this[string name]
        {
            get => _db.Scalar("SELECT StringValue FROM Setting WHERE Name = @p0", name) as string;
            // Inserts a row for a new name. For an existing name it rereads the text and updates
            // only when the text differs, so setting the same value again writes nothing.
            set
            {
                var id = _db.Scalar("SELECT ID FROM Setting WHERE Name = @p0", name);
                if (id == null)
                {
                    _db.Insert("Setting", ("Name", name), ("StringValue", value));
                }
                else if (this[name] != value)
                {
                    _db.Update("Setting", Convert.ToInt64(id), ("StringValue", value));
                }
            }
        }

        /// <summary>
        /// Holds no state; its Commit does nothing because each setting here is written as soon as
        /// it is set.
        /// </summary>
        public DbSettingsProvider SettingsProvider { get; } = new DbSettingsProvider();

        public int Version
        {
            // A missing or non-numeric setting reads as 0 (see GetInt).
            get => GetInt("SyncVersion");
            set => this["SyncVersion"] = value.ToString(CultureInfo.InvariantCulture);
        }

        public int HomePerson
        {
            get => GetInt("HomePerson");
            set => this["HomePerson"] = value.ToString(CultureInfo.InvariantCulture);
        }

        public string HomePersonName
        {
            get => this["HomePersonName"] ?? string.Empty;
            set => this["HomePersonName"] = value ?? string.Empty;
        }

        public Sex HomePersonSex
        {
            // Stored as the Sex name; a missing or unparsable text reads as Sex.Unknown.
            get => Enum.TryParse(this["HomePersonSex"], out Sex sex) ? sex : Sex.Unknown;
            set => this["HomePersonSex"] = value.ToString();
        }

        public byte[] HomePersonPicture
        {
            // Null is stored as an empty string, and an empty or missing setting reads back as
            // null, so null round-trips; any other bytes round-trip through base64.
            get => string.IsNullOrEmpty(this["HomePersonPicture"]) ? null : Convert.FromBase64String(this["HomePersonPicture"]);
            set => this["HomePersonPicture"] = value == null ? string.Empty : Convert.ToBase64String(value);
        }

        public int CurrentPerson
        {
            get => GetInt("CurrentPerson");
            set => this["CurrentPerson"] = value.ToString(CultureInfo.InvariantCulture);
        }

        public string ProjectId
        {
            get => this["ProjectId"];
            set => this["ProjectId"] = value;
        }

        public string TasksFilteredCategoriesList
        {
            get => this["TasksFilteredCategoriesList"];
            set => this["TasksFilteredCategoriesList"] = value;
        }

        public string RenameToFileName
        {
            get => this["RenameToFileName"];
            set => this["RenameToFileName"] = value;
        }

        public string AncestryTempTree
        {
            get => this["AncestryTempTree"];
            set => this["AncestryTempTree"] = value;
        }

        private int GetInt(string name)
        {
            // Parsed in invariant culture to match the setters, so "42" gives 42, while null, ""
            // or "abc" give 0.
            return int.TryParse(this[name], NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }
    }

    /// <summary>
    /// A Person row read at one moment. Sex and NameFactId change only through
    /// DbPersonManager.Apply; the preferred media, relationship and child relationship are written
    /// by Save.
    /// </summary>
    internal sealed class DbPerson : IDbPerson
    {
        private readonly SQLiteDatabaseNext _db;
        private int _relationshipId;
        private int _childRelationshipId;

        /// <summary>
        /// The column order must match the SELECT in DbPersonManager.Get.
        /// </summary>
        public DbPerson(SQLiteDatabaseNext db, object[] row)
        {
            _db = db;
            ID = Convert.ToInt32(row[0]);
            Sex = Convert.ToString(row[1], CultureInfo.InvariantCulture);
            NameFactId = Convert.ToInt32(row[2]);
            PreferredMediaFileId = Convert.ToInt32(row[3]);
            _relationshipId = Convert.ToInt32(row[4]);
            _childRelationshipId = Convert.ToInt32(row[5]);
        }

        public int ID { get; }

        public string Sex { get; internal set; }

        public int NameFactId { get; internal set; }

        public int PreferredMediaFileId { get; set; }

        public IDbRelationship PreferredRelationship
        {
            // Looked up from the stored ID on each read. Setting it only changes the ID in memory
            // (null stores 0) until Save.
            get => _db.Relationships.Get(_relationshipId);
            set => _relationshipId = value?.ID ?? 0;
        }

        public IDbChildRelationship PreferredChildRelationship
        {
            // Cast to the SQLite manager because only it offers Get by ID.
            get => ((DbChildRelationshipManager)_db.DbChildRelationshipManager).Get(_childRelationshipId);
            set => _childRelationshipId = value?.ID ?? 0;
        }

        /// <summary>
        /// Keeps one preferred fact per type per person. Example: person 5 has Name facts 10
        /// (preferred) and 11; SetFactPreferred(fact 11) clears Preferred on 10 and sets it on 11,
        /// then Apply makes 11 the person's NameFactID and name. The fact must come from
        /// DbFactManager, since it is cast to DbFact.
        /// </summary>
        public void SetFactPreferred(IDbFact fact)
        {
            var dbFact = (DbFact)fact;
            foreach (var row in _db.Query("SELECT ID FROM Fact WHERE LinkTableID = @p0 AND LinkID = @p1 AND FactTypeID = @p2 AND Preferred = 1 AND ID <> @p3",
                TableID.PERSON, ID, dbFact.FactTypeID, dbFact.ID))
            {
                // The unboxing cast expects the ID to be a boxed long.
                _db.Update("Fact", (long)row[0], ("Preferred", 0));
            }

            dbFact.Preferred = true;
            _db.Update("Fact", dbFact.ID, ("Preferred", 1));
            // Runs after the flag is set, so the person's name or sex follows the newly preferred
            // fact; other fact types change nothing here.
            _db.People.Apply(dbFact, this);
        }

        public void Save()
        {
            _db.People.SaveObject(this);
        }

        internal void SaveTo(SQLiteDatabaseNext db)
        {
            // Writes only these three columns; Name, FullName, Sex and NameFactID are written by
            // Apply.
            db.Update("Person", ID, ("PreferredMediaFileID", PreferredMediaFileId), ("PreferredRelationshipID", _relationshipId),
                ("PreferredChildRelationshipID", _childRelationshipId));
        }
    }

    internal sealed class DbPersonManager : IDbPersonManager
    {
        private readonly SQLiteDatabaseNext _db;

        public DbPersonManager(SQLiteDatabaseNext db)
        {
            _db = db;
        }

        public IDbPerson CreatePerson(int id, Guid guid)
        {
            // Guid.Empty is replaced by a new GUID. An id of 0 or less leaves ID out of the
            // insert, so SQLite assigns the next one.
            var values = new List<(string, object)> { ("PersonGUID", (guid == Guid.Empty ? Guid.NewGuid() : guid).ToString()) };
            if (id > 0)
            {
                values.Add(("ID", id));
            }

            // Rereads the new row, so the returned person carries the stored column values.
            return Get((int)_db.Insert("Person", values.ToArray()));
        }

        public IDbPerson Get(int id)
        {
            // The column order here is the order DbPerson's constructor reads.
            var row = _db.Query("SELECT ID, Sex, NameFactID, PreferredMediaFileID, PreferredRelationshipID, PreferredChildRelationshipID FROM Person WHERE ID = @p0", id)
                .FirstOrDefault();
            return row == null ? null : new DbPerson(_db, row);
        }

        public void SaveObject(IDbPerson person)
        {
            ((DbPerson)person).SaveTo(_db);
        }

        /// <summary>A person's preferred Name or Gender fact gives the person's name or sex (and the home person's settings).</summary>
        internal void Apply(DbFact fact, DbPerson person)
        {
            if (fact.FactTypeID == FactTypeID.Name)
            {
                // Slashes become spaces and runs of spaces collapse, so "John /Smith/" gives a
                // FullName of "John Smith", while Name keeps the text as written.
                var fullName = string.Join(" ", (fact.Text ?? string.Empty).Replace("/", " ").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                _db.Update("Person", fact.LinkId, ("NameFactID", fact.ID), ("Name", fact.Text), ("FullName", fullName));
                // person is null when called from DbFactManager.SaveObject, which holds no
                // in-memory person; then only the row changes.
                if (person != null)
                {
                    person.NameFactId = fact.ID;
                }

                // Keeps the home person's stored name in step with the person's preferred name.
                if (_db.Settings.HomePerson == fact.LinkId)
                {
                    _db.Settings.HomePersonName = fact.Text;
                }
            }
            else if (fact.FactTypeID == FactTypeID.Gender)
            {
                // Matches a Sex name in any letter case; anything else, null included, becomes
                // Sex.Unknown.
                var sex = Enum.TryParse(fact.Text, true, out Sex value) ? value : Sex.Unknown;
                _db.Update("Person", fact.LinkId, ("Sex", sex));
                if (person != null)
                {
                    // The in-memory person holds the enum's number as text, while the home person
                    // setting holds its name.
                    person.Sex = ((int)sex).ToString(CultureInfo.InvariantCulture);
                }

                if (_db.Settings.HomePerson == fact.LinkId)
                {
                    _db.Settings.HomePersonSex = sex;
                }
            }
        }
    }

    /// <summary>
    /// A Fact row read at one moment; its column order must match DbFactManager.Get. LinkTableId
    /// and LinkId name the person or couple the fact belongs to.
    /// </summary>
    internal sealed class DbFact : IDbFact
    {
        public DbFact(object[] row)
        {
            ID = Convert.ToInt32(row[0]);
            LinkTableId = (TableID)Convert.ToInt32(row[1]);
            LinkId = Convert.ToInt32(row[2]);
            FactTypeID = (FactTypeID)Convert.ToInt32(row[3]);
            Text = (string)row[4];
            Date = (string)row[5];
            PlaceId = Convert.ToInt32(row[6]);
            Preferred = Convert.ToBoolean(row[7]);
        }

        public int ID { get; }

        public FactTypeID FactTypeID { get; }

        public string Text { get; set; }

        public string Date { get; set; }

        public int PlaceId { get; set; }

        internal TableID LinkTableId { get; }

        internal int LinkId { get; }

        internal bool Preferred { get; set; }
    }

    internal sealed class DbFactManager : IDbFactManager
    {
        private readonly SQLiteDatabaseNext _db;

        public DbFactManager(SQLiteDatabaseNext db)
        {
            _db = db;
        }

        public IDbFact Get(int id)
        {
            var row = _db.Query("SELECT ID, LinkTableID, LinkID, FactTypeID, Text, Date, PlaceID, Preferred FROM Fact WHERE ID = @p0", id).FirstOrDefault();
            return row == null ? null : new DbFact(row);
        }

        public IDbFact CreateFact(IDbPerson person, FactTypeID factType)
        {
            // Only the link and type are inserted, so the new fact is not preferred; Get rereads
            // it with its stored column values.
            return Get((int)_db.Insert("Fact", ("LinkTableID", TableID.PERSON), ("LinkID", person.ID), ("FactTypeID", factType)));
        }

        public IDbFact CreateFact(IDbRelationship relationship, FactTypeID factType)
        {
            return Get((int)_db.Insert("Fact", ("LinkTableID", TableID.RELATIONSHIP), ("LinkID", relationship.ID), ("FactTypeID", factType)));
        }

        public void SaveObject(IDbFact fact)
        {
            var dbFact = (DbFact)fact;
            // A PlaceId of 0 is stored as NULL.
            _db.Update("Fact", fact.ID, ("Text", fact.Text), ("Date", fact.Date), ("PlaceID", fact.PlaceId == 0 ? (object)null : fact.PlaceId));
            // Only a preferred fact of a person is copied into the Person row, so editing a
            // couple's fact or a non-preferred name leaves every person as it was.
            if (dbFact.Preferred && dbFact.LinkTableId == TableID.PERSON)
            {
                _db.People.Apply(dbFact, null);
            }
        }
    }

    internal sealed class DbRelationship : IDbRelationship
    {
        private readonly SQLiteDatabaseNext _db;

        public DbRelationship(SQLiteDatabaseNext db, object[] row)
        {
            _db = db;
            ID = Convert.ToInt32(row[0]);
            Person1Id = Convert.ToInt32(row[1]);
            Person2Id = Convert.ToInt32(row[2]);
            Status = Convert.ToInt32(row[3]);
        }

        public int ID { get; }

        public int Person1Id { get; }

        public int Person2Id { get; }

        public int Status { get; set; }

        public IDbChildRelationship CreateChildRelationship(IDbPerson child)
        {
            var id = _db.Insert("ChildRelationship", ("RelationshipID", ID), ("PersonID", child.ID));
            // Built from the values just inserted, without rereading the row.
            return new DbChildRelationship((int)id, ID, child.ID);
        }
    }

    internal sealed class DbRelationshipManager : IDbRelationshipManager
    {
        private readonly SQLiteDatabaseNext _db;

        public DbRelationshipManager(SQLiteDatabaseNext db)
        {
            _db = db;
        }

        public IDbRelationship CreateRelationship(IDbPerson person1, IDbPerson person2)
        {
            // A null partner stores NULL in its column.
            return Get((int)_db.Insert("Relationship", ("Person1ID", person1?.ID), ("Person2ID", person2?.ID)));
        }

        public IDbRelationship Get(int id)
        {
            var row = _db.Query("SELECT ID, Person1ID, Person2ID, Status FROM Relationship WHERE ID = @p0", id).FirstOrDefault();
            return row == null ? null : new DbRelationship(_db, row);
        }

        public void SaveObject(IDbRelationship relationship)
        {
            // Only Status is written; the partners are set once, when the couple is created.
            _db.Update("Relationship", relationship.ID, ("Status", relationship.Status));
        }
    }

    internal sealed class DbChildRelationship : IDbChildRelationship
    {
        public DbChildRelationship(int id, int relationshipId, int personId)
        {
            ID = id;
            RelationshipId = relationshipId;
            PersonId = personId;
        }

        public int ID { get; }

        public int RelationshipId { get; }

        public int PersonId { get; }
    }

    internal sealed class DbChildRelationshipManager : IDbChildRelationshipManager
    {
        private readonly SQLiteDatabaseNext _db;

        public DbChildRelationshipManager(SQLiteDatabaseNext db)
        {
            _db = db;
        }

        public IDbChildRelationship Get(int id)
        {
            var row = _db.Query("SELECT ID, RelationshipID, PersonID FROM ChildRelationship WHERE ID = @p0", id).FirstOrDefault();
            return row == null ? null : new DbChildRelationship(Convert.ToInt32(row[0]), Convert.ToInt32(row[1]), Convert.ToInt32(row[2]));
        }

        public void SaveObject(IDbChildRelationship childRelationship)
        {
            // Rewrites both links of the row from the object's values.
            _db.Update("ChildRelationship", childRelationship.ID, ("RelationshipID", childRelationship.RelationshipId), ("PersonID", childRelationship.PersonId));
        }
    }

    /// <summary>
    /// One row type serves places and tags, since both carry just an ID and a name.
    /// </summary>
    internal sealed class DbNamedRow : IDbPlace, IDbTag
    {
        public DbNamedRow(int id, string name)
        {
            ID = id;
            Name = name;
        }

        public int ID { get; }

        public string Name { get; }
    }

    internal sealed class DbPlaceManager : IDbPlaceManager
    {
        private readonly SQLiteDatabaseNext _db;

        public DbPlaceManager(SQLiteDatabaseNext db)
        {
            _db = db;
        }

        public IDbPlace GetOrCreate(string name)
        {
            var id = _db.Scalar("SELECT ID FROM Place WHERE Name = @p0", name);
            // Looks up by exact name and inserts only when no row matches; the returned object
            // carries the name that was asked for.
            return new DbNamedRow(id == null ? (int)_db.Insert("Place", ("Name", name)) : Convert.ToInt32(id), name);
        }
    }

    internal sealed class DbMediaFile : IDbMediaFile
    {
        public DbMediaFile(object[] row)
        {
            ID = Convert.ToInt32(row[0]);
            FileName = (string)row[1];
            Thumbnail = (byte[])row[2];
            Caption = (string)row[3];
        }

        public int ID { get; }

        public string FileName { get; }

        public string Caption { get; }

        public byte[] Thumbnail { get; }
    }

    internal sealed class DbMediaFileManager : IDbMediaFileManager
    {
        private readonly SQLiteDatabaseNext _db;

        public DbMediaFileManager(SQLiteDatabaseNext db)
        {
            _db = db;
        }

        public int MediaCount => _db.Int("SELECT count(*) FROM MediaFile");

        public IDbMediaFile Get(int id)
        {
            var row = _db.Query("SELECT ID, FileName, Thumbnail, Caption FROM MediaFile WHERE ID = @p0", id).FirstOrDefault();
            return row == null ? null : new DbMediaFile(row);
        }

        public int CreateMediaFile(string fileName, string caption)
        {
            return (int)_db.Insert("MediaFile", ("FileName", fileName), ("Caption", caption));
        }

        public void LinkMediaFile(int mediaFileId, TableID linkTable, int linkId)
        {
            _db.Insert("MediaLink", ("MediaFileID", mediaFileId), ("LinkTableID", linkTable), ("LinkID", linkId));
        }
    }

    internal sealed class DbSourceManager : IDbSourceManager
    {
        private readonly SQLiteDatabaseNext _db;

        public DbSourceManager(SQLiteDatabaseNext db)
        {
            _db = db;
        }

        public int CreateRepository(string name)
        {
            return (int)_db.Insert("Repository", ("Name", name));
        }

        public int CreateMasterSource(string title, int repositoryId)
        {
            // A repositoryId of 0 is stored as NULL, meaning no repository.
            return (int)_db.Insert("MasterSource", ("Title", title), ("RepositoryID", repositoryId == 0 ? (object)null : repositoryId));
        }

        public int CreateCitation(int masterSourceId, string page, TableID linkTable, int linkId)
        {
            // Two inserts, first the citation and then its link to the cited record; the
            // citation's ID is returned.
            var id = (int)_db.Insert("Citation", ("MasterSourceID", masterSourceId), ("Page", page));
            _db.Insert("CitationLink", ("CitationID", id), ("LinkTableID", linkTable), ("LinkID", linkId));
            return id;
        }
    }

    internal sealed class DbNoteManager : IDbNoteManager
    {
        private readonly SQLiteDatabaseNext _db;

        public DbNoteManager(SQLiteDatabaseNext db)
        {
            _db = db;
        }

        public int CreateNote(TableID linkTable, int linkId, string text)
        {
            return (int)_db.Insert("Note", ("LinkTableID", linkTable), ("LinkID", linkId), ("Text", text));
        }
    }

    internal sealed class DbTagManager : IDbTagManager
    {
        private readonly SQLiteDatabaseNext _db;

        public DbTagManager(SQLiteDatabaseNext db)
        {
            _db = db;
        }

        public IEnumerable<IDbTag> GetUniqueNameSortedTagsForTable(int tableId)
        {
            // GROUP BY collapses duplicate names to their lowest ID. Tags (4, Smith), (9, Smith)
            // and (6, Adams) give (6, Adams) then (4, Smith). ToList runs the query now.
            return _db.Query("SELECT min(ID), Name FROM Tag WHERE TableID = @p0 GROUP BY Name ORDER BY Name", tableId)
                .Select(row => new DbNamedRow(Convert.ToInt32(row[0]), (string)row[1])).ToList();
        }

        public void AddTag(int tableId, string name)
        {
            // Adding a name the table already has does nothing, so repeated calls leave one tag.
            if (_db.Scalar("SELECT ID FROM Tag WHERE TableID = @p0 AND Name = @p1", tableId, name) == null)
            {
                _db.Insert("Tag", ("TableID", tableId), ("Name", name));
            }
        }

        public void DeleteTag(int tableId, string name)
        {
            // Every tag of that name in the table is removed, each one after its TagLink rows, so
            // no link is left pointing at a deleted tag.
            foreach (var tag in _db.Query("SELECT ID FROM Tag WHERE TableID = @p0 AND Name = @p1", tableId, name))
            {
                foreach (var link in _db.Query("SELECT ID FROM TagLink WHERE TagID = @p0", tag[0]))
                {
                    _db.Delete("TagLink", (long)link[0]);
                }

                _db.Delete("Tag", (long)tag[0]);
            }
        }
    }
}
