/*
 * Reads a GEDCOM file into a tree of Record objects, then writes it into the database inside one
 * transaction. Read parses each line with LineRegex, places it under the open record one level up
 * and joins CONC and CONT lines into their parent's value. Import handles the top-level records in
 * RecordOrder, so repositories, sources, media and notes are in their xref maps before people and
 * families point to them. Pointers are resolved through Find and Missing, which log each xref the
 * maps lack. The facts, notes, citations and media links of people, families and facts all pass
 * through SaveFact and AddLinks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using FTM.Data.DB;
using FTM.Data.NextDB;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using TableID = FTM.Data.NextDB.NextDbUtil.TableID;

namespace FTM.Import
{
    /// <summary>
    /// Imports a GEDCOM 5.5.1 file: individuals with their names, sex and events (date and place), families
    /// with husband, wife and children, repositories, sources and citations, notes and media links. A line that
    /// is not GEDCOM, or a link to a record the file lacks, is logged and counted as an error; the rest goes on.
    /// </summary>
    public class GedcomImportProvider : ImportProvider
    {
        private static readonly Regex LineRegex = new Regex(@"^\s*(\d{1,2})\s+(?:(@[^@\s][^@]*@)\s+)?([A-Za-z0-9_]+)(?:\s(.*))?$");

        // Records are imported in this order (the others last), so that what they point to exists first.
        private static readonly string[] RecordOrder = { "REPO", "SOUR", "OBJE", "NOTE", "INDI", "FAM" };

        /// <summary>
        /// Tags that become dated, placed facts; the same map serves both individuals and families.
        /// </summary>
        private static readonly Dictionary<string, FactTypeID> EventTags = new Dictionary<string, FactTypeID>
        {
            ["BIRT"] = FactTypeID.Birth, ["DEAT"] = FactTypeID.Death, ["BURI"] = FactTypeID.Burial,
            ["CHR"] = FactTypeID.Christening, ["BAPM"] = FactTypeID.Baptism, ["CREM"] = FactTypeID.Cremation,
            ["RESI"] = FactTypeID.Residence, ["OCCU"] = FactTypeID.Occupation, ["EDUC"] = FactTypeID.Education,
            ["RELI"] = FactTypeID.Religion, ["EMIG"] = FactTypeID.Emigration, ["IMMI"] = FactTypeID.Immigration,
            ["NATU"] = FactTypeID.Naturalization, ["CENS"] = FactTypeID.Census, ["MARR"] = FactTypeID.Marriage,
            ["DIV"] = FactTypeID.Divorce, ["ENGA"] = FactTypeID.Engagement, ["EVEN"] = FactTypeID.Event
        };

        /// <summary>
        /// Only the level-0 records; every deeper line hangs in their Children.
        /// </summary>
        private readonly List<Record> _records = new List<Record>();
        /// <summary>
        /// The maps from xref to the created object (or its ID) are filled by ImportRecord and read
        /// back through Find when later records point to them.
        /// </summary>
        private readonly Dictionary<string, IDbPerson> _people = new Dictionary<string, IDbPerson>();
        private readonly Dictionary<string, int> _repositories = new Dictionary<string, int>();
        private readonly Dictionary<string, int> _sources = new Dictionary<string, int>();
        private readonly Dictionary<string, int> _media = new Dictionary<string, int>();
        /// <summary>
        /// Notes keep only their text, which is copied into each note that points to them.
        /// </summary>
        private readonly Dictionary<string, string> _notes = new Dictionary<string, string>();
        private ImportDbWrapper _wrapper;

        public GedcomImportProvider(string fileToImport)
            : base(fileToImport)
        {
            ImportSource = ImportSource.Gedcom;
            // This provider reads the whole file first, so the dialogs get the record count before
            // any record is written.
            PerformsPreProcessing = true;
        }

        public override ImportPreviewInfo GetImportPreviewInfo()
        {
            return new ImportPreviewInfo
            {
                Title = string.Format(ImportStrings.ImportTitle, Path.GetFileName(ImportFileName)),
                Maximum = 100,
                Labels = new[]
                {
                    "inds||" + ImportStrings.LabelIndividuals + "|0", "fams||" + ImportStrings.LabelFamilies + "|0",
                    "srcs||" + ImportStrings.LabelSources + "|0", "media||" + ImportStrings.LabelMedia + "|0",
                    "misc||" + ImportStrings.LabelOther + "|0"
                }
            };
        }

        protected override bool Import(CancellationToken cancellationToken)
        {
            Read();
            // The count is that of top-level records, including HEAD and TRLR, which are processed
            // and counted even though nothing is written for them.
            OnPreProcessingCompleted(_records.Count);
            _wrapper = new ImportDbWrapper(Db);

            // Each person's facts are looked up as they are made preferred; without the indexes that is a scan of every fact.
            Db.Storage.IndexTables();
            using (var transaction = Db.BeginTransaction(true))
            {
                // IndexOf gives -1 for a tag outside RecordOrder, and the uint cast turns it into
                // uint.MaxValue, which sorts it last. REPO sorts as 0, INDI as 4 and HEAD as
                // 4294967295. OrderBy is stable, so records keep their file order within a tag.
                foreach (var record in _records.OrderBy(r => (uint)Array.IndexOf(RecordOrder, r.Tag)))
                {
                    if (IsCancelling || cancellationToken.IsCancellationRequested)
                    {
                        // Returning here skips Commit.
                        return false;
                    }

                    ImportRecord(record);
                    OnRecordProcessed();
                }

                transaction.Commit();
            }

            return true;
        }

        /// <summary>Reads the file into records (UTF-8, or Latin-1 when it is not UTF-8), joining CONC and CONT lines.</summary>
        private void Read()
        {
            string[] lines;
            try
            {
                // The second argument makes the decoder throw on bytes that are not valid UTF-8,
                // and the catch then rereads the file as Latin-1, which can decode every byte.
                lines = File.ReadAllLines(ImportFileName, new UTF8Encoding(false, true));
            }
            catch (DecoderFallbackException)
            {
                lines = File.ReadAllLines(ImportFileName, Encoding.GetEncoding("ISO-8859-1"));
            }

            // open[k] is the latest record at level k, so open[level - 1] is the parent of the
            // current line.
            var open = new List<Record>();
            for (var i = 0; i < lines.Length; i++)
            {
                // Blank lines are skipped, but i still advances, so the reported line numbers
                // match the file.
                if (lines[i].Trim().Length == 0)
                {
                    continue;
                }

                // A leading U+FEFF character is stripped so that the first line still matches.
                var match = LineRegex.Match(lines[i].TrimStart('\uFEFF'));
                var level = match.Success ? int.Parse(match.Groups[1].Value) : -1;
                // An unmatched line gets level -1. A line may go at most one level deeper than the
                // last one: after a lone level-0 record, open holds 1 entry, so a level-2 line is
                // rejected.
                if (level < 0 || level > open.Count)
                {
                    OnError(string.Format(ImportStrings.LogMalformedLine, i + 1, lines[i].Trim()));
                    continue;
                }

                // Drops the deeper open records. With open holding [INDI, BIRT, DATE] and a
                // level-1 line, two entries go and [INDI] remains.
                open.RemoveRange(level, open.Count - level);
                var record = new Record(i + 1, match.Groups[2].Value, match.Groups[3].Value.ToUpperInvariant(), match.Groups[4].Value);
                // CONT adds a newline before its text and CONC adds the text directly; neither one
                // becomes a record or is pushed onto open. A level-0 CONC is not joined and is
                // kept as a record.
                if (level > 0 && (record.Tag == "CONC" || record.Tag == "CONT"))
                {
                    open[level - 1].Value += (record.Tag == "CONT" ? "\n" : string.Empty) + record.Value;
                    continue;
                }

                (level == 0 ? _records : open[level - 1].Children).Add(record);
                open.Add(record);
            }
        }

        private void ImportRecord(Record record)
        {
            // HEAD and TRLR write nothing; any other unknown top-level tag is logged and counted
            // as other.
            switch (record.Tag)
            {
                case "HEAD":
                case "TRLR":
                    break;
                case "INDI":
                    ImportIndividual(record);
                    OnIndividual();
                    break;
                case "FAM":
                    ImportFamily(record);
                    OnFamily();
                    break;
                case "SOUR":
                    // The source title is TITL, then ABBR, then the xref itself. A source without
                    // a REPO child gets repository 0, because Find returns default(int).
                    _sources[record.Xref] = Db.DbSourceManager.CreateMasterSource(
                        record.Child("TITL")?.Value ?? record.Child("ABBR")?.Value ?? record.Xref, Find(_repositories, record.Child("REPO")));
                    OnSource();
                    break;
                case "REPO":
                    _repositories[record.Xref] = Db.DbSourceManager.CreateRepository(record.Child("NAME")?.Value ?? record.Xref);
                    OnOther();
                    break;
                case "OBJE":
                    _media[record.Xref] = CreateMedia(record);
                    break;
                case "NOTE":
                    _notes[record.Xref] = record.Value;
                    OnOther();
                    break;
                default:
                    WriteLog(string.Format(ImportStrings.LogNotImported, record.Line, record.Tag));
                    OnOther();
                    break;
            }
        }

        /// <summary>
        /// Individuals are imported after the records they point to, and before the families that
        /// look them up in _people.
        /// </summary>
        private void ImportIndividual(Record record)
        {
            var person = Db.DbPersonManager.CreatePerson(0, Guid.Empty);
            _people[record.Xref] = person;
            var preferred = new HashSet<FactTypeID>();
            foreach (var item in record.Children)
            {
                if (item.Tag == "NAME")
                {
                    var name = item.Value.Trim();
                    // An empty NAME value is built from GIVN and SURN: GIVN "John" and SURN
                    // "Smith" give "John /Smith/".
                    AddPersonFact(person, FactTypeID.Name, item, name.Length > 0 ? name
                        : (item.Child("GIVN")?.Value + " /" + item.Child("SURN")?.Value + "/").Trim(), preferred);
                }
                else if (item.Tag == "SEX")
                {
                    AddPersonFact(person, FactTypeID.Gender, item, FTM.Shared.Utils.TranslateSex(item.Value).ToString("D"), preferred);
                }
                else if (EventTags.TryGetValue(item.Tag, out var type))
                {
                    // A value of "Y" only marks that the event happened, so the fact gets no text.
                    AddPersonFact(person, type, item, item.Value == "Y" ? null : item.Value, preferred);
                }
                else if (item.Tag == "OBJE")
                {
                    var media = AddLinks(item, TableID.PERSON, person.ID);
                    // The first media item that resolves becomes the preferred one. A missing
                    // pointer returns 0, which leaves the slot open for a later item.
                    if (person.PreferredMediaFileId == 0)
                    {
                        person.PreferredMediaFileId = media;
                    }
                }
                else if (item.Tag != "FAMC" && item.Tag != "FAMS")
                {
                    AddLinks(item, TableID.PERSON, person.ID);
                }
            }

            person.Save();
            // The first individual imported becomes the home and current person.
            if (HomePersonId == 0)
            {
                HomePersonId = CurrentPersonId = person.ID;
            }
        }

        private void ImportFamily(Record record)
        {
            var husband = Find(_people, record.Child("HUSB"));
            var wife = Find(_people, record.Child("WIFE"));
            var couple = Db.DbRelationshipManager.CreateRelationship(husband, wife);
            // A MARR child marks the couple as married; the MARR event is still saved as a fact in
            // the loop below.
            if (record.Child("MARR") != null)
            {
                couple.Status = (int)RelationshipStatus.Marriage;
                Db.DbRelationshipManager.SaveObject(couple);
            }

            // As with children, a partner keeps the first relationship it got as preferred, so the
            // earliest family in the file wins.
            foreach (var partner in new[] { husband, wife }.Where(p => p != null && p.PreferredRelationship == null))
            {
                partner.PreferredRelationship = couple;
                partner.Save();
            }

            foreach (var item in record.Children)
            {
                if (item.Tag == "CHIL")
                {
                    // A CHIL pointer that is not in _people is logged by Find and skipped.
                    var child = Find(_people, item);
                    if (child != null)
                    {
                        var link = couple.CreateChildRelationship(child);
                        if (child.PreferredChildRelationship == null)
                        {
                            child.PreferredChildRelationship = link;
                            child.Save();
                        }
                    }
                }
                else if (EventTags.TryGetValue(item.Tag, out var type))
                {
                    SaveFact(Db.DbFactManager.CreateFact(couple, type), item, item.Value == "Y" ? null : item.Value);
                }
                else if (item.Tag != "HUSB" && item.Tag != "WIFE")
                {
                    AddLinks(item, TableID.RELATIONSHIP, couple.ID);
                }
            }
        }

        /// <summary>Adds a fact of the person, preferred when it is the first of its type.</summary>
        private void AddPersonFact(IDbPerson person, FactTypeID type, Record item, string text, HashSet<FactTypeID> preferred)
        {
            var fact = Db.DbFactManager.CreateFact(person, type);
            SaveFact(fact, item, text);
            if (preferred.Add(type))
            {
                person.SetFactPreferred(fact);
            }
        }

        private void SaveFact(IDbFact fact, Record item, string text)
        {
            // Only an EVEN fact takes its TYPE as a label. TYPE "Military" with value "Army" gives
            // "Military: Army", and with no value just "Military".
            var kind = fact.FactTypeID == FactTypeID.Event ? item.Child("TYPE")?.Value.Trim() : null;
            text = string.IsNullOrWhiteSpace(kind) ? text : string.IsNullOrWhiteSpace(text) ? kind : kind + ": " + text.Trim();
            fact.Text = string.IsNullOrWhiteSpace(text) ? null : text.Trim();
            fact.Date = EncodeDate(item.Child("DATE")?.Value);
            var place = item.Child("PLAC")?.Value;
            if (!string.IsNullOrWhiteSpace(place))
            {
                _wrapper.CreateOrGetPlace(fact, place, null);
            }

            _wrapper.Save(fact);
            // Every child line goes through AddLinks: DATE, PLAC, TYPE and CHAN return 0 without a
            // log, NOTE and SOUR are added, and media sets HasFactMedia.
            foreach (var link in item.Children)
            {
                HasFactMedia |= AddLinks(link, TableID.FACT, fact.ID) > 0;
            }
        }

        /// <summary>Adds the note, citation or media link of a record; returns the media file's ID (0 for anything else).</summary>
        private int AddLinks(Record item, TableID table, int id)
        {
            switch (item.Tag)
            {
                case "NOTE":
                    // A note pointer copies the stored text. Missing logs an unknown pointer and
                    // returns null, so no note is created; an inline note uses its own value.
                    var text = IsPointer(item.Value) ? (_notes.TryGetValue(item.Value.Trim(), out var note) ? note : Missing(item)) : item.Value;
                    if (text != null)
                    {
                        Db.DbNoteManager.CreateNote(table, id, text);
                    }

                    return 0;
                case "SOUR":
                    // An inline source becomes a new master source without a repository and is
                    // counted. A pointer that is not found gives 0, and no citation is made.
                    var source = IsPointer(item.Value) ? Find(_sources, item) : Db.DbSourceManager.CreateMasterSource(item.Value, 0);
                    if (!IsPointer(item.Value))
                    {
                        OnSource();
                    }

                    if (source != 0)
                    {
                        // The PAGE child, when there is one, becomes the citation's page.
                        Db.DbSourceManager.CreateCitation(source, item.Child("PAGE")?.Value, table, id);
                    }

                    return 0;
                case "OBJE":
                    var media = IsPointer(item.Value) ? Find(_media, item) : CreateMedia(item);
                    if (media != 0)
                    {
                        Db.DbMediaFileManager.LinkMediaFile(media, table, id);
                    }

                    // The media ID returned here lets callers choose a preferred media file and
                    // set HasFactMedia.
                    return media;
                case "DATE":
                // These tags are read by SaveFact itself or are left out without a log entry.
                case "PLAC":
                case "TYPE":
                case "CHAN":
                    return 0;
                default:
                    WriteLog(string.Format(ImportStrings.LogNotImported, item.Line, item.Tag));
                    return 0;
            }
        }

        /// <summary>A media record (GEDCOM 5.5.1 keeps the title under FILE, 5.5 beside it); a relative path is taken from the GEDCOM file's folder.</summary>
        private int CreateMedia(Record record)
        {
            var file = record.Child("FILE");
            var path = file?.Value.Trim();
            // A relative path is resolved against the folder of the GEDCOM file: C:\Trees\a.ged
            // with FILE "photos\x.jpg" gives C:\Trees\photos\x.jpg.
            if (!string.IsNullOrEmpty(path) && !Path.IsPathRooted(path))
            {
                path = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(ImportFileName)), path));
            }

            // Each call counts one media item, whether the media is a top-level record or inline.
            OnMedia();
            // A TITL under FILE takes precedence over one beside it.
            return Db.DbMediaFileManager.CreateMediaFile(path, (file?.Child("TITL") ?? record.Child("TITL"))?.Value);
        }

        private T Find<T>(Dictionary<string, T> records, Record pointer)
        {
            if (pointer == null)
            {
                return default(T);
            }

            // The key is the trimmed pointer value, such as "@S1@", matching the xrefs the maps
            // were filled with.
            if (records.TryGetValue(pointer.Value.Trim(), out var found))
            {
                return found;
            }

            // The line number, tag and pointer of the missing target are logged as an error, and
            // the caller gets default(T): 0 for an ID, null for a person.
            Missing(pointer);
            return default(T);
        }

        private string Missing(Record pointer)
        {
            OnError(string.Format(ImportStrings.LogMissingRecord, pointer.Line, pointer.Tag, pointer.Value.Trim()));
            // Returning null lets AddLinks use this call directly as the text of a missing note.
            return null;
        }

        private static bool IsPointer(string value)
        {
            value = value.Trim();
            // At least three characters are needed, so "@@" is not a pointer and "@N1@" is one.
            return value.Length > 2 && value[0] == '@' && value[value.Length - 1] == '@';
        }

        /// <summary>The date as the tree stores it (GEDCOM form); one the program cannot read (a range, a phrase) is kept as written.</summary>
        private static string EncodeDate(string date)
        {
            return string.IsNullOrWhiteSpace(date) ? null : DateExtensions.EncodeDate(Date.Parse(date, out _)) ?? date.Trim();
        }

        /// <summary>A GEDCOM line with the lines below it.</summary>
        private sealed class Record
        {
            public Record(int line, string xref, string tag, string value)
            {
                Line = line;
                Xref = xref;
                Tag = tag;
                Value = value;
            }

            public int Line { get; }

            public string Xref { get; }

            public string Tag { get; }

            /// <summary>
            /// This value is settable because CONC and CONT lines are appended to it after the
            /// record is created.
            /// </summary>
            public string Value { get; set; }

            public List<Record> Children { get; } = new List<Record>();

            public Record Child(string tag)
            {
                // With duplicate tags the first one wins; a second DATE under an event, for
                // example, is ignored.
                return Children.FirstOrDefault(c => c.Tag == tag);
            }
        }
    }
}
