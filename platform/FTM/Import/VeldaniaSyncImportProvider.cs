using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FTM.Data.DB;
using FTM.Data.NextDB;
using FTM.Services;
using FTM.Shared;
using FTM.Sync.Data;
using Date = MyFamily.Shared.Date;
using FTM.Sync.Shared;
using FTM.Sync.Shared.API3;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using Sync.ATM3.JSON;
using TableID = FTM.Data.NextDB.NextDbUtil.TableID;

namespace FTM.Import
{
    /// <summary>
    /// Writes a downloaded online tree into a new tree: repositories, sources, media, people with their names,
    /// sex and facts (with their citations and media links), and families with their children. It keeps which
    /// local record each online one became and, once done, gives them to the sync manager as the tree's mappings,
    /// so the new tree is linked to the online one. Media files are queued for download (MediaToDownload).
    /// </summary>
    public class VeldaniaSyncImportProvider : ImportProvider
    {
        /// <summary>
        /// Case-insensitive map from GEDCOM-style fact tags to local fact types. A type not listed
        /// here becomes FactTypeID.Event, and SaveFact keeps its tag in the fact's text.
        /// </summary>
        private static readonly Dictionary<string, FactTypeID> FactTypes = new Dictionary<string, FactTypeID>(StringComparer.OrdinalIgnoreCase)
        {
            ["BIRT"] = FactTypeID.Birth, ["DEAT"] = FactTypeID.Death, ["BURI"] = FactTypeID.Burial,
            ["CHR"] = FactTypeID.Christening, ["BAPM"] = FactTypeID.Baptism, ["CREM"] = FactTypeID.Cremation,
            ["RESI"] = FactTypeID.Residence, ["OCCU"] = FactTypeID.Occupation, ["EDUC"] = FactTypeID.Education,
            ["RELI"] = FactTypeID.Religion, ["EMIG"] = FactTypeID.Emigration, ["IMMI"] = FactTypeID.Immigration,
            ["NATU"] = FactTypeID.Naturalization, ["CENS"] = FactTypeID.Census, ["MARR"] = FactTypeID.Marriage,
            ["DIV"] = FactTypeID.Divorce, ["ENGA"] = FactTypeID.Engagement, ["TITL"] = FactTypeID.Title, ["NICK"] = FactTypeID.Nickname
        };

        /// <summary>
        /// Null when the incremental-sync constructor was used, which makes Import fail at once.
        /// </summary>
        private readonly API3DownloadTreeResponse _tree;
        /// <summary>
        /// These dictionaries map online Gid to local record ID. They are filled during Import and
        /// read by Mappings. _people keeps whole person objects, because families need them for
        /// links.
        /// </summary>
        private readonly Dictionary<string, int> _repositories = new Dictionary<string, int>();
        private readonly Dictionary<string, int> _sources = new Dictionary<string, int>();
        private readonly Dictionary<string, int> _citations = new Dictionary<string, int>();
        private readonly Dictionary<string, int> _media = new Dictionary<string, int>();
        private readonly Dictionary<string, int> _facts = new Dictionary<string, int>();
        private readonly Dictionary<string, IDbPerson> _people = new Dictionary<string, IDbPerson>();
        private readonly Dictionary<string, int> _families = new Dictionary<string, int>();
        /// <summary>
        /// Online citations by Gid, built in Import; where Gids repeat, only the first citation is
        /// kept.
        /// </summary>
        private Dictionary<string, OnlineCitation> _onlineCitations;
        private ImportDbWrapper _wrapper;

        /// <summary>A new tree from a downloaded online tree (the sync manager has the new file's sync database open).</summary>
        public VeldaniaSyncImportProvider(FTM.Sync.Manager.SyncManager syncManager, Guid projectId, API3DownloadTreeResponse tree, string dbFile,
            ITreesDataReader reader, ILocatorService locatorService)
            : base(tree?.TreeName ?? dbFile)
        {
            SyncManager = syncManager;
            _tree = tree;
            ImportSource = ImportSource.CollectionDownload;
            DatabaseFilename = dbFile;
        }

        /// <summary>The changes of an incremental sync, to merge into the open tree (not written yet: such an import fails with CriticalError).</summary>
        public VeldaniaSyncImportProvider(Project project, Project projectToUpload, FTM.Sync.Manager.SyncManager syncManager, bool isIncrementalSync,
            ILocatorService locatorService, bool reverseMappingIsNeeded)
            : base(null)
        {
            SyncManager = syncManager;
            ImportSource = ImportSource.CollectionDownload;
        }

        public event EventHandler<ProcessEventArgs> ProcessingStepChanged;

        public event EventHandler<ProcessEventArgs> ProcessingTextChanged;

        /// <summary>Raised before the citations' media are looked at, with their number.</summary>
        public event EventHandler<EventArgs<int>> PostProcessStarting;

        public FTM.Sync.Manager.SyncManager SyncManager { get; }

        public IFtmDatabaseNext FtmDatabase => Db;

        /// <summary>The local records that were deleted since the last sync (incremental sync).</summary>
        public List<string> DeletedFtmList { get; set; }

        /// <summary>The online media files to fetch into the tree's media folder, by online ID.</summary>
        public Dictionary<string, MediaDownloadInfo> MediaToDownload { get; } = new Dictionary<string, MediaDownloadInfo>();

        /// <summary>The people the online tree has hints for (a downloaded tree brings none).</summary>
        public List<MyFamily.Shared.Data.Person> Hints { get; } = new List<MyFamily.Shared.Data.Person>();

        /// <summary>Always keeps the log beside the new tree (what could not be linked goes there).</summary>
        public override bool InitImport(ImportMode mode, IFtmDatabaseNext db, IDataService dataService, bool openLog = false)
        {
            // The log is opened whatever the caller passes for openLog.
            return base.InitImport(mode, db, dataService, true);
        }

        public override ImportPreviewInfo GetImportPreviewInfo()
        {
            // Maximum is fixed at 100 rather than derived from the record count.
            return new ImportPreviewInfo { Title = string.Format(ImportStrings.ImportTitle, ImportFileName), Maximum = 100 };
        }

        protected override bool Import(CancellationToken cancellationToken)
        {
            // The incremental-sync constructor never sets _tree, so that kind of import ends here
            // with CriticalError.
            if (_tree == null)
            {
                CriticalError = ImportStrings.ImportFailedUnknownErrorWarning;
                return false;
            }

            _wrapper = new ImportDbWrapper(Db);
            // Grouping before ToDictionary prevents the duplicate-key exception that repeated Gids
            // would otherwise cause; the first citation of each Gid wins.
            _onlineCitations = _tree.CitationsCollection.GroupBy(c => c.Gid).ToDictionary(g => g.Key, g => g.First());
            // The total given as the processing step's size. Citations and facts are not included
            // in it.
            int records = _tree.RepositoriesCollection.Count + _tree.SourcesCollection.Count + _tree.MediaCollection.Count
                + _tree.PersonsCollection.Count + _tree.FamiliesCollection.Count;
            ProcessingStepChanged?.Invoke(this, new ProcessEventArgs(GlobalStrings.ProcessingDataFromAncestry, records));
            using (var transaction = Db.BeginTransaction(true))
            {
                // The && chain stops at the first kind that returns false. The order matters:
                // sources look up _repositories, persons need _sources and _media for citations
                // and links, and families need _people.
                bool done = Each(_tree.RepositoriesCollection, r => _repositories[r.Gid] = ImportRepository(r), cancellationToken)
                    && Each(_tree.SourcesCollection, s => _sources[s.Gid] = ImportMasterSource(s), cancellationToken)
                    && Each(_tree.MediaCollection, m => _media[m.Gid] = ImportMedia(m), cancellationToken)
                    && Each(_tree.PersonsCollection, ImportPerson, cancellationToken)
                    && Each(_tree.FamiliesCollection, ImportFamily, cancellationToken);
                // Leaves without calling Commit, so nothing here commits the partly written tree.
                if (!done)
                {
                    return false;
                }

                transaction.Commit();
            }

            // Reports the number of citations actually created, which can be fewer than the online
            // citations when sources are missing.
            PostProcessStarting?.Invoke(this, new EventArgs<int>(_citations.Count));
            // The root person becomes both home and current person, but only if that person was
            // imported.
            if (_tree.RootPersonGid != null && _people.TryGetValue(_tree.RootPersonGid, out var root))
            {
                HomePersonId = CurrentPersonId = root.ID;
            }

            ProcessingTextChanged?.Invoke(this, new ProcessEventArgs(GlobalStrings.ValidatingData));
            // The mappings are handed over only after the commit, so they point at saved local
            // IDs. Nothing is handed over when there is no sync manager.
            SyncManager?.ImportMappingsBulk(Mappings());
            CloseLog();
            return true;
        }

        /// <summary>Which local record each online one became: (kind, local ID, online ID).</summary>
        private List<Tuple<string, int, string>> Mappings()
        {
            var kinds = new (string Kind, IEnumerable<KeyValuePair<string, int>> Ids)[]
            {
                ("Repository", _repositories), ("Source", _sources), ("Citation", _citations), ("Media", _media), ("Fact", _facts),
                ("Person", _people.Select(p => new KeyValuePair<string, int>(p.Key, p.Value.ID))), ("Family", _families)
            };
            // Flattens every kind into one list, for example ("Source", 12, "S7") for online
            // source S7 stored locally as 12.
            return kinds.SelectMany(k => k.Ids.Select(id => Tuple.Create(k.Kind, id.Value, id.Key))).ToList();
        }

        private int ImportRepository(OnlineRepository repository)
        {
            // The online Gid stands in as the name when the repository has none.
            int id = Db.DbSourceManager.CreateRepository(repository.Name ?? repository.Gid);
            AddNote(TableID.REPOSITORY, id, repository.Address);
            OnOther();
            return id;
        }

        private int ImportMasterSource(OnlineSource source)
        {
            // 0 means no repository: either the source names none, or its repository Gid was not
            // imported, which is also logged.
            int repository = 0;
            if (source.RepositoryGid != null && !_repositories.TryGetValue(source.RepositoryGid, out repository))
            {
                OnError(string.Format(ImportStrings.LogMissingRecord, 0, "REPO", source.RepositoryGid));
            }

            int id = Db.DbSourceManager.CreateMasterSource(source.Title ?? source.Gid, repository);
            // Joins the non-blank parts with newlines. Author "A", Publisher null and Note "N"
            // give "A", a newline, then "N".
            var details = string.Join(Environment.NewLine, new[] { source.Author, source.Publisher, source.Note }.Where(t => !string.IsNullOrWhiteSpace(t)));
            AddNote(TableID.SOURCE, id, details);
            OnSource();
            return id;
        }

        /// <summary>A media record whose file is fetched later into the tree's media folder.</summary>
        private int ImportMedia(OnlineMedia media)
        {
            // Falls back to the Gid for the file name. Only media that have a FileName are queued
            // for download below.
            string path = Path.Combine(Db.MediaDirectory, media.FileName ?? media.Gid);
            int id = Db.DbMediaFileManager.CreateMediaFile(path, media.Title);
            if (!string.IsNullOrEmpty(media.FileName))
            {
                MediaToDownload[media.Gid] = new MediaDownloadInfo { TreeId = _tree.TreeId, MediaGid = media.Gid, FileName = media.FileName, TargetPath = path };
            }

            OnMedia();
            return id;
        }

        private void ImportPerson(OnlinePerson online)
        {
            var person = Db.DbPersonManager.CreatePerson(0, Guid.Empty);
            // Registered before facts and media are added, so families can find the person even if
            // a later step here fails.
            _people[online.Gid] = person;
            // Writes the name in GEDCOM form: given "John" and surname "Smith" give "John
            // /Smith/", and a null given name gives "/Smith/" after trimming.
            person.SetFactPreferred(_wrapper.CreatePreferredFact(person, FactTypeID.Name, ((online.GivenName ?? string.Empty) + " /" + online.Surname + "/").Trim()));
            // The "D" format writes the translated sex enum as its numeric value.
            person.SetFactPreferred(_wrapper.CreatePreferredFact(person, FactTypeID.Gender, Utils.TranslateSex(online.Sex).ToString("D")));
            // Only the first fact of each type becomes preferred; later facts of the same type are
            // stored but not preferred.
            var preferred = new HashSet<FactTypeID>();
            foreach (var fact in online.Facts)
            {
                var type = FactType(fact);
                var dbFact = SaveFact(Db.DbFactManager.CreateFact(person, type), fact);
                if (preferred.Add(type))
                {
                    person.SetFactPreferred(dbFact);
                }
            }

            foreach (var gid in online.MediaGids)
            {
                // Find returns 0 for a Gid that was not imported and logs it, so that link is
                // skipped.
                int media = Find(_media, gid, "OBJE");
                if (media != 0)
                {
                    Db.DbMediaFileManager.LinkMediaFile(media, TableID.PERSON, person.ID);
                    // The first media file linked becomes the portrait if the person has none yet.
                    if (person.PreferredMediaFileId == 0)
                    {
                        person.PreferredMediaFileId = media;
                    }
                }
            }

            AddNote(TableID.PERSON, person.ID, online.Note);
            person.Save();
            OnIndividual();
        }

        private void ImportFamily(OnlineFamily family)
        {
            // A null Gid gives null without a log entry; an unknown Gid gives null and is logged.
            var father = Find(_people, family.FatherGid, "HUSB");
            var mother = Find(_people, family.MotherGid, "WIFE");
            var couple = Db.DbRelationshipManager.CreateRelationship(father, mother);
            _families[family.Gid] = couple.ID;
            // The relationship is marked as a marriage when any of the family's facts maps to
            // Marriage, and is saved again only in that case.
            if (family.Facts.Any(f => FactType(f) == FactTypeID.Marriage))
            {
                couple.Status = (int)RelationshipStatus.Marriage;
                Db.DbRelationshipManager.SaveObject(couple);
            }

            // A partner's first family becomes their preferred relationship; later families do not
            // replace it.
            foreach (var partner in new[] { father, mother }.Where(p => p != null && p.PreferredRelationship == null))
            {
                partner.PreferredRelationship = couple;
                partner.Save();
            }

            // Children whose Gid was not imported are left out after being logged. A child's first
            // family becomes the preferred parent link.
            foreach (var child in family.ChildGids.Select(g => Find(_people, g, "CHIL")).Where(c => c != null))
            {
                var link = couple.CreateChildRelationship(child);
                if (child.PreferredChildRelationship == null)
                {
                    child.PreferredChildRelationship = link;
                    child.Save();
                }
            }

            // Family facts are saved with their citations, but unlike person facts none is marked
            // preferred.
            foreach (var fact in family.Facts)
            {
                SaveFact(Db.DbFactManager.CreateFact(couple, FactType(fact)), fact);
            }

            OnFamily();
        }

        /// <summary>Writes the fact's text, date and place, and its citations (each a citation of its source).</summary>
        private IDbFact SaveFact(IDbFact dbFact, OnlineFact fact)
        {
            // For a known type the text is just the description. An unknown type "MILI" with
            // description "Army" gives "MILI: Army", and with no description gives "MILI".
            bool known = FactTypes.ContainsKey(fact.Type ?? string.Empty);
            var text = known || string.IsNullOrWhiteSpace(fact.Type) ? fact.Description
                : string.IsNullOrWhiteSpace(fact.Description) ? fact.Type : fact.Type + ": " + fact.Description;
            dbFact.Text = string.IsNullOrWhiteSpace(text) ? null : text.Trim();
            // The date is parsed and encoded. If encoding yields null, the trimmed original text
            // is stored instead.
            dbFact.Date = string.IsNullOrWhiteSpace(fact.Date) ? null : DateExtensions.EncodeDate(Date.Parse(fact.Date, out _)) ?? fact.Date.Trim();
            if (!string.IsNullOrWhiteSpace(fact.Place))
            {
                _wrapper.CreateOrGetPlace(dbFact, fact.Place, null);
            }

            // Saved before its ID is recorded in _facts and used as the target of citations.
            _wrapper.Save(dbFact);
            // Facts without a Gid are stored but get no sync mapping.
            if (fact.Gid != null)
            {
                _facts[fact.Gid] = dbFact.ID;
            }

            foreach (var gid in fact.CitationGids)
            {
                // A citation Gid missing from the download is logged under the tag SOUR and
                // skipped.
                if (!_onlineCitations.TryGetValue(gid, out var citation))
                {
                    OnError(string.Format(ImportStrings.LogMissingRecord, 0, "SOUR", gid));
                    continue;
                }

                // If the citation's source was not imported, Find logs it and no citation is made.
                int source = Find(_sources, citation.SourceGid, "SOUR");
                if (source != 0)
                {
                    int id = Db.DbSourceManager.CreateCitation(source, citation.Page, TableID.FACT, dbFact.ID);
                    // When several facts cite the same online citation, each gets its own local
                    // citation, but _citations keeps only the last ID, so only that one is mapped.
                    _citations[gid] = id;
                    AddNote(TableID.CITATION, id, citation.Note);
                }
            }

            return dbFact;
        }

        private FactTypeID FactType(OnlineFact fact)
        {
            return FactTypes.TryGetValue(fact.Type ?? string.Empty, out var type) ? type : FactTypeID.Event;
        }

        private void AddNote(TableID table, int id, string text)
        {
            // Blank or null text creates no note.
            if (!string.IsNullOrWhiteSpace(text))
            {
                Db.DbNoteManager.CreateNote(table, id, text);
            }
        }

        private T Find<T>(Dictionary<string, T> records, string gid, string tag)
        {
            if (gid == null)
            {
                return default(T);
            }

            if (!records.TryGetValue(gid, out var found))
            {
                OnError(string.Format(ImportStrings.LogMissingRecord, 0, tag, gid));
            }

            return found;
        }
    }
}
