/*
 * Turns the chosen people of the open tree into the sync model's Project and writes it as JSON.
 * Generate reads each table once, grouping facts, notes, citations and media links by owner
 * (table, record ID). It then builds the people, links the couples and children among them, and
 * finally adds the sources, repositories and media those people use. Citations and media are
 * gathered per person, so a couple's fact is copied onto each written partner under separate IDs.
 * Media files with a path are also listed in MediaToUpload for a later upload; the generator
 * subclass adds only settings for a sync or a test run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FTM.Shared;
using FTM.Sync.Data;
using FTM.Sync.Manager;
using MyFamily.Shared.Interfaces;
using Newtonsoft.Json;
using Sex = MyFamily.Shared.Interfaces.Sex;
using TableID = FTM.Data.NextDB.NextDbUtil.TableID;
using RelationshipNature = FTM.Sync.Data.RelationshipNature;

namespace FTM.Export
{
    /// <summary>
    /// The export of the tree to the online tree service's sync model (a Project): people with their names,
    /// sex and facts (a couple's facts on both partners), relationships, citations (with the facts they
    /// support), sources, repositories and media. The project is written to the file as JSON.
    /// </summary>
    public class VeldaniaSyncExportProvider : ExportProvider
    {
        /// <summary>The tree in the sync model, made by the last export.</summary>
        public Project Project { get; protected set; }

        protected override string EntryExtension => "xml";

        /// <summary>
        /// Cancelling during Generate gives null, so no file is written and false is returned;
        /// Project then holds that null.
        /// </summary>
        protected override bool Write(string file, List<KeyValuePair<string, string>> extras)
        {
            Project = Generate();
            if (Project == null || IsCancelling)
                return false;
            File.WriteAllText(file, JsonConvert.SerializeObject(Project));
            return true;
        }

        /// <summary>The files of the media to upload, by media ID (when IncludeMedia).</summary>
        public Dictionary<int, MediaFileToUpload> MediaToUpload { get; } = new Dictionary<int, MediaFileToUpload>();

        /// <summary>Writes each person's GUID as the person's client ID.</summary>
        public bool IncludeGUID { get; set; }

        /// <summary>
        /// Raised once when Generate starts, with the text shown while the data is prepared.
        /// </summary>
        public event EventHandler<ProcessEventArgs> ProcessingTextChanged;

        private Project Generate()
        {
            var db = Data.Db;
            var people = PeopleToWrite();
            var living = LivingPeople(people);
            ProcessingTextChanged?.Invoke(this, new ProcessEventArgs(GlobalStrings.PreparingDataToBeUploadedToAncestry));
            (int, int) Owner(object[] row) => (Convert.ToInt32(row[0]), Convert.ToInt32(row[1]));
            // Column 7 (Preferred) sets each Fact's Preferred flag, and preferred facts come first
            // for each owner.
            var facts = db.Query("SELECT LinkTableID, LinkID, ID, FactTypeID, Text, Date, (SELECT Name FROM Place WHERE ID = Fact.PlaceID), Preferred FROM Fact ORDER BY Preferred DESC, ID").ToLookup(Owner);
            var notes = db.Query("SELECT LinkTableID, LinkID, Text, ID FROM Note ORDER BY ID").ToLookup(Owner);
            var citations = db.Query("SELECT CitationLink.LinkTableID, CitationLink.LinkID, Citation.ID, Citation.MasterSourceID, Citation.Page FROM CitationLink "
                + "JOIN Citation ON Citation.ID = CitationLink.CitationID ORDER BY CitationLink.ID").ToLookup(Owner);
            var mediaLinks = db.Query("SELECT LinkTableID, LinkID, MediaFileID FROM MediaLink ORDER BY ID").ToLookup(Owner);
            // A person's Sex is taken from the Person row here, not from the Gender fact.
            var persons = db.Query("SELECT ID, PersonGUID, Sex, PreferredMediaFileID FROM Person ORDER BY ID").Where(row => people.Contains(Convert.ToInt32(row[0]))).ToList();
            // All couples are read; partners who are not written are missing from byId and are
            // skipped when couples are linked.
            var couples = db.Query("SELECT ID, Person1ID, Person2ID FROM Relationship ORDER BY ID").ToList();
            // Maps each couple ID to the IDs of its children.
            var children = db.Query("SELECT RelationshipID, PersonID FROM ChildRelationship ORDER BY ID").ToLookup(row => Convert.ToInt32(row[0]), row => Convert.ToInt32(row[1]));
            OnPreProcessingCompleted(persons.Count + couples.Count);

            var project = new Project
            {
                Id = Data.Settings.ProjectID.ToString(), Name = Path.GetFileNameWithoutExtension(Data.FileName), Operation = OperationType.Add,
                ProjectModificationDate = File.GetLastWriteTimeUtc(Data.FileName), ProjectSyncVersion = Data.NextDB.SyncVersionManager.Version
            };
            var byId = new Dictionary<int, Person>();
            var usedSources = new HashSet<int>();
            var usedMedia = new HashSet<int>();
            // A record's note is its first note by ID, or null when it has none; any further notes
            // are not exported.
            Note NoteOf(TableID table, int id) => notes[((int)table, id)].Select(n => new Note { Id = n[3].ToString(), Value = n[2] as string, Operation = OperationType.Add }).FirstOrDefault();

            // The facts of a record (of a person, or of a couple for both partners), with their citations and media.
            void AddFacts(Person person, TableID table, int owner)
            {
                foreach (var row in facts[((int)table, owner)])
                {
                    var type = (FactTypeID)Convert.ToInt32(row[3]);
                    // A fact's ID combines the person's ID with the fact's row ID, so a couple's
                    // fact copied to both partners gets two different IDs.
                    var fact = new Fact { Id = FactComposite.Create(person.Id, row[2].ToString()), Preferred = Convert.ToInt32(row[7]) != 0, Operation = OperationType.Add };
                    if (type == FactTypeID.Name)
                    {
                        // A name is split at '/': "John /Smith/ Jr" gives Given "John", Family
                        // "Smith" and Suffix "Jr"; with no slash, the whole text is Given.
                        var parts = (row[4] as string ?? string.Empty).Split('/');
                        fact.Token = FactTokenName.Name;
                        fact.Given = parts[0].Trim();
                        fact.Family = parts.Length > 1 ? parts[1].Trim() : null;
                        fact.Suffix = parts.Length > 2 ? parts[2].Trim() : null;
                    }
                    else if (type == FactTypeID.Gender)
                    {
                        Enum.TryParse(row[4] as string, true, out Sex sex);
                        fact.Token = FactTokenName.FT_local_designation;
                        fact.Value = sex.ToString();
                    }
                    else if (GedcomExportProvider.Tags.TryGetValue(type, out var tag))
                    {
                        fact.Token = SyncTransforms.Default.GetFactTokenName(type);
                        fact.Type = tag;
                        fact.Value = row[4] as string;
                        fact.Date = row[5] == null ? null : new Date { Value = row[5] as string };
                        fact.Place = row[6] == null ? null : new Place { Value = row[6] as string };
                    }
                    else
                    {
                        // A fact of an untagged type is skipped together with its citations and
                        // media.
                        continue;
                    }
                    person.Facts.Add(fact);
                    AddCitations(person, TableID.FACT, Convert.ToInt32(row[2]), fact.Id);
                    AddMedia(person, fact.Artifacts, TableID.FACT, Convert.ToInt32(row[2]));
                }
            }

            void AddCitations(Person person, TableID table, int owner, string factId)
            {
                foreach (var row in citations[((int)table, owner)])
                {
                    // A citation's ID combines person and citation, so a citation that supports
                    // several facts of one person is one Citation with one reference per fact;
                    // only its first appearance marks the source as used.
                    string id = CitationComposite.Create(person.Id, row[2].ToString());
                    var citation = person.Citations.FirstOrDefault(c => c.Id == id);
                    if (citation == null)
                    {
                        usedSources.Add(Convert.ToInt32(row[3]));
                        person.Citations.Add(citation = new Citation
                        {
                            Id = id, PersonId = person.Id, SourceId = row[3].ToString(), Page = row[4] as string, Operation = OperationType.Add,
                            Note = NoteOf(TableID.CITATION, Convert.ToInt32(row[2]))
                        });
                    }
                    // A citation on the person or couple itself (factId null) gets no reference.
                    if (factId != null)
                        citation.References.Add(new CitationReference { Id = id, PersonId = person.Id, FactId = factId, Operation = OperationType.Add });
                }
            }

            void AddMedia(Person person, List<ArtifactReference> references, TableID table, int owner)
            {
                // When IncludeMedia is off, no media is added or marked used.
                foreach (var mediaId in mediaLinks[((int)table, owner)].Select(row => Convert.ToInt32(row[2])).Where(m => IncludeMedia))
                {
                    usedMedia.Add(mediaId);
                    var reference = new ArtifactReference { Id = mediaId.ToString(), Operation = OperationType.Add };
                    reference.PersonReferences.Add(new PersonReference { Id = person.Id });
                    references.Add(reference);
                    // Media on a fact is also listed once among the person's artifacts.
                    if (references != person.Artifacts && person.Artifacts.All(a => a.Id != reference.Id))
                        person.Artifacts.Add(reference);
                }
            }

            foreach (var row in persons)
            {
                int id = Convert.ToInt32(row[0]);
                var person = new Person
                {
                    Id = id.ToString(), ClientId = IncludeGUID ? row[1] as string : null, Sex = (Sex)Convert.ToInt32(row[2]) == Sex.Male ? Sync.Data.Sex.Male
                        : (Sex)Convert.ToInt32(row[2]) == Sex.Female ? Sync.Data.Sex.Female : Sync.Data.Sex.Unknown, Operation = OperationType.Add
                };
                // A living person keeps its ID and sex but only a name fact with Given "Living"
                // and fact ID "0", and gets no citations, media or note.
                if (living.Contains(id))
                {
                    person.Facts.Add(new Fact { Id = FactComposite.Create(person.Id, "0"), Token = FactTokenName.Name, Given = "Living", Preferred = true, Operation = OperationType.Add });
                }
                else
                {
                    AddFacts(person, TableID.PERSON, id);
                    AddCitations(person, TableID.PERSON, id, null);
                    AddMedia(person, person.Artifacts, TableID.PERSON, id);
                    person.Note = NoteOf(TableID.PERSON, id);
                    // The preferred picture becomes ImageId and is added to the person's artifacts
                    // when it is not already linked.
                    if (row[3] != null && Convert.ToInt32(row[3]) != 0 && IncludeMedia)
                    {
                        person.ImageId = row[3].ToString();
                        usedMedia.Add(Convert.ToInt32(row[3]));
                        if (person.Artifacts.All(a => a.Id != person.ImageId))
                            person.Artifacts.Add(new ArtifactReference { Id = person.ImageId, Operation = OperationType.Add });
                    }
                }
                // byId holds the written people, so that couples and children can be linked to
                // them next.
                byId[id] = person;
                project.People.Add(person);
                Count(Counter.Individuals);
                OnRecordsProcessed(NumItems);
                // Cancelling returns null, which makes Write return false.
                if (IsCancelling)
                    return null;
            }

            foreach (var row in couples)
            {
                int id = Convert.ToInt32(row[0]);
                // A partner who was not written stays null.
                byId.TryGetValue(Convert.ToInt32(row[1]), out var first);
                byId.TryGetValue(Convert.ToInt32(row[2]), out var second);
                // Every relationship of this couple takes the couple's ID as both Id and FamilyId;
                // nothing is added when either side is missing.
                void Relate(Person person, Person relative, Role role)
                {
                    if (person != null && relative != null)
                        person.Relationships.Add(new Relationship { Id = id.ToString(), FamilyId = id.ToString(), Source = person.Id, Target = relative.Id, Role = role, Nature = RelationshipNature.Birth, Operation = OperationType.Add });
                }
                Relate(first, second, Role.Spouse);
                Relate(second, first, Role.Spouse);
                // The couple's facts and citations go onto each written partner who is not living.
                foreach (var partner in new[] { first, second }.Where(p => p != null && !living.Contains(int.Parse(p.Id))))
                {
                    AddFacts(partner, TableID.RELATIONSHIP, id);
                    AddCitations(partner, TableID.RELATIONSHIP, id, null);
                }
                // Children who were not written are skipped. The first partner is linked as Father
                // and the second as Mother, by position, and each link is added both ways.
                foreach (var child in children[id].Where(byId.ContainsKey).Select(c => byId[c]))
                {
                    Relate(child, first, Role.Father);
                    Relate(child, second, Role.Mother);
                    Relate(first, child, Role.Child);
                    Relate(second, child, Role.Child);
                }
                Count(Counter.Families);
                OnRecordsProcessed(NumItems);
            }

            // With IncludeOnlySelectedItems, only sources cited by the written people are kept.
            var sources = db.Query("SELECT ID, Title, RepositoryID FROM MasterSource ORDER BY ID").Where(row => !IncludeOnlySelectedItems || usedSources.Contains(Convert.ToInt32(row[0]))).ToList();
            project.Sources.AddRange(sources.Select(row => new Source
            {
                Id = row[0].ToString(), Title = row[1] as string, RepositoryId = row[2] == null || Convert.ToInt32(row[2]) == 0 ? null : row[2].ToString(),
                Note = NoteOf(TableID.SOURCE, Convert.ToInt32(row[0])), Operation = OperationType.Add
            }));
            // The repositories kept are those the written sources point to.
            var usedRepositories = new HashSet<string>(project.Sources.Select(s => s.RepositoryId));
            project.Repositories.AddRange(db.Query("SELECT ID, Name FROM Repository ORDER BY ID").Where(row => !IncludeOnlySelectedItems || usedRepositories.Contains(row[0].ToString()))
                .Select(row => new Repository { Id = row[0].ToString(), Name = row[1] as string, Address = NoteOf(TableID.REPOSITORY, Convert.ToInt32(row[0]))?.Value, Operation = OperationType.Add }));
            foreach (var row in db.Query("SELECT ID, FileName, Caption FROM MediaFile ORDER BY ID").Where(row => IncludeMedia && (!IncludeOnlySelectedItems || usedMedia.Contains(Convert.ToInt32(row[0])))))
            {
                var path = string.IsNullOrEmpty(row[1] as string) ? null : Path.GetFullPath(Path.Combine(Data.MediaDirectory, (string)row[1]));
                // With no caption, the name falls back to the file name, or to null when there is
                // no path.
                project.Artifacts.Add(new Artifact { Id = row[0].ToString(), Name = row[2] as string ?? Path.GetFileName(path), Location = path, IsTreeOwned = true, Operation = OperationType.Add });
                // A file that is not there goes too: its upload fails, and the failure lists it with the tree's problematic media.
                if (path != null)
                    MediaToUpload[Convert.ToInt32(row[0])] = new MediaFileToUpload { LocalFilePath = path, WatermarkOptions = UseWatermarkForMedia };
            }

            int home = (int)Data.HomePerson;
            // The home person becomes the root only when that person was written.
            project.RootPerson = byId.ContainsKey(home) ? home.ToString() : null;
            // Statistics are worked out from the finished project, so this step comes after
            // everything else is added.
            project.Statistics = Statistics.CalculateStatistics(project);
            return project;
        }
    }

    /// <summary>A media file to upload: where it is and how to watermark it.</summary>
    public class MediaFileToUpload
    {
        public string LocalFilePath { get; set; }

        public object WatermarkOptions { get; set; }
    }

    /// <summary>The sync export that writes its project to a file (bulk, or the changes since the last sync).</summary>
    public class VeldaniaSyncExportGenerator : VeldaniaSyncExportProvider
    {
        /// <summary>The sync of the open tree; an incremental export needs it.</summary>
        public SyncManager SyncManager { get; set; }

        /// <summary>Only the project is wanted (an upload); the file is still written.</summary>
        public bool GenerateProjectOnly { get; set; }

        /// <summary>The project file written.</summary>
        public string ProjectDataFile => FileName;

        /// <summary>A bulk export of the whole tree, with its living people and media (the test export of the debug formats).</summary>
        public void ConfigForBulkExportTest()
        {
            SelectedPeople = null;
            IncludeLivingPeople = true;
            // With media on, Generate fills the project's artifacts and MediaToUpload.
            IncludeMedia = true;
        }
    }
}
