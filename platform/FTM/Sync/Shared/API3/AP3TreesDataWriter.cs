/*
 * Turns a sync project into the requests that fill a newly created online tree, and writes the
 * online IDs from the answers back into the project. WriteData must come first, because its tree
 * ID ends every temporary Gid ("id:kind:tree"; kind 1 is a person, 2 a citation, 3 a source, 4 a
 * repository and 5 media). The Create* methods that take a whole list hand it out in batches
 * through one shared cursor and return null once the list is used up, so ClearIndex has to run
 * before switching to another list. The Update* methods copy online IDs into the project and fill
 * the repository, source and citation Gid maps that later requests read, so repositories go before
 * sources and sources before citations. MapGid must hold the people's online Gids before
 * citations, person data, the root person and crops are built, since each of these skips people
 * missing from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Shared;
using FTM.Sync.Data;
using Sync.ATM3;
using Sync.ATM3.Model;
using WebServiceProxies.API3;
using Person = FTM.Sync.Data.Person;
using Sex = FTM.Sync.Data.Sex;

namespace FTM.Sync.Shared.API3
{
    /// <summary>The facts a person request leaves out (none are left out now).</summary>
    public class DummyFactList : List<Fact>
    {
    }

    /// <summary>A project to upload and the answer of the service that made its tree.</summary>
    public class API3ProvideData
    {
        public API3ProvideData(Project project, CreateTreeResponse response)
        {
            Project = project;
            Response = response;
        }

        public Project Project { get; }

        public CreateTreeResponse Response { get; }
    }

    /// <summary>
    /// Builds the requests that put a sync project into a new online tree, a batch at a time (each Create*
    /// call gives the next batch, null when all is sent; ClearIndex starts again), and writes the online IDs
    /// the answers give back into the project. New records go with temporary Gids ("id:kind:tree"); a
    /// person's is "localId:1:tree" (MapGid maps it to the person's online Gid).
    /// </summary>
    public class AP3TreesDataWriter
    {
        /// <summary>
        /// Items per batch handed out by Next; for example, 120 sources go out as 50, 50 and 20,
        /// and the fourth call gives null.
        /// </summary>
        private const int BatchSize = 50;
        private readonly object _lock = new object();
        /// <summary>
        /// Next's position in whatever list it is given; one cursor serves all lists and is guarded
        /// by _lock, so a second list without ClearIndex starts part way in.
        /// </summary>
        private int _index;
        /// <summary>
        /// Never null after the MapGid setter runs, since it turns null into an empty map.
        /// </summary>
        private Dictionary<string, Gid> _mapGid = new Dictionary<string, Gid>();

        public AP3TreesDataWriter(SchemaType schema)
        {
            Schema = schema;
        }

        public SchemaType Schema { get; }

        public long TreeID { get; private set; }

        public Project Project { get; set; }

        /// <summary>The uploaded media files' IDs by the artifacts' IDs.</summary>
        public Dictionary<string, string> MediaIDAmt { get; set; } = new Dictionary<string, string>();

        /// <summary>The people's online Gids by their temporary ones; setting it gives the project's people their online IDs.</summary>
        public Dictionary<string, Gid> MapGid
        {
            get => _mapGid;
            set
            {
                // Null becomes an empty map, so other lookups need no null check.
                _mapGid = value ?? new Dictionary<string, Gid>();
                // People whose temporary Gid is not in the map keep their AmtId; with no Project,
                // nothing is written.
                foreach (var person in Project?.People ?? new List<Person>())
                {
                    if (_mapGid.TryGetValue(TempPerson(person.Id), out var gid))
                        person.AmtId = gid.Id;
                }
            }
        }

        /// <summary>The online IDs of the placeholder people's names.</summary>
        public Dictionary<string, string> MapAtrributEmptyToClean { get; set; }

        /// <summary>The citations (online Gid, citation ID, quality) of each fact, by the fact's ID.</summary>
        public Dictionary<string, List<Tuple<string, string, int>>> FactToCitations { get; set; }

        public Dictionary<string, List<string>> FactToCitationsDeleted { get; set; }

        public void ClearIndex()
        {
            // Resets the shared cursor; without it, the next list would resume at the last list's
            // position.
            lock (_lock)
                _index = 0;
        }

        public API3CreateTreeRequest CreateAddTreeRequest(Project project, SyncImportOptions options)
        {
            // The options' name and description win over the project's when they are set; IsPublic
            // comes from the options only.
            return new API3CreateTreeRequest { Name = options.TreeName ?? project.Name, Description = options.TreeDescription ?? project.Description, IsPublic = options.IsPublic };
        }

        public void WriteData(API3ProvideData data)
        {
            // Every temporary Gid built after this ends with this ID.
            TreeID = data.Response.TreeId;
            Project = data.Project;
        }

        public API3UpdateContainerRequest CreateOrModifyMediaRequest(List<Artifact> artifacts, object options = null)
        {
            // Only artifacts already uploaded (present in MediaIDAmt) are sent; the filter runs on
            // each call, so the cursor indexes into the filtered list.
            var batch = Next(artifacts.Where(a => MediaIDAmt.ContainsKey(a.Id)).ToList());
            return batch == null ? null : Request(new Container { Media = batch.Select(a => new Media { Gid = Temp(a.Id, 5), MediaId = MediaIDAmt[a.Id], Title = a.Name }).ToList() });
        }

        public API3UpdateContainerRequest CreateRepositories(List<Repository> repositories)
        {
            var batch = Next(repositories);
            // The answer's map is keyed by these kind-4 temporary Gids, which
            // UpdateProjectRepositories reads back.
            return batch == null ? null : Request(new Container { Repositories = batch.Select(r => new TreeRepository { Gid = Temp(r.Id, 4), Name = r.Name, Address = r.Address }).ToList() });
        }

        /// <summary>Gives the repositories their online IDs; repositoryGids gets their Gids by their IDs.</summary>
        public void UpdateProjectRepositories(Dictionary<string, Gid> map, ref Project project, ref Dictionary<string, string> repositoryGids)
        {
            foreach (var repository in project.Repositories)
            {
                // Repositories whose temporary Gid is missing from the answer are left unchanged.
                if (map.TryGetValue(Temp(repository.Id, 4).V, out var gid))
                {
                    repository.AmtId = gid.Id;
                    // Stored as the Gid text so that CreateSources can link sources to their
                    // repository.
                    repositoryGids[repository.Id] = gid.V;
                }
            }
        }

        public API3UpdateContainerRequest CreateSources(List<Source> sources, Dictionary<string, string> repositoryGids)
        {
            var batch = Next(sources);
            // A source with no repository, or whose repository has no entry in repositoryGids yet,
            // goes without Rgid, so UpdateProjectRepositories must fill that map first.
            return batch == null ? null : Request(new Container
            {
                Sources = batch.Select(s => new TreeSource
                {
                    Gid = Temp(s.Id, 3), Title = s.Title, Author = s.Author, Publisher = s.Publisher, Note = s.Note?.Value,
                    Rgid = s.RepositoryId != null && repositoryGids.TryGetValue(s.RepositoryId, out var rgid) ? new Gid(rgid) : null
                }).ToList()
            });
        }

        /// <summary>Gives the sources their online IDs; sourceGids gets their Gids by their IDs.</summary>
        public void UpdateProjectSources(Dictionary<string, Gid> map, ref Project project, ref Dictionary<string, string> sourceGids)
        {
            foreach (var source in project.Sources)
            {
                if (map.TryGetValue(Temp(source.Id, 3).V, out var gid))
                {
                    source.AmtId = gid.Id;
                    // CreatePersonCitations reads this to link each citation to its source.
                    sourceGids[source.Id] = gid.V;
                }
            }
        }

        /// <summary>The placeholder people (their names only) of people[start, end).</summary>
        public API3CreatePersonsRequest CreatePersonsRequest(List<Person> people, long treeId, int start, int end)
        {
            // An empty or out-of-range slice gives null; an end past the list is cut to its
            // length, so 120 people with start 100 and end 150 give 20.
            if (start >= Math.Min(end, people.Count))
                return null;
            // A treeId of 0 falls back to the tree set by WriteData.
            var request = new API3CreatePersonsRequest { TreeId = treeId != 0 ? treeId : TreeID };
            for (int i = start; i < Math.Min(end, people.Count); i++)
            {
                // Each placeholder has only a name made of the upload prefix, with name ID "n"
                // plus the local ID; the real names are sent later by
                // GetPersonsRequestContainerList.
                request.Persons.Add(new TreePerson { Gid = new Gid(TempPerson(people[i].Id)), Names = { new PersonNameItem { Id = "n" + people[i].Id, G = GlobalStrings.UploadingPersonFakePrefix } } });
            }
            return request;
        }

        /// <summary>
        /// The next batch of the people's citations to add; updatePersonRelations gets the same citations as
        /// changes (sent once they have their Gids). citationIds gets the citations' IDs by their temporary Gids.
        /// </summary>
        public API3UpdateContainerRequest CreatePersonCitations(List<Person> people, Dictionary<string, string> sourceGids, ref Dictionary<string, string> citationIds,
            ref API3UpdateContainerRequest updatePersonRelations, ref Dictionary<string, string> citationsAttributes)
        {
            // Flattens every mapped person's citations into (person, citation) pairs and then
            // batches the pairs, so one batch can split a person's citations.
            var batch = Next(people.Where(p => MapGid.ContainsKey(TempPerson(p.Id))).SelectMany(p => p.Citations.Select(c => Tuple.Create(p, c))).ToList());
            if (batch == null)
                return null;
            var added = new List<TreeCitation>();
            var changed = new List<TreeCitation>();
            foreach (var (person, citation) in batch)
            {
                // Colons in the citation ID become dashes before the kind-2 suffix is added, so
                // the temporary Gid keeps only the colons its own format adds.
                var item = new TreeCitation
                {
                    Gid = Temp(citation.Id.Replace(':', '-'), 2), Pgid = MapGid[TempPerson(person.Id)], Page = citation.Page, Note = citation.Note?.Value,
                    Sgid = citation.SourceId != null && sourceGids.TryGetValue(citation.SourceId, out var sgid) ? new Gid(sgid) : null
                };
                // Lets UpdateProjectCitations turn the answer's temporary Gids back into citation
                // IDs.
                citationIds[item.Gid.V] = citation.Id;
                added.Add(item);
                changed.Add(new TreeCitation { Gid = item.Gid, Us = EntityBase.UsEnum.Replace, Pgid = item.Pgid, Sgid = item.Sgid, Page = item.Page, Note = item.Note });
            }
            // Overwritten on every call, so it holds only this batch's Replace copies.
            updatePersonRelations = Request(new Container { Citations = changed });
            return Request(new Container { Citations = added });
        }

        /// <summary>Gives the citations their online IDs, and tells the citations (online Gid, ID, quality) of each fact.</summary>
        public void UpdateProjectCitations(Dictionary<string, Gid> map, Dictionary<string, string> citationIds, ref Project project, ref Dictionary<string, string> citationsAttributes,
            ref Dictionary<string, List<Tuple<string, string, int>>> factToCitations, ref Dictionary<string, List<string>> factToCitationsDeleted)
        {
            // Rekeys the answer by citation ID and drops entries for other kinds of records.
            var gids = map.Where(m => citationIds.ContainsKey(m.Key)).ToDictionary(m => citationIds[m.Key], m => m.Value);
            foreach (var citation in project.People.SelectMany(p => p.Citations))
            {
                if (!gids.TryGetValue(citation.Id, out var gid))
                    continue;
                citation.AmtId = gid.Id;
                foreach (var reference in citation.References)
                {
                    if (!factToCitations.TryGetValue(reference.FactId, out var list))
                        factToCitations[reference.FactId] = list = new List<Tuple<string, string, int>>();
                    // A quality that isn't a number is stored as 0.
                    int.TryParse(reference.Quality, out int quality);
                    // Each call appends, so running it twice over the same answer lists each
                    // citation twice.
                    list.Add(Tuple.Create(gid.V, citation.Id, quality));
                }
            }
        }

        /// <summary>
        /// The requests that give people[start, end) their data: names, sex, facts (with their citations), media
        /// and relatives (a couple's facts go with the spouse). People that failed before are left out.
        /// </summary>
        public List<API3UpdateContainerRequest> GetPersonsRequestContainerList(List<Person> people, ref API3UpdateContainerRequest personsRequest2, ref Dictionary<string, string> mediaIds,
            ref List<API3UpdateContainerRequest> toUpdatePersonFactCitationIds, bool onlyChanged, string sessionId, out DummyFactList dummyFacts, HashSet<Gid> failedPersons, int start, int end)
        {
            dummyFacts = new DummyFactList();
            var persons = new List<TreePerson>();
            // Maps each fact's own ID to the people who hold it, taken from the whole project when
            // one is set; a fact held by two people is a couple's fact.
            var owners = (Project?.People ?? people).SelectMany(p => p.Facts.Select(f => (Fact: Plain(f.Id), Person: p.Id))).ToLookup(x => x.Fact, x => x.Person);
            for (int i = start; i < Math.Min(end, people.Count); i++)
            {
                var person = people[i];
                // People with no online Gid, or whose earlier update failed, are skipped.
                if (!MapGid.TryGetValue(TempPerson(person.Id), out var gid) || failedPersons?.Contains(gid) == true)
                    continue;
                var item = new TreePerson { Gid = gid, Us = EntityBase.UsEnum.Replace, Note = person.Note?.Value };
                foreach (var fact in person.Facts)
                {
                    if (fact.Token == FactTokenName.Name)
                    {
                        // The first name and every preferred name go to the front, and other names
                        // after the first are dropped; for example, A, then preferred B, then C
                        // gives B, A.
                        if (item.Names.Count == 0 || fact.Preferred)
                            item.Names.Insert(0, new PersonNameItem { Id = Attribute(fact), G = fact.Given, S = fact.Family });
                    }
                    else if (fact.Token == FactTokenName.FT_local_designation)
                    {
                        // This token is sent as a gender: the value's first letter in upper case,
                        // or U when the value is empty; for example, "female" gives F.
                        item.Genders.Add(new GenderItem { Id = Attribute(fact), V = string.IsNullOrEmpty(fact.Value) ? "U" : fact.Value.Substring(0, 1).ToUpperInvariant() });
                    }
                    else if (owners[Plain(fact.Id)].Count() < 2)
                    {
                        // Only facts held by fewer than two people are sent as the person's own
                        // events; a fact missing from the lookup counts as having no holders and
                        // is sent here too.
                        item.Events.Add(Event(fact));
                    }
                }
                // Without a gender fact, the gender comes from Sex, and anything but male or
                // female gives U.
                if (item.Genders.Count == 0)
                    item.Genders.Add(new GenderItem { Id = "g" + person.Id, V = person.Sex == Sex.Male ? "M" : person.Sex == Sex.Female ? "F" : "U" });
                // Children are left out, as are relatives with no online Gid, so each link is sent
                // from the parent's or spouse's side only.
                foreach (var relationship in person.Relationships.Where(r => r.Role != Role.Child && MapGid.ContainsKey(TempPerson(r.Target))))
                {
                    // Any role other than father or mother is sent as S.
                    var relative = new RelativeItem { Gid = MapGid[TempPerson(relationship.Target)], T = relationship.Role == Role.Father ? "F" : relationship.Role == Role.Mother ? "M" : "S" };
                    // Only the spouse with the ordinally smaller ID carries the couple's facts, so
                    // each shared fact is sent once.
                    if (relationship.Role == Role.Spouse && string.CompareOrdinal(person.Id, relationship.Target) < 0)
                    {
                        // Looks in the slice first and then in the project; if no partner is
                        // found, there are no shared facts.
                        var partner = people.Concat(Project?.People ?? people).FirstOrDefault(p => p.Id == relationship.Target);
                        var shared = new HashSet<string>(partner?.Facts.Select(f => Plain(f.Id)) ?? new string[0]);
                        // Shared facts are those held by more than one person and also held by the
                        // partner.
                        relative.Events = person.Facts.Where(f => owners[Plain(f.Id)].Count() > 1 && shared.Contains(Plain(f.Id))).Select(Event).ToList();
                    }
                    item.Relatives.Add(relative);
                }
                // Only artifacts that are already uploaded are linked.
                item.MediaGids = person.Artifacts.Where(a => MediaIDAmt.ContainsKey(a.Id)).Select(a => GidHelper.Create(MediaIDAmt[a.Id], GidHelper.MediaType, TreeID)).ToList();
                persons.Add(item);
            }
            // Gives an empty list, not null, when every person was skipped.
            return persons.Count == 0 ? new List<API3UpdateContainerRequest>() : new List<API3UpdateContainerRequest> { Request(new Container { Persons = persons }) };
        }

        public API3UpdateContainerRequest GetUpdateRootPersonRequst(string rootPerson, int version, object options = null)
        {
            // Gives null when the root person has no online Gid.
            return MapGid.TryGetValue(TempPerson(rootPerson), out var gid)
                ? Request(new Container { Trees = new List<TreeItem> { new TreeItem { Gid = new Gid(GidHelper.GenerateTreeGID(TreeID)), Us = EntityBase.UsEnum.Replace, RootPersonGid = gid } } })
                : null;
        }

        public API3UpdateContainerRequest GetUpdateTreeRequest(Project project, SyncImportOptions options)
        {
            // Unlike CreateAddTreeRequest, the description comes from the options only.
            return Request(new Container { Trees = new List<TreeItem> { new TreeItem { Gid = new Gid(GidHelper.GenerateTreeGID(TreeID)), Us = EntityBase.UsEnum.Replace, Name = options.TreeName ?? project.Name, Description = options.TreeDescription } } });
        }

        /// <summary>The requests that tag each person's portrait with the part of it that shows the person.</summary>
        public List<API3CreateMediaTagsRequest> UpdateOrCreateCrops(List<CropRect> crops)
        {
            var requests = new List<API3CreateMediaTagsRequest>();
            foreach (var crop in crops)
            {
                // The crop is skipped when there is no project or no person with that ID.
                var person = Project?.People.FirstOrDefault(p => p.Id == crop.Id);
                // Needs the portrait uploaded and the person mapped; the rectangle is sent as
                // X,Y,Width,Height.
                if (person?.ImageId != null && MediaIDAmt.TryGetValue(person.ImageId, out var media) && MapGid.TryGetValue(TempPerson(person.Id), out var gid))
                    requests.Add(new API3CreateMediaTagsRequest { Tags = { new MediaTag { MediaGid = GidHelper.Create(media, GidHelper.MediaType, TreeID), PersonGid = gid, Rect = crop.X + "," + crop.Y + "," + crop.Width + "," + crop.Height } } });
            }
            return requests;
        }

        /// <summary>Gives the people, their facts and the artifacts their online IDs (attributes: the facts' online IDs by their temporary ones).</summary>
        public void UpdateProject(Dictionary<string, string> attributes, ref Project project)
        {
            // Setting the property to itself runs its setter again, which gives the people their
            // online IDs.
            MapGid = MapGid;
            foreach (var person in project.People)
            {
                foreach (var fact in person.Facts)
                {
                    // The keys are Attribute IDs, the same ones the person requests sent.
                    if (attributes.TryGetValue(Attribute(fact), out var id))
                        fact.AmtId = id;
                }
            }
            foreach (var artifact in project.Artifacts)
            {
                if (MediaIDAmt.TryGetValue(artifact.Id, out var media))
                    artifact.AmtId = media;
            }
        }

        private EventItem Event(Fact fact)
        {
            // Citation Gids come from the map UpdateProjectCitations filled, keyed by the full
            // fact ID; a fact with no citations gets an empty list.
            var citations = FactToCitations != null && FactToCitations.TryGetValue(fact.Id, out var list) ? list.Select(c => new Gid(c.Item1)).ToList() : new List<Gid>();
            return new EventItem { Id = Attribute(fact), T = fact.Type, D = fact.Date?.Value, P = fact.Place?.Value, Desc = fact.Value, CitationGids = citations };
        }

        /// <summary>
        /// For example, fact ID 12:7 gives a12-7; this text names a fact both in requests and in
        /// the answer's attributes.
        /// </summary>
        private static string Attribute(Fact fact) => "a" + fact.Id.Replace(':', '-');

        /// <summary>The fact's own ID (the part after the person's).</summary>
        private static string Plain(string compositeId)
        {
            var fact = new FactComposite();
            fact.ParseFact(compositeId);
            return fact.Id;
        }

        /// <summary>
        /// For example, ID 17 in tree 42 gives 17:1:42.
        /// </summary>
        private string TempPerson(string id) => id + ":1:" + TreeID;

        /// <summary>
        /// For example, Temp("9", 4) in tree 42 gives 9:4:42.
        /// </summary>
        private Gid Temp(string id, int kind) => new Gid(id + ":" + kind + ":" + TreeID);

        private static API3UpdateContainerRequest Request(Container container)
        {
            // Every container is marked 3.0, and its request may be retried.
            container.Version = "3.0";
            return new API3UpdateContainerRequest { Container = container, UpdateContainerCanBeRetry = true };
        }

        /// <summary>The next batch of the list, or null when all of it was given.</summary>
        private List<T> Next<T>(List<T> items)
        {
            lock (_lock)
            {
                // A null list counts as used up.
                if (items == null || _index >= items.Count)
                    return null;
                var batch = items.Skip(_index).Take(BatchSize).ToList();
                // Advances by the batch's actual size, so the last, shorter batch ends the list.
                _index += batch.Count;
                return batch;
            }
        }
    }
}
