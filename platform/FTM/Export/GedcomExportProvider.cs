/*
 * Builds a GEDCOM text from the open tree's database in one pass. Write reads each table once into
 * lookups keyed by (table, record ID), then fills the _lines buffer in this order: header,
 * individuals, families, sources, repositories, media records and trailer. While individuals and
 * families are written, the sources and media they cite are recorded, so that with
 * IncludeOnlySelectedItems only those are written afterwards. Line turns each value into GEDCOM
 * lines with CONT and CONC continuations, and Save encodes the buffer at the end, passing it
 * through Ansel when the ANSEL set is chosen. Header must run first, since it empties the buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using MyFamily.Shared.Interfaces;
using TableID = FTM.Data.NextDB.NextDbUtil.TableID;

namespace FTM.Export
{
    /// <summary>
    /// The character set of the written file; Save picks the encoding from it and Header the
    /// matching CHAR value (UTF-8, UNICODE or ANSEL).
    /// </summary>
    public enum GedcomCharSet
    {
        /// <summary>
        /// UTF-8 with no byte order mark; the default of the GedcomCharSet property.
        /// </summary>
        UTF8,

        /// <summary>ANSEL (ANSI Z39.47): ASCII, its own letters (Ł, Ø, Æ, ß ...) and its diacritics; any other character is written "?".</summary>
        ANSEL,

        /// <summary>UTF-16 (little-endian, with its byte order mark).</summary>
        Unicode
    }

    /// <summary>The program the file is for; the values follow the list of ExportGedcomOptionsDialog.</summary>
    public enum GedcomDest
    {
        /// <summary>Any program (standard GEDCOM).</summary>
        File,
        /// <summary>
        /// Of these values only FTM16 changes the output, by choosing the older media form through
        /// OldMedia; any value but File also makes Header write a DEST line.
        /// </summary>
        FTM16,
        FTM2008,
        FTM2009,
        FTM2010,
        FTM2011,
        FTM2012
    }

    /// <summary>
    /// Header writes VERS 5.5.1 whatever this holds.
    /// </summary>
    public enum GedcomVer
    {
        VER551
    }

    public enum GedcomTarget
    {
        /// <summary>
        /// With Standard and GedcomDest File, the header has no DEST line.
        /// </summary>
        Standard,

        /// <summary>FTM 15 and 16, which read media records in the GEDCOM 5.5 form.</summary>
        Ftm15
    }

    /// <summary>
    /// Writes the tree, or the people chosen, as GEDCOM 5.5.1: individuals with their names, sex, facts and
    /// events (text, date, place), families with partners, children and events, sources with their
    /// repositories, citations, notes and links to the media files. Dates are written as the tree keeps them
    /// (GEDCOM form, DateExtensions.EncodeDate). Living people are privatized when IncludeLivingPeople is off.
    /// </summary>
    public class GedcomExportProvider : ExportProvider
    {
        /// <summary>
        /// Maps each fact type that has its own GEDCOM tag; Facts writes no fact whose type is
        /// missing here, and the sync export skips such facts as well.
        /// </summary>
        internal static readonly Dictionary<FactTypeID, string> Tags = new Dictionary<FactTypeID, string>
        {
            [FactTypeID.Birth] = "BIRT", [FactTypeID.Death] = "DEAT", [FactTypeID.Burial] = "BURI", [FactTypeID.Christening] = "CHR",
            [FactTypeID.Baptism] = "BAPM", [FactTypeID.Cremation] = "CREM", [FactTypeID.Residence] = "RESI", [FactTypeID.Occupation] = "OCCU",
            [FactTypeID.Education] = "EDUC", [FactTypeID.Religion] = "RELI", [FactTypeID.Emigration] = "EMIG", [FactTypeID.Immigration] = "IMMI",
            [FactTypeID.Naturalization] = "NATU", [FactTypeID.Census] = "CENS", [FactTypeID.Marriage] = "MARR", [FactTypeID.Divorce] = "DIV",
            [FactTypeID.Engagement] = "ENGA", [FactTypeID.Event] = "EVEN"
        };

        // ANSEL's own characters: A1-AE, B0-BA, BC-BD, C0-C6, then ß and € (CF, C8).
        private const string AnselLetters = "\u0141\u00D8\u0110\u00DE\u00C6\u0152\u02B9\u00B7\u266D\u00AE\u00B1\u01A0\u01AF\u02BC"
            + "\u02BB\u0142\u00F8\u0111\u00FE\u00E6\u0153\u02BA\u0131\u00A3\u00F0\u01A1\u01B0\u00B0\u2113\u2117\u00A9\u266F\u00BF\u00A1\u00DF\u20AC";

        /// <summary>
        /// Each byte is the code for the character at the same index of AnselLetters, so the two
        /// must keep the same length and order.
        /// </summary>
        private static readonly byte[] AnselLetterCodes =
        {
            0xA1, 0xA2, 0xA3, 0xA4, 0xA5, 0xA6, 0xA7, 0xA8, 0xA9, 0xAA, 0xAB, 0xAC, 0xAD, 0xAE,
            0xB0, 0xB1, 0xB2, 0xB3, 0xB4, 0xB5, 0xB6, 0xB7, 0xB8, 0xB9, 0xBA, 0xBC, 0xBD, 0xC0, 0xC1, 0xC2, 0xC3, 0xC4, 0xC5, 0xC6, 0xCF, 0xC8
        };

        // ANSEL's diacritics E0-FB, then FE; ANSEL writes them before the letter they go on.
        private const string AnselMarks = "\u0309\u0300\u0301\u0302\u0303\u0304\u0306\u0307\u0308\u030C\u030A\uFE20\uFE21\u0315\u030B\u0310"
            + "\u0327\u0328\u0323\u0324\u0325\u0333\u0332\u0326\u031C\u032E\uFE22\uFE23\u0313";

        /// <summary>
        /// The output lines without line ends; Header empties it, Line appends to it and Save
        /// writes it out.
        /// </summary>
        private readonly List<string> _lines = new List<string>();

        public GedcomCharSet GedcomCharSet { get; set; } = GedcomCharSet.UTF8;

        public GedcomDest GedcomDest { get; set; }

        public GedcomVer GedcomVersion { get; set; }

        public GedcomTarget GedcomTarget { get; set; }

        /// <summary>The name in the file's submitter record; the user's name when empty.</summary>
        public string SubmitterInfo { get; set; }

        /// <summary>Writes each person's GUID (_UID), for uploads that match people again.</summary>
        public bool IncludeGUID { get; set; }

        /// <summary>A .gedz: packed, the media files go into the package beside the GEDCOM file.</summary>
        public bool IsGedzExport { get; set; }

        public override bool PerformsPreProcessing => true;

        protected override string EntryExtension => "ged";

        /// <summary>Media records in the GEDCOM 5.5 form (FORM and TITL beside FILE), for the older programs.</summary>
        private bool OldMedia => GedcomTarget == GedcomTarget.Ftm15 || GedcomDest == GedcomDest.FTM16;

        /// <summary>
        /// Writes the file and returns false when cancelled. Each query runs once, and notes,
        /// citations, media links and facts are grouped by owner (table ID, record ID), so a
        /// record's links are found without another query. extras collects (file on disk, entry
        /// name) pairs for the media that a .gedz package takes.
        /// </summary>
        protected override bool Write(string file, List<KeyValuePair<string, string>> extras)
        {
            var db = Data.Db;
            var people = PeopleToWrite();
            var living = LivingPeople(people);
            (int, int) Owner(object[] row) => (Convert.ToInt32(row[0]), Convert.ToInt32(row[1]));
            // Within each owner, preferred facts come first; this order decides which name and sex
            // a living person keeps and the order in which events are written.
            var facts = db.Query("SELECT LinkTableID, LinkID, ID, FactTypeID, Text, Date, (SELECT Name FROM Place WHERE ID = Fact.PlaceID) FROM Fact ORDER BY Preferred DESC, ID").ToLookup(Owner);
            var notes = db.Query("SELECT LinkTableID, LinkID, Text FROM Note ORDER BY ID").ToLookup(Owner);
            var citations = db.Query("SELECT CitationLink.LinkTableID, CitationLink.LinkID, Citation.MasterSourceID, Citation.Page FROM CitationLink "
                + "JOIN Citation ON Citation.ID = CitationLink.CitationID ORDER BY CitationLink.ID").ToLookup(Owner);
            var mediaLinks = db.Query("SELECT LinkTableID, LinkID, MediaFileID FROM MediaLink ORDER BY ID").ToLookup(Owner);
            var persons = db.Query("SELECT ID, PersonGUID, PreferredMediaFileID FROM Person ORDER BY ID").Where(row => people.Contains(Convert.ToInt32(row[0]))).ToList();
            // A couple is kept when either partner is written; a partner who is not written gets
            // no HUSB or WIFE line.
            var couples = db.Query("SELECT ID, Person1ID, Person2ID, Status FROM Relationship ORDER BY ID")
                .Where(row => people.Contains(Convert.ToInt32(row[1])) || people.Contains(Convert.ToInt32(row[2]))).ToList();
            var coupleIds = new HashSet<int>(couples.Select(row => Convert.ToInt32(row[0])));
            // A child link is kept only when both its couple and the child are written, so no FAMC
            // or CHIL line points at a missing record.
            var children = db.Query("SELECT RelationshipID, PersonID FROM ChildRelationship ORDER BY ID")
                .Where(row => coupleIds.Contains(Convert.ToInt32(row[0])) && people.Contains(Convert.ToInt32(row[1]))).ToList();
            var childOf = children.ToLookup(row => Convert.ToInt32(row[1]));
            var childrenOf = children.ToLookup(row => Convert.ToInt32(row[0]));
            // Each couple gives two (person, couple) pairs, so partnerIn lists every couple in
            // which a person is a partner.
            var partnerIn = couples.SelectMany(row => new[] { (Person: Convert.ToInt32(row[1]), Couple: row[0]), (Person: Convert.ToInt32(row[2]), Couple: row[0]) })
                .ToLookup(pair => pair.Person, pair => pair.Couple);
            var sources = db.Query("SELECT ID, Title, RepositoryID FROM MasterSource ORDER BY ID");
            var repositories = db.Query("SELECT ID, Name FROM Repository ORDER BY ID");
            var media = db.Query("SELECT ID, FileName, Caption FROM MediaFile ORDER BY ID");
            // The total for progress counts every record the phases may write, and counts media
            // only when IncludeMedia is on.
            OnPreProcessingCompleted(persons.Count + couples.Count + sources.Count + repositories.Count + (IncludeMedia ? media.Count : 0));

            // Both sets are filled while people and families are written, then read to choose
            // which sources, repositories and media records are written.
            var usedSources = new HashSet<int>();
            var usedMedia = new HashSet<int>();

            // The notes, citations and media links of a record, at a level.
            void Links(int level, TableID table, int id, IEnumerable<int> moreMedia = null)
            {
                foreach (var note in notes[((int)table, id)])
                {
                    Line(level, "NOTE", note[2] as string);
                }

                // Each citation marks its source as used and is written as a SOUR pointer with its
                // page below it; a null page gives no PAGE line.
                foreach (var citation in citations[((int)table, id)])
                {
                    usedSources.Add(Convert.ToInt32(citation[2]));
                    Line(level, "SOUR", "@S" + citation[2] + "@");
                    Line(level + 1, "PAGE", citation[3] as string);
                }

                // The preferred picture (moreMedia) comes first, then the linked files, and
                // Distinct writes a file linked twice only once. When IncludeMedia is off, nothing
                // passes the filter and no media is marked used.
                foreach (var mediaId in (moreMedia ?? new int[0]).Concat(mediaLinks[((int)table, id)].Select(link => Convert.ToInt32(link[2]))).Distinct().Where(m => IncludeMedia))
                {
                    usedMedia.Add(mediaId);
                    Line(level, "OBJE", "@M" + mediaId + "@");
                }
            }

            // The facts and events of a record (Name and Gender facts are written by the caller).
            void Facts(TableID table, int id)
            {
                // Only types in Tags pass, so Name and Gender facts are left to the caller.
                foreach (var fact in facts[((int)table, id)].Where(fact => Tags.ContainsKey((FactTypeID)Convert.ToInt32(fact[3]))))
                {
                    var type = (FactTypeID)Convert.ToInt32(fact[3]);
                    var text = fact[4] as string;
                    // An Event's text holds its kind and its value, split at ": ". For "Military:
                    // Army", TYPE is "Military" and the value is "Army"; for "Military" alone,
                    // TYPE is "Military" and the event has no value.
                    var kind = type == FactTypeID.Event ? text : null;
                    if (kind != null)
                    {
                        var colon = kind.IndexOf(": ", StringComparison.Ordinal);
                        text = colon < 0 ? null : kind.Substring(colon + 2);
                        kind = colon < 0 ? kind : kind.Substring(0, colon);
                    }

                    // With no value, no date and no place, the line reads "BIRT Y", GEDCOM's way
                    // of stating that the event happened; always keeps the tag line when only a
                    // date or place follows it.
                    Line(1, Tags[type], text ?? (fact[5] == null && fact[6] == null ? "Y" : null), always: true);
                    Line(2, "TYPE", kind);
                    Line(2, "DATE", fact[5] as string);
                    Line(2, "PLAC", fact[6] as string);
                    Links(2, TableID.FACT, Convert.ToInt32(fact[2]));
                }
            }

            Header(file);
            foreach (var person in persons)
            {
                var id = Convert.ToInt32(person[0]);
                var isLiving = living.Contains(id);
                Line(0, "INDI", null, "@I" + id + "@");
                // The filter takes the fact types numbered up to Gender: Name gives NAME, and any
                // other of them gives SEX. A living person keeps only the first two, preferred
                // first, with the name passed through PrivateName and no links.
                foreach (var fact in facts[((int)TableID.PERSON, id)].Where(fact => Convert.ToInt32(fact[3]) <= (int)FactTypeID.Gender).Take(isLiving ? 2 : int.MaxValue))
                {
                    var name = Convert.ToInt32(fact[3]) == (int)FactTypeID.Name;
                    // A text that does not parse leaves sex at its default value; anything but
                    // Male or Female is written as U.
                    Enum.TryParse(fact[4] as string, true, out Sex sex);
                    Line(1, name ? "NAME" : "SEX", name ? (isLiving ? PrivateName(fact[4] as string) : fact[4] as string) : sex == Sex.Male ? "M" : sex == Sex.Female ? "F" : "U");
                    if (!isLiving)
                    {
                        Links(2, TableID.FACT, Convert.ToInt32(fact[2]));
                    }
                }

                if (IncludeGUID)
                {
                    Line(1, "_UID", person[1] as string);
                }

                if (!isLiving)
                {
                    Facts(TableID.PERSON, id);
                }

                // A FAMC line for each couple the person is a child of, and a FAMS line for each
                // couple the person is a partner in; Distinct keeps one FAMS even when the person
                // is on both sides of a couple.
                foreach (var child in childOf[id])
                {
                    Line(1, "FAMC", "@F" + child[0] + "@");
                }

                foreach (var couple in partnerIn[id].Distinct())
                {
                    Line(1, "FAMS", "@F" + couple + "@");
                }

                if (!isLiving)
                {
                    // A preferred media ID of null or 0 means none; otherwise that file goes
                    // before the person's other media links.
                    Links(1, TableID.PERSON, id, person[2] == null || Convert.ToInt32(person[2]) == 0 ? null : new[] { Convert.ToInt32(person[2]) });
                }

                Count(Counter.Individuals);
                // Cancelling is checked after each person; returning false skips Save, so no file
                // is written.
                if (IsCancelling)
                {
                    return false;
                }
            }

            OnPhaseCompleted();
            foreach (var couple in couples)
            {
                var id = Convert.ToInt32(couple[0]);
                var partners = new[] { Convert.ToInt32(couple[1]), Convert.ToInt32(couple[2]) };
                Line(0, "FAM", null, "@F" + id + "@");
                // Person1 is written as HUSB and Person2 as WIFE, each only when that person is
                // written.
                Line(1, "HUSB", people.Contains(partners[0]) ? "@I" + partners[0] + "@" : null);
                Line(1, "WIFE", people.Contains(partners[1]) ? "@I" + partners[1] + "@" : null);
                foreach (var child in childrenOf[id])
                {
                    Line(1, "CHIL", "@I" + child[1] + "@");
                }

                // A couple with a living partner keeps its partners and children but none of its
                // facts, notes, citations or media.
                var isPrivate = partners.Any(living.Contains);
                if (!isPrivate)
                {
                    Facts(TableID.RELATIONSHIP, id);
                    Links(1, TableID.RELATIONSHIP, id);
                }

                // A couple with Marriage status gets a bare "MARR Y" when no Marriage fact was
                // written for it, either because it has none or because it is private.
                if (Convert.ToInt32(couple[3]) == (int)RelationshipStatus.Marriage
                    && (isPrivate || !facts[((int)TableID.RELATIONSHIP, id)].Any(fact => Convert.ToInt32(fact[3]) == (int)FactTypeID.Marriage)))
                {
                    Line(1, "MARR", "Y");
                }

                Count(Counter.Families);
            }

            OnPhaseCompleted();
            // All sources are written, or, with IncludeOnlySelectedItems, only those cited by a
            // written record.
            foreach (var source in sources.Where(row => !IncludeOnlySelectedItems || usedSources.Contains(Convert.ToInt32(row[0]))))
            {
                Line(0, "SOUR", null, "@S" + source[0] + "@");
                Line(1, "TITL", source[1] as string);
                Line(1, "REPO", source[2] == null ? null : "@R" + source[2] + "@");
                Count(Counter.Sources);
            }

            // The repositories written are those the written sources point to.
            var usedRepositories = new HashSet<object>(sources.Where(row => !IncludeOnlySelectedItems || usedSources.Contains(Convert.ToInt32(row[0]))).Select(row => row[2]));
            foreach (var repository in repositories.Where(row => !IncludeOnlySelectedItems || usedRepositories.Contains(row[0])))
            {
                Line(0, "REPO", null, "@R" + repository[0] + "@");
                Line(1, "NAME", repository[1] as string);
                Count(Counter.Other);
            }

            OnPhaseCompleted();
            foreach (var medium in media.Where(row => IncludeMedia && (!IncludeOnlySelectedItems || usedMedia.Contains(Convert.ToInt32(row[0])))))
            {
                // A relative file name is taken under the media folder; Path.Combine returns an
                // absolute name unchanged.
                var path = string.IsNullOrEmpty(medium[1] as string) ? null : Path.GetFullPath(Path.Combine(Data.MediaDirectory, (string)medium[1]));
                // In a .gedz, when the file exists, it is copied into the package and FILE points
                // at its entry. For "Smith.ged" and media 7 at "photo.jpg", the entry is "Smith
                // Media", a separator, then "7_photo.jpg"; the ID prefix keeps two files with the
                // same name apart.
                if (path != null && CreateZip && IsGedzExport && File.Exists(path))
                {
                    var entry = Path.GetFileNameWithoutExtension(file) + " Media" + Path.DirectorySeparatorChar + medium[0] + "_" + Path.GetFileName(path);
                    extras.Add(new KeyValuePair<string, string>(path, entry));
                    path = entry;
                }

                // FORM is the lower-case extension without its dot, so ".JPG" gives "jpg"; with no
                // path it is empty, and no FORM line is written.
                var form = Path.GetExtension(path ?? string.Empty).TrimStart('.').ToLowerInvariant();
                Line(0, "OBJE", null, "@M" + medium[0] + "@");
                // GEDCOM 5.5.1 puts FORM and TITL under FILE; the older form writes all three at
                // level 1, with FILE last. FILE is written even when there is no path.
                if (!OldMedia)
                {
                    Line(1, "FILE", path, always: true);
                }

                Line(OldMedia ? 1 : 2, "FORM", form);
                Line(OldMedia ? 1 : 2, "TITL", medium[2] as string);
                if (OldMedia)
                {
                    Line(1, "FILE", path, always: true);
                }

                Count(Counter.Media);
            }

            OnPhaseCompleted();
            _lines.Add("0 TRLR");
            return Save(file);
        }

        private void Header(string file)
        {
            var now = DateTime.Now;
            // Emptying the buffer here lets the same provider write more than once without
            // carrying over old lines.
            _lines.Clear();
            Line(0, "HEAD");
            Line(1, "SOUR", "FTM");
            Line(2, "NAME", "FTM");
            // A standard file gets no DEST line; otherwise DEST is FTW for the older media form
            // and FTM for the rest.
            Line(1, "DEST", GedcomDest == GedcomDest.File && GedcomTarget == GedcomTarget.Standard ? null : OldMedia ? "FTW" : "FTM");
            // Invariant culture and upper case give English month abbreviations in capitals,
            // whatever the system language.
            Line(1, "DATE", now.ToString("d MMM yyyy", CultureInfo.InvariantCulture).ToUpperInvariant());
            Line(2, "TIME", now.ToString("HH:mm:ss", CultureInfo.InvariantCulture));
            Line(1, "SUBM", "@SUBM@");
            Line(1, "FILE", Path.GetFileName(file));
            // GEDC has no value, so always keeps it; its VERS and FORM lines go below it.
            Line(1, "GEDC", always: true);
            Line(2, "VERS", "5.5.1");
            Line(2, "FORM", "LINEAGE-LINKED");
            Line(1, "CHAR", GedcomCharSet == GedcomCharSet.UTF8 ? "UTF-8" : GedcomCharSet == GedcomCharSet.Unicode ? "UNICODE" : "ANSEL");
            Line(0, "SUBM", null, "@SUBM@");
            // The submitter falls back to the signed-in user's account name.
            Line(1, "NAME", string.IsNullOrWhiteSpace(SubmitterInfo) ? Environment.UserName : SubmitterInfo);
        }

        /// <summary>
        /// Adds a line, with CONT lines for the value's line breaks and CONC lines for what passes 200
        /// characters (cut where no space is at either side). A line below a record with no value is left out,
        /// unless always.
        /// </summary>
        private void Line(int level, string tag, string value = null, string xref = null, bool always = false)
        {
            // Level-0 lines (records and the header) are kept even without a value.
            if (level > 0 && string.IsNullOrEmpty(value) && !always)
            {
                return;
            }

            // A null value becomes one empty part, so the tag is written alone; CR LF and LF both
            // count as line breaks.
            var parts = (value ?? string.Empty).Replace("\r\n", "\n").Split('\n');
            for (var i = 0; i < parts.Length; i++)
            {
                var rest = parts[i];
                var first = true;
                // The do-while runs at least once, so an empty line inside the value still gives a
                // bare CONT line.
                do
                {
                    var cut = rest.Length;
                    if (cut > 200)
                    {
                        // Above 200 characters, the cut moves back from 200 until neither
                        // character beside it is a space, so no piece ends or starts with a space
                        // at the cut. If a space sits at index 200, the cut becomes 199 and the
                        // CONC line starts at index 199; a long run of spaces stops the cut at 1.
                        for (cut = 200; cut > 1 && (rest[cut - 1] == ' ' || rest[cut] == ' '); cut--)
                        {
                        }
                    }

                    // The first piece of the first part carries the tag at the given level; each
                    // later part opens with CONT, and each further piece of a part with CONC, one
                    // level down. The value "a\nb" gives "1 NOTE a" and "2 CONT b".
                    var lineTag = i == 0 && first ? tag : first ? "CONT" : "CONC";
                    var lineLevel = i == 0 && first ? level : level + 1;
                    var text = rest.Substring(0, cut);
                    // An xref goes between the level and the tag, as in "0 @I5@ INDI"; an empty
                    // piece leaves no trailing space.
                    _lines.Add(lineLevel + (i == 0 && first && xref != null ? " " + xref : string.Empty) + " " + lineTag + (text.Length > 0 ? " " + text : string.Empty));
                    rest = rest.Substring(cut);
                    first = false;
                }
                while (rest.Length > 0);
            }
        }

        /// <summary>Writes the lines, CR LF after each, in the character set asked for.</summary>
        private bool Save(string file)
        {
            OnSaveToFileStarted(_lines.Count);
            // The UTF-16 encoding writes its byte order mark, and UTF8Encoding(false) has none;
            // for ANSEL only this empty preamble is used, while Ansel makes the bytes.
            var encoding = GedcomCharSet == GedcomCharSet.Unicode ? Encoding.Unicode : new UTF8Encoding(false);
            using (var output = File.Create(file))
            {
                var preamble = encoding.GetPreamble();
                output.Write(preamble, 0, preamble.Length);
                for (var i = 0; i < _lines.Count; i++)
                {
                    var bytes = GedcomCharSet == GedcomCharSet.ANSEL ? Ansel(_lines[i] + "\r\n") : encoding.GetBytes(_lines[i] + "\r\n");
                    output.Write(bytes, 0, bytes.Length);
                    // Progress and cancellation are checked on the 1st, 101st, 201st buffer line
                    // and so on.
                    if (i % 100 == 0)
                    {
                        OnRecordsProcessed(i);
                        if (IsCancelling)
                        {
                            return false;
                        }
                    }
                }
            }

            OnRecordsProcessed(_lines.Count);
            return true;
        }

        /// <summary>The text in ANSEL: each letter with its diacritics (decomposed) put before it; "?" for what ANSEL lacks.</summary>
        private static byte[] Ansel(string text)
        {
            var bytes = new List<byte>();
            // Decomposition splits a letter such as "é" into "e" and a combining acute, so the
            // mark is found after its letter and written before it: "é" gives 0xE2, then "e".
            text = text.Normalize(NormalizationForm.FormD);
            for (var i = 0; i < text.Length;)
            {
                var end = i + 1;
                // The run from i to end is one base character and the non-spacing marks that
                // follow it.
                while (end < text.Length && CharUnicodeInfo.GetUnicodeCategory(text[end]) == UnicodeCategory.NonSpacingMark)
                {
                    end++;
                }

                for (var j = i + 1; j < end; j++)
                {
                    // A mark not in AnselMarks is dropped; indexes 0 to 27 give 0xE0 to 0xFB, and
                    // index 28, the last, gives 0xFE.
                    var mark = AnselMarks.IndexOf(text[j]);
                    if (mark >= 0)
                    {
                        bytes.Add((byte)(mark < 28 ? 0xE0 + mark : 0xFE));
                    }
                }

                var letter = AnselLetters.IndexOf(text[i]);
                // ASCII passes unchanged, a listed ANSEL letter gets its code, and anything else
                // becomes "?"; a mark with no letter before it is taken as the base and also
                // becomes "?".
                bytes.Add(text[i] < 0x80 ? (byte)text[i] : letter >= 0 ? AnselLetterCodes[letter] : (byte)'?');
                i = end;
            }

            return bytes.ToArray();
        }
    }
}
