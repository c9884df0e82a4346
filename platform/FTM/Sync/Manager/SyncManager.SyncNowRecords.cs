/*
 * Runs the record part of a three-way sync between the desktop tree file and an online tree.
 * CompareRecords sorts repositories, sources, media, citations and people's media links into two
 * change sets: one for the online side and one for the tree file. Records that need a decision
 * also go into the conflicts. The generic Compare holds the three-way rule and uses a string of
 * compared fields for each kind to tell which side changed. ApplyRecordsToOnline and
 * ApplyRecordsToTree then replay the changes that win, each adding new IDs to a shared mappings
 * list so that kinds applied later can resolve links to records created earlier in the same run.
 * The tree side also returns the media files it still has to download.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using FTM.Data.NextDB.SQLite;
using FTM.Sync.Data;
using FTM.Sync.Shared;
using Sync.ATM3.JSON;
using WebServiceProxies;
using WebServiceProxies.API3;
using TableID = FTM.Data.NextDB.NextDbUtil.TableID;

namespace FTM.Sync.Manager
{
    /// <summary>
    /// Sync now's part for the records beside people: repositories, sources, citations (with their notes) and
    /// media, compared on the three sides as the facts are (a record both sides changed differently is a
    /// conflict), and the people's media links.
    /// </summary>
    public partial class SyncManager
    {
        /// <summary>
        /// ftmChanges collects local changes bound for the online tree, and amtChanges collects
        /// online changes bound for the tree file. Online records are first turned into the local
        /// record types so that one Compare handles every kind.
        /// </summary>
        private void CompareRecords(Project local, OnlineTree baseTree, OnlineTree online, Project ftmChanges, Project amtChanges, ConflictCollection conflicts)
        {
            // Numeric IDs are desktop IDs and are mapped to online IDs; any other ID is taken as
            // already online and passes through unchanged.
            string Gid(string kind, string id) => int.TryParse(id, out int n) ? GetAmtId(kind, n) : id;
            string Ftm(string kind, string gid)
            {
                // A null gid yields 0 and so comes back as null. An online ID with no desktop
                // mapping is returned as it is, which keeps it apart from numeric desktop IDs.
                int id = gid == null ? 0 : GetFtmId(kind, gid);
                return id == 0 ? gid : id.ToString();
            }
            List<Repository> Repositories(OnlineTree tree) => tree.Repositories.Select(r => new Repository { AmtId = r.Gid, Name = r.Name, Address = r.Address }).ToList();
            // RepositoryId holds the desktop ID where a mapping exists, which matches how local
            // sources hold it.
            List<Source> Sources(OnlineTree tree) => tree.Sources.Select(s => new Source { AmtId = s.Gid, Title = s.Title, Note = ToNote(s.Note), RepositoryId = Ftm("Repository", s.RepositoryGid) }).ToList();
            List<Artifact> Media(OnlineTree tree) => tree.Media.Select(m => new Artifact { AmtId = m.Gid, Name = m.Title, Location = m.FileName }).ToList();
            List<Citation> Citations(OnlineTree tree)
            {
                // Maps each citation's online ID to every (person, fact) pair that cites it.
                // Family facts are charged to the father, or to the mother when there is no
                // father.
                var cited = tree.Persons.SelectMany(p => p.Facts.Select(f => (Person: p.Gid, Fact: f)))
                    .Concat(tree.Families.SelectMany(family => family.Facts.Select(f => (Person: family.FatherGid ?? family.MotherGid, Fact: f))))
                    .SelectMany(x => x.Fact.CitationGids.Select(c => (Citation: c, x.Person, x.Fact.Gid))).ToLookup(x => x.Citation);
                return tree.Citations.Select(c =>
                {
                    // A citation that no fact cites gets the default tuple, whose null Person
                    // makes PersonId null.
                    var citation = new Citation { AmtId = c.Gid, SourceId = Ftm("Source", c.SourceGid), Page = c.Page, Note = ToNote(c.Note), PersonId = Ftm("Person", cited[c.Gid].FirstOrDefault().Person) };
                    // One reference per citing fact, holding that fact's online ID.
                    citation.References.AddRange(cited[c.Gid].Select(x => new CitationReference { AmtId = x.Gid }));
                    return citation;
                }).ToList();
            }
            // Locally, a citation shared by several people appears once per person. Grouping by
            // the numeric ID makes one record from the first copy's fields plus every copy's
            // references, so the citation is compared only once.
            var mine = local.People.SelectMany(p => p.Citations).GroupBy(c => LocalId(c.Id)).Select(g =>
            {
                var citation = new Citation { Id = g.Key.ToString(), PersonId = g.First().PersonId, SourceId = g.First().SourceId, Page = g.First().Page, Note = g.First().Note };
                citation.References.AddRange(g.SelectMany(c => c.References));
                return citation;
            }).ToList();
            // Finds or creates the merge entry for a person, so that citation conflicts are
            // grouped under their person.
            PersonConflict ConflictOf(string personId)
            {
                var conflict = conflicts.People.FirstOrDefault(c => c.Person.Id == personId);
                if (conflict == null)
                    conflicts.People.Add(conflict = new PersonConflict { Person = new Person { Id = personId, AmtId = Gid("Person", personId), Operation = OperationType.Merge } });
                return conflict;
            }

            // Each field string joins the compared values with '|'. Two records count as equal
            // only when these strings match, so IDs and fields left out never raise a change.
            Compare("Repository", local.Repositories, Repositories(baseTree), Repositories(online), r => r.Name + "|" + r.Address,
                ftmChanges.Repositories.Add, amtChanges.Repositories.Add, (f, a) => conflicts.Repositories.Add(new RepositoryConflict(f, a)));
            // The repository is compared through Gid, so a local desktop ID and the online side's
            // ID (desktop where mapped, online otherwise) give the same text.
            Compare("Source", local.Sources, Sources(baseTree), Sources(online), s => s.Title + "|" + s.Note?.Value + "|" + Gid("Repository", s.RepositoryId),
                ftmChanges.Sources.Add, amtChanges.Sources.Add, (f, a) => conflicts.Sources.Add(new SourceConflict(f, a)));
            Compare("Media", local.Artifacts, Media(baseTree), Media(online), m => m.Name,
                ftmChanges.Artifacts.Add, amtChanges.Artifacts.Add, (f, a) => conflicts.Artifacts.Add(new ArtifactConflict(f, a)));
            // Citations are filed under their person in each change set, creating that person's
            // entry if needed.
            Compare("Citation", mine, Citations(baseTree), Citations(online), c => c.Page + "|" + c.Note?.Value + "|" + Gid("Source", c.SourceId),
                c => PersonOf(ftmChanges, c.PersonId).Citations.Add(c), c => PersonOf(amtChanges, c.PersonId).Citations.Add(c),
                (f, a) => ConflictOf(f.PersonId).Citations.Add(new CitationConflict(f, a)));

            // The media links of people: added or removed on one side since the last sync.
            foreach (var person in local.People)
            {
                // A null gid means the person has never been synced, so before and now both stay
                // empty.
                string gid = Gid("Person", person.Id);
                var before = baseTree.Persons.FirstOrDefault(p => p.Gid == gid)?.MediaGids ?? new List<string>();
                var now = online.Persons.FirstOrDefault(p => p.Gid == gid)?.MediaGids ?? new List<string>();
                var links = person.Artifacts.Select(a => Tuple.Create(a.Id, Gid("Media", a.Id))).ToList();
                // A local link goes online when the person or the media item has no online ID yet,
                // or when the media is in neither the base list nor the online list. A link
                // present online but not in the base was added on both sides and is not sent.
                foreach (var link in links.Where(l => gid == null || l.Item2 == null || !before.Contains(l.Item2) && !now.Contains(l.Item2)))
                    PersonOf(ftmChanges, person.Id).Artifacts.Add(Link(link.Item1, link.Item2, person.Id, OperationType.Add));
                // Deleted locally: linked at the last sync, still linked online, but no longer
                // linked on the desktop.
                foreach (var removed in before.Where(g => now.Contains(g) && links.All(l => l.Item2 != g)))
                    PersonOf(ftmChanges, person.Id).Artifacts.Add(Link(Ftm("Media", removed), removed, person.Id, OperationType.Delete));
                // Online changes for the tree: links added online that the desktop lacks, and
                // links removed online that the desktop still has. Example with before {M1, M2},
                // now {M2, M3} and local {M1}: M3 is added and M1 removed in the tree file, while
                // M2, which the desktop dropped, is removed online by the loop above.
                foreach (var changed in now.Where(g => !before.Contains(g) && links.All(l => l.Item2 != g)).Select(g => Tuple.Create(g, OperationType.Add))
                    .Concat(before.Where(g => !now.Contains(g) && links.Any(l => l.Item2 == g)).Select(g => Tuple.Create(g, OperationType.Delete))))
                    PersonOf(amtChanges, person.Id).Artifacts.Add(Link(Ftm("Media", changed.Item1), changed.Item1, person.Id, changed.Item2));
            }
            // This loop only walks people already in the tree file. So each person added from
            // online gets an Add link for every media item they have online, keyed by their online
            // ID since they have no desktop ID yet.
            foreach (var person in amtChanges.People.Where(p => p.Operation == OperationType.Add).ToList())
                person.Artifacts.AddRange(online.Persons.First(p => p.Gid == person.AmtId).MediaGids.Select(g => Link(Ftm("Media", g), g, person.AmtId, OperationType.Add)));
        }

        /// <summary>A person's link to a media item (Id: the local one, where there is one) added or removed, as the change log's details read it.</summary>
        private static ArtifactReference Link(string id, string gid, string personId, OperationType operation)
        {
            // The media record itself is only merged; the Add or Delete is carried by the person
            // reference. A non-numeric id is dropped, so Id holds only desktop IDs.
            var link = new ArtifactReference { Id = int.TryParse(id, out _) ? id : null, AmtId = gid, Operation = OperationType.Merge };
            link.PersonReferences.Add(new PersonReference { Id = personId, Operation = operation });
            return link;
        }

        /// <summary>
        /// Compares the records of one kind: the local ones (desktop IDs) against the base and the online ones
        /// (online IDs); the changes of each side go to toOnline or toTree, a record changed on both sides to
        /// different values is also a conflict (desktop record, online record).
        /// </summary>
        private void Compare<T>(string kind, List<T> local, List<T> before, List<T> now, Func<T, string> fields, Action<T> toOnline, Action<T> toTree, Action<T, T> conflict)
            where T : Identity
        {
            // Online IDs of local records already matched, so the later passes over the base and
            // online lists skip them.
            var seen = new HashSet<string>();
            foreach (var record in local)
            {
                string gid = GetAmtId(kind, LocalId(record.Id));
                var old = before.FirstOrDefault(r => r.AmtId == gid);
                var current = now.FirstOrDefault(r => r.AmtId == gid);
                // A local record is sent online as new when it has no mapping, or when its mapping
                // points to a record absent from both the base and the online tree.
                if (gid == null || old == null && current == null)
                {
                    record.Operation = OperationType.Add;
                    toOnline(record);
                    continue;
                }
                seen.Add(gid);
                record.AmtId = gid;
                record.ClientId = record.Id;
                // A record missing from the base is measured against the online copy instead.
                bool localChanged = fields(record) != fields(old ?? current);
                // Deleted online: the deletion reaches the tree file only if the desktop left the
                // record as it was. A record edited locally is left alone on both sides.
                if (current == null)
                {
                    if (!localChanged)
                    {
                        record.Operation = OperationType.Delete;
                        toTree(record);
                    }
                    continue;
                }
                // Online counts as changed when the record is new since the base or when its
                // fields differ from the base.
                bool onlineChanged = old == null || fields(current) != fields(old);
                bool same = fields(record) == fields(current);
                // The online copy takes the desktop ID so the tree side updates the existing row.
                current.Id = current.ClientId = record.Id;
                record.Operation = current.Operation = OperationType.Merge;
                // Worked cases with base 'A'. Local 'B', online 'C': a conflict, and both copies
                // are queued for the resolution to settle. Local 'B', online 'B': nothing is sent.
                // Local 'B', online 'A': goes online only. Local 'A', online 'C': goes to the tree
                // only.
                if (localChanged && onlineChanged && !same)
                    conflict(record, current);
                if (localChanged && !(onlineChanged && same))
                    toOnline(record);
                if (onlineChanged && !(localChanged && same))
                    toTree(current);
            }
            // Base records with no local match. If the record is mapped and unchanged online, the
            // local deletion goes online under the desktop ID; if it changed online, it is left as
            // it is.
            foreach (var old in before.Where(r => !seen.Contains(r.AmtId)))
            {
                var current = now.FirstOrDefault(r => r.AmtId == old.AmtId);
                int id = GetFtmId(kind, old.AmtId);
                if (current != null && id != 0 && fields(current) == fields(old))
                {
                    current.Id = id.ToString();
                    current.Operation = OperationType.Delete;
                    toOnline(current);
                }
            }
            // Online records that are new since the base and have no desktop mapping are added to
            // the tree file.
            foreach (var current in now.Where(r => !seen.Contains(r.AmtId) && before.All(b => b.AmtId != r.AmtId) && GetFtmId(kind, r.AmtId) == 0))
            {
                current.Operation = OperationType.Add;
                toTree(current);
            }
        }

        /// <summary>The person of the changes with that desktop (or, for one new online, online) ID; one merged is added when the changes lack him.</summary>
        private Person PersonOf(Project changes, string id)
        {
            // A null id never matches. A person added from online has no desktop Id and is found
            // by their online ID instead.
            var person = changes.People.FirstOrDefault(p => id != null && (p.Id == id || p.Id == null && p.AmtId == id));
            if (person == null)
            {
                // A numeric id is a desktop ID whose online ID is looked up; any other id is taken
                // as the online ID.
                bool desktop = int.TryParse(id, out int local);
                changes.People.Add(person = new Person { Id = desktop ? id : null, ClientId = desktop ? id : null, AmtId = desktop ? GetAmtId("Person", local) : id, Operation = OperationType.Merge });
            }
            return person;
        }

        /// <summary>Sends the records' local changes to the online tree (tree: being changed; mappings: the new records' IDs so far).</summary>
        private void ApplyRecordsToOnline(OnlineTree tree, long treeId, Project changes, List<Tuple<string, int, string>> mappings)
        {
            string Gid(string kind, string id)
            {
                int local = LocalId(id);
                // Prefers the newest mapping made earlier in this run over the stored ones, so
                // records just created online can be referenced. Non-numeric IDs pass through
                // unchanged.
                return local == 0 ? id : mappings.LastOrDefault(m => m.Item1 == kind && m.Item2 == local)?.Item3 ?? GetAmtId(kind, local);
            }
            // Applies one kind's winning records. Deletes remove the online item. Unknown records
            // are created through make, and a null result skips the record; otherwise the new ID
            // is recorded. Then set copies the fields.
            void Each<T, TOnline>(IEnumerable<T> records, List<TOnline> list, string kind, Func<TOnline, string> gid, Func<T, TOnline> make, Action<T, TOnline> set) where T : Identity
            {
                foreach (var record in records.Where(r => Wins(r, false)).ToList())
                {
                    var online = list.FirstOrDefault(x => record.AmtId != null && gid(x) == record.AmtId);
                    if (record.Operation == OperationType.Delete)
                    {
                        // A record with no online counterpart gives null here, so nothing is
                        // removed.
                        list.Remove(online);
                        continue;
                    }
                    if (online == null)
                    {
                        if ((online = make(record)) == null)
                            continue;
                        list.Add(online);
                        // Recorded before set runs, so kinds applied later in this run resolve the
                        // new ID through Gid.
                        mappings.Add(Tuple.Create(kind, LocalId(record.Id), gid(online)));
                    }
                    set(record, online);
                }
            }
            OnlineMedia Upload(Artifact artifact)
            {
                var media = new MediaUploaded(LocalId(artifact.Id), artifact.Location, null);
                // An item is returned only when the uploader returns null and the store takes the
                // uploaded file; the media's online ID then serves as both Gid and FileName.
                // Otherwise null makes Each skip the artifact.
                return API3MediaFilesUploader.Upload(media, IgnoreUnsupportedMedia, 3) == null && OnlineTreeStore.TakeUploadedMedia(media.AmtId, treeId)
                    ? new OnlineMedia { Gid = media.AmtId, FileName = media.AmtId } : null;
            }
            // The facts are gathered once; citations written below are attached to them by online
            // ID.
            var facts = tree.Persons.SelectMany(p => p.Facts).Concat(tree.Families.SelectMany(f => f.Facts)).ToList();

            // Order matters: repositories before sources and sources before citations, so the
            // links written by set can resolve IDs created earlier in the same run.
            Each(changes.Repositories, tree.Repositories, "Repository", r => r.Gid, r => new OnlineRepository { Gid = OnlineTreeService.NextId(tree, "R") },
                (r, online) => { online.Name = r.Name; online.Address = r.Address; });
            Each(changes.Sources, tree.Sources, "Source", s => s.Gid, s => new OnlineSource { Gid = OnlineTreeService.NextId(tree, "S") },
                (s, online) => { online.Title = s.Title; online.Note = s.Note?.Value; online.RepositoryGid = Gid("Repository", s.RepositoryId); });
            Each(changes.Artifacts, tree.Media, "Media", m => m.Gid, Upload, (a, online) => online.Title = a.Name);
            Each(changes.People.SelectMany(p => p.Citations), tree.Citations, "Citation", c => c.Gid, c => new OnlineCitation { Gid = OnlineTreeService.NextId(tree, "C") },
                (c, online) =>
                {
                    online.SourceGid = Gid("Source", c.SourceId);
                    online.Page = c.Page;
                    online.Note = c.Note?.Value;
                    // Each referenced fact gets the citation once; references to facts not in the
                    // tree are skipped.
                    foreach (var fact in c.References.Select(r => facts.FirstOrDefault(f => f.Gid == Gid("Fact", r.FactId))).Where(f => f != null && !f.CitationGids.Contains(online.Gid)))
                        fact.CitationGids.Add(online.Gid);
                });
            foreach (var person in changes.People.Where(p => p.Operation != OperationType.Delete))
            {
                // A person with no online counterpart gets neither a note nor link changes.
                var online = tree.Persons.FirstOrDefault(p => p.Gid == Gid("Person", person.Id));
                // Keep desktop (ResolveMatchFtm) on a note conflict sends the desktop note as it is.
                if (online != null && person.Note != null && Wins(person.Note, false))
                    online.Note = person.Note.ConflictResolution == ConflictResolutionType.ResolveMatchFtm ? LocalNote(person.Note.Id) : person.Note.Value;
                foreach (var link in person.Artifacts.Where(a => online != null && a.PersonReferences.Count > 0))
                {
                    string gid = link.AmtId ?? Gid("Media", link.Id);
                    // Removing first keeps MediaGids free of duplicates when an Add is replayed; a
                    // Delete only removes.
                    online.MediaGids.Remove(gid);
                    if (link.PersonReferences[0].Operation == OperationType.Add && gid != null)
                        online.MediaGids.Add(gid);
                }
            }
            // Drops references to media and citations no longer in the tree, such as those deleted
            // above.
            tree.Persons.ForEach(p => p.MediaGids.RemoveAll(g => tree.Media.All(m => m.Gid != g)));
            facts.ForEach(f => f.CitationGids.RemoveAll(g => tree.Citations.All(c => c.Gid != g)));
        }

        /// <summary>Brings the records' online changes into the tree file; returns the new media files to fetch into the tree's media folder.</summary>
        private List<MediaDownloadInfo> ApplyRecordsToTree(SQLiteDatabaseNext db, long treeId, Project changes, List<Tuple<string, int, string>> mappings)
        {
            // Numeric IDs are desktop IDs. Online IDs resolve through this run's newest mapping,
            // then through the stored ones, and give 0 when unknown.
            int Id(string kind, string id) => int.TryParse(id, out int local) ? local : id == null ? 0
                : mappings.LastOrDefault(m => m.Item1 == kind && m.Item3 == id)?.Item2 ?? GetFtmId(kind, id);
            // The note linked to the row is deleted when the text is empty, updated when the text
            // is present, and created only for non-empty text.
            void SetNote(TableID table, int id, string text)
            {
                var note = db.Scalar("SELECT ID FROM Note WHERE LinkTableID = @p0 AND LinkID = @p1", table, id);
                if (note != null && string.IsNullOrEmpty(text))
                    db.Delete("Note", Convert.ToInt64(note));
                else if (note != null)
                    db.Update("Note", Convert.ToInt64(note), ("Text", text));
                else if (!string.IsNullOrEmpty(text))
                    db.DbNoteManager.CreateNote(table, id, text);
            }
            // links names the table of rows that tie the record to others; those rows are removed
            // with the record. create returns the new row's ID, which is mapped to the record's
            // online ID before update fills the fields.
            void Each<T>(IEnumerable<T> records, string kind, string table, TableID noteTable, string links, Func<T, int> create, Action<T, int> update) where T : Identity
            {
                foreach (var record in records.Where(r => Wins(r, true)).ToList())
                {
                    int id = record.Id == null ? 0 : LocalId(record.Id);
                    if (record.Operation == OperationType.Delete)
                    {
                        // The link table's key column is the record table's name plus "ID", for
                        // example MediaFileID in MediaLink for a MediaFile row.
                        foreach (var row in links == null || id == 0 ? new List<object[]>() : db.Query("SELECT ID FROM " + links + " WHERE " + table + "ID = @p0", id))
                            db.Delete(links, Convert.ToInt64(row[0]));
                        SetNote(noteTable, id, null);
                        if (id != 0)
                            db.Delete(table, id);
                        continue;
                    }
                    if (id == 0)
                        mappings.Add(Tuple.Create(kind, id = create(record), record.AmtId));
                    update(record, id);
                }
            }
            // Null rather than 0, so an unresolved link writes no key value.
            object Key(string kind, string id) => Id(kind, id) == 0 ? null : (object)Id(kind, id);
            var media = new List<MediaDownloadInfo>();
            int NewMedia(Artifact artifact)
            {
                // The file is placed in the tree's media folder under its online file name, or
                // under its online ID when it has none. Only the row is made here; the content is
                // fetched later from the returned list.
                string path = Path.Combine(db.MediaDirectory, artifact.Location ?? artifact.AmtId);
                media.Add(new MediaDownloadInfo { TreeId = treeId, MediaGid = artifact.AmtId, FileName = artifact.Location, TargetPath = path });
                return db.DbMediaFileManager.CreateMediaFile(path, artifact.Name);
            }
            int NewCitation(Citation citation)
            {
                // DefaultIfEmpty guarantees facts[0], so a citation tied to no known fact is
                // attached to its person instead. Example: facts [12, 15] attaches the citation to
                // fact 12 and adds a CitationLink for 15.
                var facts = citation.References.Select(r => Id("Fact", r.AmtId)).Where(f => f != 0).DefaultIfEmpty(0).ToList();
                int id = facts[0] != 0 ? db.DbSourceManager.CreateCitation(Id("Source", citation.SourceId), citation.Page, TableID.FACT, facts[0])
                    : db.DbSourceManager.CreateCitation(Id("Source", citation.SourceId), citation.Page, TableID.PERSON, Id("Person", citation.PersonId));
                foreach (var fact in facts.Skip(1))
                    db.Insert("CitationLink", ("CitationID", id), ("LinkTableID", TableID.FACT), ("LinkID", fact));
                return id;
            }

            // A repository's address is kept as the repository's note.
            Each(changes.Repositories, "Repository", "Repository", TableID.REPOSITORY, null, r => db.DbSourceManager.CreateRepository(r.Name),
                (r, id) => { db.Update("Repository", id, ("Name", r.Name)); SetNote(TableID.REPOSITORY, id, r.Address); });
            Each(changes.Sources, "Source", "MasterSource", TableID.SOURCE, null, s => db.DbSourceManager.CreateMasterSource(s.Title, 0),
                (s, id) => { db.Update("MasterSource", id, ("Title", s.Title), ("RepositoryID", Key("Repository", s.RepositoryId))); SetNote(TableID.SOURCE, id, s.Note?.Value); });
            Each(changes.Artifacts, "Media", "MediaFile", TableID.MEDIAOBJECT, "MediaLink", NewMedia, (a, id) => db.Update("MediaFile", id, ("Caption", a.Name)));
            Each(changes.People.SelectMany(p => p.Citations), "Citation", "Citation", TableID.CITATION, "CitationLink", NewCitation,
                (c, id) => { db.Update("Citation", id, ("Page", c.Page), ("MasterSourceID", Key("Source", c.SourceId))); SetNote(TableID.CITATION, id, c.Note?.Value); });
            foreach (var person in changes.People.Where(p => p.Operation != OperationType.Delete))
            {
                // A person new from online has no desktop Id, so Id resolves the online ID through
                // the mappings.
                int id = Id("Person", person.Id ?? person.AmtId);
                if (id != 0 && person.Note != null && Wins(person.Note, true))
                    SetNote(TableID.PERSON, id, person.Note.Value);
                // Links whose media item cannot be resolved to a desktop row are skipped.
                foreach (var link in person.Artifacts.Where(a => id != 0 && a.PersonReferences.Count > 0 && Id("Media", a.Id ?? a.AmtId) != 0))
                {
                    var rows = db.Query("SELECT ID FROM MediaLink WHERE MediaFileID = @p0 AND LinkTableID = @p1 AND LinkID = @p2", Id("Media", link.Id ?? link.AmtId), TableID.PERSON, id);
                    // A Delete removes every matching link row; an Add creates a row only when
                    // none exists, so a replayed Add adds no duplicate.
                    if (link.PersonReferences[0].Operation == OperationType.Delete)
                        rows.ForEach(row => db.Delete("MediaLink", Convert.ToInt64(row[0])));
                    else if (link.PersonReferences[0].Operation == OperationType.Add && rows.Count == 0)
                        db.DbMediaFileManager.LinkMediaFile(Id("Media", link.Id ?? link.AmtId), TableID.PERSON, id);
                }
            }
            return media;
        }

        /// <summary>The text of the tree file's note of that ID (none: null).</summary>
        private string LocalNote(string id)
        {
            // Holds the shared connection's lock while the command runs.
            lock (_database.SyncRoot)
            using (var command = new SQLiteCommand("SELECT Text FROM Note WHERE ID = @p0", _database.Connection))
            {
                command.Parameters.AddWithValue("@p0", LocalId(id));
                // The as cast gives null when no row matches.
                return command.ExecuteScalar() as string;
            }
        }

        /// <summary>
        /// Empty text becomes no note, so an empty note and a missing note compare the same in the
        /// field strings.
        /// </summary>
        private static Note ToNote(string text) => string.IsNullOrEmpty(text) ? null : new Note { Value = text };
    }
}
