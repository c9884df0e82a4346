using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Data.Commands;
using FTM.Shared.Commands;
using FTM.Data.NextDB;
using FTM.Data.NextDB.SQLite;
using MyFamily.Shared.Interfaces;
using TableID = FTM.Data.NextDB.NextDbUtil.TableID;

namespace FTM.Data
{
    /// <summary>
    /// The open tree as the program's views read and change it: live records over an open data
    /// provider. Disposing it leaves the provider open (its opener closes it).
    /// </summary>
    public class DataManager : IDataService, IDisposable
    {
        private readonly Func<IFtmDatabaseNext> _readerFactory;
        private readonly object _readerLock = new object();
        private IFtmDatabaseNext _reader;

        public DataManager(IFtmDatabaseNext nextDB)
            : this(nextDB, null)
        {
        }

        /// <summary>readerFactory makes a read-only provider of the same file for the counts, which views take on other threads.</summary>
        public DataManager(IFtmDatabaseNext nextDB, Func<IFtmDatabaseNext> readerFactory)
        {
            NextDB = nextDB;
            Db = (SQLiteDatabaseNext)nextDB;
            _readerFactory = readerFactory;
            Settings = new DataSettings(Db.Settings);
            People = new FtmPersonManager(this);
            Tasks = new TaskManager(this, null);
            Media = new MediaManager(this);
            Relationships = new Manager<RelationshipID, IRelationship>(this, "Relationship", id => (int)id, id => new RelationshipRecord(this, id));
            Places = new Manager<PlaceID, IPlace>(this, "Place", id => (int)id, id => new PlaceRecord(this, id));
            MasterSources = new Manager<SourceID, IMasterSource>(this, "MasterSource", id => (int)id, id => new MasterSourceRecord(this, id));
            Repositories = new Manager<RepositoryID, IRepository>(this, "Repository", id => (int)id, id => new RepositoryRecord(this, id));
            Citations = new Manager<SourceID, ICitation>(this, "Citation", id => (int)id, id => new CitationRecord(this, id));
            Facts = new Manager<FactID, IFact>(this, "Fact", id => (int)id, id => new FactRecord(this, id));
            Notes = new Manager<NoteID, INote>(this, "Note", id => (int)id, id => new NoteRecord(this, id));
            DynamicFilter = new DynamicFilterManager(this);
        }

        /// <summary>The tree's data provider; null once the tree is closed.</summary>
        public IFtmDatabaseNext NextDB { get; private set; }

        public DataSettings Settings { get; }

        public StickyNoteManager StickyNoteManager => new StickyNoteManager(this);

        public IObjectManager<PersonID, IPerson, PersonData> People { get; }

        public IObjectManager<TaskID, ITask, TaskData> Tasks { get; }

        public IObjectManager<MediaID, IMedia, MediaData> Media { get; }

        public IObjectManager<RelationshipID, IRelationship> Relationships { get; }

        public IObjectManager<PlaceID, IPlace> Places { get; }

        public IObjectManager<SourceID, IMasterSource> MasterSources { get; }

        public IObjectManager<RepositoryID, IRepository> Repositories { get; }

        public IObjectManager<SourceID, ICitation> Citations { get; }

        public IObjectManager<FactID, IFact> Facts { get; }

        public IObjectManager<NoteID, INote> Notes { get; }

        public IDynamicFilterManager DynamicFilter { get; }

        /// <summary>Setting it also sets the home person's name, sex and picture that tree summaries show.</summary>
        public PersonID HomePerson
        {
            get => Db.Settings.HomePerson;
            set
            {
                var person = (PersonRecord)People.Get(value);
                var settings = Db.Settings;
                settings.HomePerson = (int)value;
                settings.HomePersonName = person?.Name.Text;
                settings.HomePersonSex = person?.Sex ?? Sex.Unknown;
                settings.HomePersonPicture = person == null ? null : Db.DbMediaFileManager.Get(person.PreferredMediaFileId)?.Thumbnail;
            }
        }

        public PersonID CurrentPerson
        {
            get => Db.Settings.CurrentPerson;
            set => Db.Settings.CurrentPerson = (int)value;
        }

        public int MarriageCount => Reader.Int("SELECT count(*) FROM Relationship WHERE Status = @p0", RelationshipStatus.Marriage);

        public bool IsReadOnly => NextDB.Storage.IsReadOnly;

        public bool IsDisposed { get; private set; }

        public string FileName => NextDB.FileName;

        public string MediaDirectory => NextDB.MediaDirectory;

        internal SQLiteDatabaseNext Db { get; }

        /// <summary>The provider for the counts: the reader when there is one, else the tree's own.</summary>
        internal SQLiteDatabaseNext Reader
        {
            get
            {
                lock (_readerLock)
                {
                    if (_reader == null && _readerFactory != null && !IsDisposed)
                    {
                        _reader = _readerFactory();
                    }

                    return (SQLiteDatabaseNext)_reader ?? Db;
                }
            }
        }

        /// <summary>The changes the tree file keeps (done and not undone), newest first; none in a read-only file made before it kept them.</summary>
        public IList<Command> Changes => Db.Scalar("SELECT name FROM sqlite_master WHERE type = 'table' AND name = 'ChangeLog'") == null ? new List<Command>()
            : Db.Query("SELECT Date, Owner, ItemID, Description FROM ChangeLog ORDER BY ID DESC").Select(row => (Command)new LoggedChange(row)).ToList();

        public CategoryType GetCategoryTypeById(int id)
        {
            switch ((TableID)Db.Int("SELECT TableID FROM Tag WHERE ID = @p0", id))
            {
                case TableID.TASK:
                    return CategoryType.Task;
                case TableID.MEDIAOBJECT:
                    return CategoryType.Media;
                default:
                    return CategoryType.None;
            }
        }

        /// <summary>Closes the tree: this manager, then its data provider (and the storage that provider owns).</summary>
        public void Close()
        {
            Dispose();
            NextDB.Close();
            NextDB = null;
        }

        /// <summary>Lets go of the reader; the data provider stays open.</summary>
        public void Dispose()
        {
            lock (_readerLock)
            {
                IsDisposed = true;
                _reader?.Close();
                _reader = null;
            }
        }
    }

    /// <summary>The tree's own settings that the views use.</summary>
    public sealed class DataSettings : MyFamily.Shared.ITreeVaultSettings
    {
        private readonly DbSettingsManager _settings;

        internal DataSettings(DbSettingsManager settings)
        {
            _settings = settings;
        }

        /// <summary>Raised when a tree-backup setting changes.</summary>
        public event Action TreeVaultChanged;

        /// <summary>The date of the last backup, as the backup wrote it (empty: never).</summary>
        public string FileBackupDate
        {
            get => _settings["FileBackupDate"] ?? string.Empty;
            set => _settings["FileBackupDate"] = value;
        }

        /// <summary>The tree is a privatized copy (living people hidden): it is read-only for imports and merges.</summary>
        public bool FilePrivitized => _settings["FilePrivitized"] == "1";

        /// <summary>The name of whoever submits the tree's GEDCOM exports (their SUBM record); empty when none is set.</summary>
        public string SubmitterInfo
        {
            get => _settings["SubmitterInfo"] ?? string.Empty;
            set => _settings["SubmitterInfo"] = value;
        }

        /// <summary>The tree's GUID.</summary>
        public Guid ProjectID => Guid.TryParse(_settings.ProjectId, out var id) ? id : Guid.Empty;

        /// <summary>Whether the tree is backed up to the cloud on its own ("1" in the file; null: not chosen).</summary>
        public bool? TreeVaultAutoBackup
        {
            get => Flag("TreeVaultAutoBackup");
            set => SetFlag("TreeVaultAutoBackup", value);
        }

        /// <summary>Whether the tree's media go to the cloud with it (null: not chosen); including them starts their backup.</summary>
        public bool? TreeVaultIncludeMedia
        {
            get => Flag("TreeVaultIncludeMedia");
            set
            {
                if (value == true)
                {
                    _settings["TreeVaultMediaStartSyncing"] = "1";
                }

                SetFlag("TreeVaultIncludeMedia", value);
            }
        }

        public bool TreeVaultMediaStartSyncing => _settings["TreeVaultMediaStartSyncing"] == "1";

        public void ResetTreeVaultAutoBackup() => TreeVaultAutoBackup = null;

        private bool? Flag(string name) => _settings[name] is string value && value.Length > 0 ? value == "1" : (bool?)null;

        private void SetFlag(string name, bool? value)
        {
            _settings[name] = value == null ? string.Empty : value.Value ? "1" : "0";
            TreeVaultChanged?.Invoke();
        }
    }
}
