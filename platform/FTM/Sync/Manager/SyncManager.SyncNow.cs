/*
 * Syncs a linked tree by comparing three copies: the desktop project, the online tree, and a base
 * copy of the online tree kept as JSON in the mappings database. GetIncrementalChanges compares
 * them person by person, fact by fact and family by family. It produces two change projects: one
 * to send online and one to bring into the tree file, along with the conflicts. ApplyToOnline
 * edits the online tree inside a single OnlineTreeStore.ChangeTree callback, and ApplyToTree edits
 * the SQLite tree database inside a single transaction. Both collect the ID mappings of records
 * they create and import them in bulk only after their edits finish. SaveSyncBase writes the base
 * that the next GetIncrementalChanges reads.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using FTM.Data;
using FTM.Data.DB;
using FTM.Data.NextDB;
using FTM.Data.NextDB.SQLite;
using FTM.Export;
using FTM.Sync.Data;
using FTM.Sync.Shared;
using MyFamily.Shared.Interfaces;
using Newtonsoft.Json;
using Sync.ATM3.JSON;
using WebServiceProxies;
using WebServiceProxies.API3;
using Sex = FTM.Sync.Data.Sex;
using TableID = FTM.Data.NextDB.NextDbUtil.TableID;

namespace FTM.Sync.Manager
{
    /// <summary>
    /// The sync manager's part in syncing a linked tree (sync now). The online tree as it was after the
    /// last sync (the base, kept in the mappings database) tells which side changed a record since: the
    /// tree file's records against the base are the local changes, the online tree's against the base
    /// the online ones; a field both sides changed to different values is a conflict.
    /// </summary>
    public partial class SyncManager
    {
        /// <summary>Keeps the online tree as it is now as the base of the next sync.</summary>
        public void SaveSyncBase(long treeId)
        {
            // The whole online tree object is serialized into one JSON text.
            var tree = OnlineTreeStore.GetTree(treeId);
            // The single command creates the table if needed, empties it and then inserts, so Base
            // never holds more than the row written here.
            using (var connection = OpenMappings())
            using (var command = new SQLiteCommand("CREATE TABLE IF NOT EXISTS Base (Value TEXT); DELETE FROM Base; INSERT INTO Base (Value) VALUES (@v)", connection))
            {
                command.Parameters.AddWithValue("@v", JsonConvert.SerializeObject(tree));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// When no base has been saved yet, this returns an empty OnlineTree, so every online
        /// person, fact and family counts as added since the last sync.
        /// </summary>
        private OnlineTree ReadSyncBase()
        {
            // The CREATE TABLE IF NOT EXISTS lets a read succeed before SaveSyncBase has ever run.
            using (var connection = OpenMappings())
            using (var command = new SQLiteCommand("CREATE TABLE IF NOT EXISTS Base (Value TEXT); SELECT Value FROM Base LIMIT 1", connection))
            {
                // ExecuteScalar gives null when the table has no row, and the "as string" cast
                // also turns a DBNull value into null.
                var json = command.ExecuteScalar() as string;
                return json == null ? new OnlineTree() : JsonConvert.DeserializeObject<OnlineTree>(json);
            }
        }

        /// <summary>True when the relationship is new, deleted or changed by the sync.</summary>
        public bool IsRelationshipChanged(Relationship relationship)
        {
            // Both None and Nothing count as unchanged. Add, Delete, Merge and any other operation
            // count as changed.
            return relationship.Operation != OperationType.None && relationship.Operation != OperationType.Nothing;
        }

        /// <summary>The names of the online tree's people of those IDs (by ID).</summary>
        public IDictionary<string, string> GetTreePeopleNames(long treeId, IEnumerable<string> amtIds)
        {
            // A tree that cannot be read gives an empty person list, and so an empty dictionary.
            var people = OnlineTreeStore.GetTree(treeId)?.Persons ?? new List<OnlinePerson>();
            // The name is trimmed, so a person with no given name maps to just the surname,
            // without a leading space.
            return people.Where(p => amtIds.Contains(p.Gid)).ToDictionary(p => p.Gid, p => (p.GivenName + " " + p.Surname).Trim());
        }

        /// <summary>
        /// The changes of both sides since the last sync: local (the tree file exported now) gives
        /// ftmChanges, the online tree amtChanges (FromAmt). The records of both carry the desktop ID (Id,
        /// none for a record new online) and the online one (AmtId, none for a record new here).
        /// </summary>
        public ConflictCollection GetIncrementalChanges(Project local, out Project ftmChanges, out Project amtChanges)
        {
            // The base and the online tree are read once here, and every comparison below uses
            // these same two snapshots.
            var state = GetCurrentState();
            var baseTree = ReadSyncBase();
            var online = OnlineTreeStore.GetTree(state.TreeId);
            // The local changes keep the project's name, the online changes take the online tree's
            // name, and both carry the local project's ID.
            ftmChanges = new Project { Id = local.Id, Name = local.Name };
            amtChanges = new Project { Id = local.Id, Name = online.Name, FromAmt = true };
            var conflicts = new ConflictCollection { IsSyncConflict = true };
            var mappedPeople = new HashSet<string>();
            // Maps each fact's local ID to the desktop IDs of the people who hold it. A couple's
            // fact sits on both partners, so it maps to two people, and ComparePerson uses this to
            // name the other partner.
            var owners = local.People.SelectMany(p => p.Facts.Select(f => (Fact: LocalId(f.Id), Person: p.Id))).ToLookup(x => x.Fact, x => x.Person);
            foreach (var person in local.People)
            {
                // A person with no online ID has never been synced, so they go to the local
                // changes as an add, together with all their facts as adds.
                string gid = GetAmtId("Person", LocalId(person.Id));
                if (gid == null)
                {
                    ftmChanges.People.Add(Copy(person, OperationType.Add, person.Facts.Select(f => Copy(f, OperationType.Add))));
                    continue;
                }
                mappedPeople.Add(gid);
                // before is null when the person was mapped after the base was saved. ToFacts then
                // returns an empty list, and every fact counts as new.
                var before = baseTree.Persons.FirstOrDefault(p => p.Gid == gid);
                var now = online.Persons.FirstOrDefault(p => p.Gid == gid);
                // A mapped person who is missing from the online tree was deleted online, so the
                // deletion goes to the online changes to be applied to the tree file.
                if (now == null)
                {
                    amtChanges.People.Add(new Person { Id = person.Id, AmtId = gid, Operation = OperationType.Delete });
                    continue;
                }
                ComparePerson(person, gid, ToFacts(before, baseTree), ToFacts(now, online), before?.Note, now.Note, owners, ftmChanges, amtChanges, conflicts);
            }
            // Base people that no local person maps to, but who are still online, were deleted
            // locally. They are recorded as local deletions only when GetFtmId gives a desktop ID
            // other than 0.
            foreach (var person in baseTree.Persons.Where(p => !mappedPeople.Contains(p.Gid) && online.Persons.Any(o => o.Gid == p.Gid)))
            {
                int id = GetFtmId("Person", person.Gid);
                if (id != 0)
                    ftmChanges.People.Add(new Person { Id = id.ToString(), AmtId = person.Gid, AmtName = (person.GivenName + " " + person.Surname).Trim(), Operation = OperationType.Delete });
            }
            // Online people with no desktop mapping are new online. People deleted locally are
            // excluded here because they still have a mapping.
            foreach (var person in online.Persons.Where(p => !mappedPeople.Contains(p.Gid) && GetFtmId("Person", p.Gid) == 0))
            {
                // An empty online note becomes no note at all, not an empty note to add.
                var added = new Person { AmtId = person.Gid, Sex = ToSex(person.Sex), Note = string.IsNullOrEmpty(person.Note) ? null : new Note { Value = person.Note, Operation = OperationType.Add }, Operation = OperationType.Add };
                // ToFacts is passed no tree here, so a new online person brings only their own
                // facts and not their couples' facts.
                added.Facts.AddRange(ToFacts(person, null).Select(f => Copy(f, OperationType.Add)));
                amtChanges.People.Add(added);
            }
            // Families are compared after people. Only ComparePerson and CompareRecords add
            // conflicts, and CompareFamilies never does.
            CompareFamilies(local, baseTree, online, ftmChanges, amtChanges);
            CompareRecords(local, baseTree, online, ftmChanges, amtChanges, conflicts);
            return conflicts;
        }

        /// <summary>
        /// The couples and child links new on either side since the last sync, as relationships added to
        /// the child (Role Father, Mother: to the parents) or the first partner (Role Spouse); by desktop
        /// IDs in ftmChanges, by online IDs in amtChanges. Those one side removed since are such
        /// relationships deleted.
        /// </summary>
        private void CompareFamilies(Project local, OnlineTree baseTree, OnlineTree online, Project ftmChanges, Project amtChanges)
        {
            // Looks up local people by desktop ID, used to reach the person that each relationship
            // is attached to.
            var people = local.People.ToDictionary(p => p.Id);
            // Gives null for a desktop person who has no online ID yet.
            string Gid(string id) => id == null ? null : GetAmtId("Person", LocalId(id));
            // Matches a family to a couple in either order, so a family stored with the partners
            // swapped still counts as the same couple.
            bool Couple(OnlineFamily f, string a, string b) => f.FatherGid == a && f.MotherGid == b || f.FatherGid == b && f.MotherGid == a;
            var couples = new List<Tuple<string, string, List<string>>>();
            // Each group holds all relationships that share one FamilyId, gathered from every
            // person of the project.
            foreach (var couple in local.People.SelectMany(p => p.Relationships).GroupBy(r => r.FamilyId))
            {
                // For a spouse link the parent is the source, and for a father or mother link the
                // parent is the target. Ordering by "is female" puts non-female people first. For
                // example, parents [7 (female), 3 (male)] become [3, 7]. A lone parent always
                // lands in the father slot.
                var parents = couple.Where(r => r.Role != Role.Child).Select(r => r.Role == Role.Spouse ? r.Source : r.Target).Distinct()
                    .OrderBy(id => people[id].Sex == Sex.Female).ToList();
                string father = parents.ElementAtOrDefault(0), mother = parents.ElementAtOrDefault(1);
                // Keeps each local couple by online IDs, with the children that have parent links.
                // The loop over base families uses this to tell which families and children still
                // exist locally.
                couples.Add(Tuple.Create(Gid(father), Gid(mother), couple.Where(r => r.Role == Role.Father || r.Role == Role.Mother).Select(r => Gid(r.Source)).ToList()));
                // Looks for the same couple in the base and in the online tree, but only when at
                // least one partner has an online ID.
                var known = new[] { baseTree, online }.Select(t => t.Families.FirstOrDefault(f => (Gid(father) != null || Gid(mother) != null) && Couple(f, Gid(father), Gid(mother)))).ToList();
                // A spouse link is added only for two parents when neither the base nor the online
                // tree has the couple. A couple added on both sides is therefore not sent twice.
                if (mother != null && known.All(f => f == null))
                    Add(ftmChanges, people[father], new Relationship { Source = father, Target = mother, Role = Role.Spouse, Operation = OperationType.Add });
                foreach (var child in couple.Where(r => r.Role == Role.Father || r.Role == Role.Mother).Select(r => r.Source).Distinct())
                {
                    // A child already linked in the base or the online tree is skipped. An
                    // unmapped child is looked up as "", which matches no linked child.
                    if (known.Any(f => f != null && f.ChildGids.Contains(Gid(child) ?? "")))
                        continue;
                    // One add is written per parent present, so a one-parent family gives only a
                    // father link.
                    foreach (var parent in new[] { Tuple.Create(father, Role.Father), Tuple.Create(mother, Role.Mother) }.Where(p => p.Item1 != null))
                        Add(ftmChanges, people[child], new Relationship { Source = child, Target = parent.Item1, Role = parent.Item2, Operation = OperationType.Add });
                }
            }
            // Maps an online ID to a desktop ID only when that person exists in the local project,
            // and gives null otherwise.
            string Here(string gid)
            {
                string id = gid == null ? null : GetFtmId("Person", gid).ToString();
                return id != null && people.ContainsKey(id) ? id : null;
            }
            foreach (var before in baseTree.Families)
            {
                var now = online.Families.FirstOrDefault(f => f.Gid == before.Gid);
                // mine is the local couple matching this base family, or null when the couple is
                // gone locally.
                var mine = couples.FirstOrDefault(c => Couple(before, c.Item1, c.Item2));
                var parents = new[] { Tuple.Create(before.FatherGid, Role.Father), Tuple.Create(before.MotherGid, Role.Mother) }.Where(p => p.Item1 != null).ToList();
                // Families with neither parent are skipped, because there is nobody to attach
                // their relationships to.
                if (parents.Count == 0)
                    continue;
                // The couple is gone online but kept locally, so the online deletion goes to the
                // online changes, attached to the first parent present.
                if (now == null && mine != null)
                    Add(amtChanges, parents[0].Item1, new Relationship { Source = before.FatherGid, Target = before.MotherGid, Role = Role.Spouse, Operation = OperationType.Delete });
                else if (now != null && mine == null && parents.All(p => Here(p.Item1) != null) && Couple(now, before.FatherGid, before.MotherGid) && now.ChildGids.SequenceEqual(before.ChildGids))
                    Add(ftmChanges, people[Here(parents[0].Item1)], new Relationship { Source = Here(before.FatherGid), Target = Here(before.MotherGid), Role = Role.Spouse, Operation = OperationType.Delete });
                // Only children from the base that are linked on one side and unlinked on the
                // other are considered, and only when the family exists on both sides. Children
                // added since the base are handled by the earlier child loop and the online-family
                // loop.
                foreach (var child in before.ChildGids.Where(c => now != null && mine != null && now.ChildGids.Contains(c) != mine.Item3.Contains(c)))
                {
                    bool keptOnline = now.ChildGids.Contains(child);
                    // A child who is still linked online but has no local record cannot be
                    // unlinked locally, so they are skipped.
                    if (keptOnline && Here(child) == null)
                        continue;
                    foreach (var parent in parents)
                    {
                        // Still linked online means the local side removed the link, so the
                        // removal goes online. Otherwise the online side removed it and the
                        // removal goes to the tree file.
                        if (keptOnline)
                            Add(ftmChanges, people[Here(child)], new Relationship { Source = Here(child), Target = Here(parent.Item1), Role = parent.Item2, Operation = OperationType.Delete });
                        else
                            Add(amtChanges, child, new Relationship { Source = child, Target = parent.Item1, Role = parent.Item2, Operation = OperationType.Delete });
                    }
                }
            }
            // Online families that are not in the base are new online. A spouse link is sent only
            // when both parents are set.
            foreach (var family in online.Families)
            {
                var before = baseTree.Families.FirstOrDefault(f => f.Gid == family.Gid);
                if (before == null && family.FatherGid != null && family.MotherGid != null)
                    Add(amtChanges, family.FatherGid, new Relationship { Source = family.FatherGid, Target = family.MotherGid, Role = Role.Spouse, Operation = OperationType.Add });
                // Every child of a new family counts as added, as does each child missing from the
                // base version of the family. ApplyToTree skips child links that already exist.
                foreach (var child in family.ChildGids.Where(c => before == null || !before.ChildGids.Contains(c)))
                {
                    foreach (var parent in new[] { Tuple.Create(family.FatherGid, Role.Father), Tuple.Create(family.MotherGid, Role.Mother) }.Where(p => p.Item1 != null))
                        Add(amtChanges, child, new Relationship { Source = child, Target = parent.Item1, Role = parent.Item2, Operation = OperationType.Add });
                }
            }
        }

        /// <summary>Puts the relationship on its person of the local changes, who is added as merged when they lack him.</summary>
        private void Add(Project ftmChanges, Person person, Relationship relationship)
        {
            PersonOf(ftmChanges, person.Id).Relationships.Add(relationship);
        }

        /// <summary>Puts the relationship on the person of that online ID of the online changes, who is added as merged when they lack him.</summary>
        private void Add(Project amtChanges, string gid, Relationship relationship)
        {
            // Keys the person by their desktop ID when they are mapped, and otherwise by the
            // online ID itself, for example for a person who is new online.
            int id = GetFtmId("Person", gid);
            PersonOf(amtChanges, id == 0 ? gid : id.ToString()).Relationships.Add(relationship);
        }

        /// <summary>Compares a linked person's facts (name and sex among them) and note on the three sides.</summary>
        private void ComparePerson(Person person, string gid, List<Fact> before, List<Fact> now, string noteBefore, string noteNow, ILookup<int, string> owners, Project ftmChanges, Project amtChanges, ConflictCollection conflicts)
        {
            // ftmPerson gathers the local edits and amtPerson the online ones. Each is added to
            // its project only when it gathers a fact or a note.
            var ftmPerson = new Person { Id = person.Id, ClientId = person.Id, AmtId = gid, Sex = person.Sex, Operation = OperationType.Merge };
            // The online sex is read from the synthetic "-sex" fact that ToFacts builds.
            var amtPerson = new Person { Id = person.Id, ClientId = person.Id, AmtId = gid, Sex = ToSex(now.FirstOrDefault(f => f.AmtId == gid + "-sex")?.Value), Operation = OperationType.Merge };
            var personConflict = new PersonConflict { Person = new Person { Id = person.Id, AmtId = gid, Operation = OperationType.Merge } };
            var seen = new HashSet<string>();
            // Only the preferred name takes part. Other name facts are skipped entirely.
            foreach (var fact in person.Facts.Where(f => f.Token != FactTokenName.Name || f.Preferred))
            {
                // The preferred name and the sex get the same synthetic online IDs that ToFacts
                // gives them, so they can be matched. Other facts use the stored fact mapping.
                string factGid = fact.Token == FactTokenName.Name && fact.Preferred ? gid + "-name"
                    : fact.Token == FactTokenName.FT_local_designation ? gid + "-sex" : GetAmtId("Fact", LocalId(fact.Id));
                var old = before.FirstOrDefault(f => f.AmtId == factGid);
                var current = now.FirstOrDefault(f => f.AmtId == factGid);
                // An unmapped fact, or a mapped fact that is in neither the base nor the online
                // tree, is sent online as new.
                if (factGid == null || old == null && current == null)
                {
                    // A couple's fact (on both partners) names the other partner as its client ID.
                    ftmPerson.Facts.Add(Copy(fact, OperationType.Add));
                    // ClientId becomes the other holder of a couple's fact, or null for a fact
                    // only this person holds.
                    ftmPerson.Facts.Last().ClientId = owners[LocalId(fact.Id)].FirstOrDefault(p => p != person.Id);
                    continue;
                }
                seen.Add(factGid);
                // The local side changed when the fact is missing from the base or its Value
                // differs from the base.
                bool localChanged = old == null || Value(fact) != Value(old);
                // If the fact was deleted online, the deletion reaches the tree file only when the
                // local fact is unchanged. A local edit to a fact deleted online goes to neither
                // side.
                if (current == null)
                {
                    if (!localChanged)
                        amtPerson.Facts.Add(Copy(fact, OperationType.Delete, factGid));
                    continue;
                }
                bool onlineChanged = old == null || Value(current) != Value(old);
                var ftmFact = Copy(fact, OperationType.Update, factGid);
                var amtFact = Copy(current, OperationType.Update, factGid, fact.Id);
                // Both sides changed it to different values. For example, base 1900, local 1901
                // and online 1902 gives a conflict, and both facts also go to their own side,
                // where Wins later picks by the resolution.
                if (localChanged && onlineChanged && Value(fact) != Value(current))
                    personConflict.Facts.Add(new FactConflict(ftmFact, amtFact));
                // When both sides made the same change, it goes to neither side.
                if (localChanged && !(onlineChanged && Value(fact) == Value(current)))
                    ftmPerson.Facts.Add(ftmFact);
                if (onlineChanged && !(localChanged && Value(fact) == Value(current)))
                    amtPerson.Facts.Add(amtFact);
            }
            // A base fact that is gone locally is deleted online only when its online value still
            // equals the base value. The ID combines the person's desktop ID with the fact's
            // desktop ID.
            foreach (var old in before.Where(f => !seen.Contains(f.AmtId) && now.Any(n => n.AmtId == f.AmtId && Value(n) == Value(f))))
                ftmPerson.Facts.Add(Copy(old, OperationType.Delete, old.AmtId, FactComposite.Create(person.Id, GetFtmId("Fact", old.AmtId).ToString())));
            // Online facts that are missing from the base are new online. Their ID is cleared to
            // null, so ApplyToTree creates them.
            foreach (var current in now.Where(f => !seen.Contains(f.AmtId) && before.All(b => b.AmtId != f.AmtId)))
                amtPerson.Facts.Add(Copy(current, OperationType.Add, current.AmtId, null));
            // The note: the conflict's note (its resolution set, not None) has the desktop note's ID and the online text.
            string mine = person.Note?.Value ?? "", was = noteBefore ?? "", theirs = noteNow ?? "";
            // Every note built here carries the desktop note's ID and the person's online ID.
            Note Changed(string text, ConflictResolutionType resolution = ConflictResolutionType.None) => new Note { Id = person.Note?.Id, AmtId = gid, Value = text, Operation = OperationType.Merge, ConflictResolution = resolution };
            if (mine != was && !(theirs != was && mine == theirs))
                ftmPerson.Note = Changed(mine);
            if (theirs != was && !(mine != was && mine == theirs))
                amtPerson.Note = Changed(theirs);
            if (mine != was && theirs != was && mine != theirs)
                personConflict.Person.Note = Changed(theirs, ConflictResolutionType.UseLeft);
            if (ftmPerson.Facts.Count > 0 || ftmPerson.Note != null)
                ftmChanges.People.Add(ftmPerson);
            if (amtPerson.Facts.Count > 0 || amtPerson.Note != null)
                amtChanges.People.Add(amtPerson);
            if (personConflict.Facts.Count > 0 || personConflict.Person.Note != null)
                conflicts.People.Add(personConflict);
        }

        /// <summary>
        /// Sends the local changes to the online tree. A fact of a conflict goes only where its side won
        /// (keep desktop: UseLeft or ResolveMatchFtm); the online IDs of new records are mapped.
        /// </summary>
        public void ApplyToOnline(Project ftmChanges)
        {
            // All online edits happen in one ChangeTree callback. The mappings of new records are
            // kept aside and imported only after the callback has returned.
            long treeId = GetCurrentState().TreeId;
            var mappings = new List<Tuple<string, int, string>>();
            OnlineTreeStore.ChangeTree(treeId, tree =>
            {
                // People marked FM_UPDATE are skipped here and in the relationship loop below.
                foreach (var person in ftmChanges.People.Where(p => p.Operation != OperationType.FM_UPDATE))
                {
                    if (person.Operation == OperationType.Delete)
                    {
                        // A deleted person is removed from the tree and from the children list of
                        // every family.
                        tree.Persons.RemoveAll(p => p.Gid == person.AmtId);
                        tree.Families.ForEach(f => f.ChildGids.Remove(person.AmtId));
                        continue;
                    }
                    var online = tree.Persons.FirstOrDefault(p => p.Gid == person.AmtId);
                    if (online == null)
                    {
                        // A person new to the online tree gets a fresh "I" ID and an M, F or U sex
                        // letter, and the new mapping is recorded.
                        tree.Persons.Add(online = new OnlinePerson { Gid = OnlineTreeService.NextId(tree, "I"), Sex = person.Sex == Sex.Male ? "M" : person.Sex == Sex.Female ? "F" : "U" });
                        mappings.Add(Tuple.Create("Person", LocalId(person.Id), online.Gid));
                    }
                    // A fact from a conflict is sent only when the desktop side won.
                    foreach (var fact in person.Facts.Where(f => Wins(f, false)))
                    {
                        if (fact.Token == FactTokenName.Name)
                        {
                            online.GivenName = fact.Given;
                            online.Surname = fact.Family;
                            // The name and sex facts map to the person's synthetic "-name" and
                            // "-sex" IDs, not to facts of their own.
                            mappings.Add(Tuple.Create("Fact", LocalId(fact.Id), online.Gid + "-name"));
                        }
                        else if (fact.Token == FactTokenName.FT_local_designation)
                        {
                            online.Sex = ToSex(fact.Value) == Sex.Male ? "M" : ToSex(fact.Value) == Sex.Female ? "F" : "U";
                            mappings.Add(Tuple.Create("Fact", LocalId(fact.Id), online.Gid + "-sex"));
                        }
                        else if (fact.Operation == OperationType.Delete)
                        {
                            // A deleted fact is removed from both the person's facts and any
                            // family's facts, since a couple's fact lives on the family.
                            online.Facts.RemoveAll(f => f.Gid == fact.AmtId);
                            tree.Families.ForEach(family => family.Facts.RemoveAll(f => f.Gid == fact.AmtId));
                        }
                        else
                        {
                            // A fact without an online ID may have been created earlier in this
                            // same pass, so the pending mappings are checked.
                            string factGid = fact.AmtId ?? mappings.FirstOrDefault(m => m.Item1 == "Fact" && m.Item2 == LocalId(fact.Id))?.Item3;
                            // Looks in the person's own facts and in every family's facts for the
                            // fact to update.
                            var target = online.Facts.Concat(tree.Families.SelectMany(f => f.Facts)).FirstOrDefault(f => f.Gid == factGid);
                            if (target == null)
                            {
                                // A couple's new fact goes to the couple's family.
                                var facts = fact.ClientId == null ? online.Facts : online.Sex == "F" ? Family(Gid(fact.ClientId), online.Gid).Facts : Family(online.Gid, Gid(fact.ClientId)).Facts;
                                facts.Add(target = new OnlineFact { Gid = OnlineTreeService.NextId(tree, "F") });
                                mappings.Add(Tuple.Create("Fact", LocalId(fact.Id), target.Gid));
                            }
                            // Existing and new facts are overwritten field by field with the
                            // desktop values.
                            target.Type = fact.Type;
                            target.Date = fact.Date?.Value;
                            target.Place = fact.Place?.Value;
                            target.Description = fact.Value;
                        }
                    }
                }
                // Prefers the mappings made in this pass, so people created in this pass can be
                // linked before the mappings are stored.
                string Gid(string id) => mappings.FirstOrDefault(m => m.Item1 == "Person" && m.Item2 == LocalId(id))?.Item3 ?? GetAmtId("Person", LocalId(id));
                OnlineFamily Find(string father, string mother) => tree.Families.FirstOrDefault(f => f.FatherGid == father && f.MotherGid == mother || f.FatherGid == mother && f.MotherGid == father);
                OnlineFamily Family(string father, string mother)
                {
                    var family = Find(father, mother);
                    if (family == null)
                        tree.Families.Add(family = new OnlineFamily { Gid = OnlineTreeService.NextId(tree, "FAM"), FatherGid = father, MotherGid = mother });
                    return family;
                }
                // Relationships are applied only after all people exist, so that Gid can resolve
                // new people.
                foreach (var person in ftmChanges.People.Where(p => p.Operation != OperationType.Delete && p.Operation != OperationType.FM_UPDATE))
                {
                    var added = person.Relationships.Where(r => r.Operation == OperationType.Add).ToList();
                    foreach (var spouse in added.Where(r => r.Role == Role.Spouse))
                        Family(Gid(spouse.Source), Gid(spouse.Target));
                    if (added.Any(r => r.Role == Role.Father || r.Role == Role.Mother))
                    {
                        // A child's parent links go to the couple family of those parents, which
                        // is created when missing. A missing parent is left null.
                        var family = Family(Gid(added.FirstOrDefault(r => r.Role == Role.Father)?.Target), Gid(added.FirstOrDefault(r => r.Role == Role.Mother)?.Target));
                        family.ChildGids.Add(Gid(person.Id));
                    }
                    var removed = person.Relationships.Where(r => r.Operation == OperationType.Delete).ToList();
                    // When Find returns null, Remove changes nothing.
                    foreach (var spouse in removed.Where(r => r.Role == Role.Spouse))
                        tree.Families.Remove(Find(Gid(spouse.Source), Gid(spouse.Target)));
                    if (removed.Any(r => r.Role == Role.Father || r.Role == Role.Mother))
                        Find(Gid(removed.FirstOrDefault(r => r.Role == Role.Father)?.Target), Gid(removed.FirstOrDefault(r => r.Role == Role.Mother)?.Target))?.ChildGids.Remove(Gid(person.Id));
                }
                ApplyRecordsToOnline(tree, treeId, ftmChanges, mappings);
                return tree;
            });
            // The mappings are stored only once ChangeTree has finished its edits.
            ImportMappingsBulk(mappings);
        }

        /// <summary>
        /// Brings the online changes into the tree file (a fact of a conflict only where the online side won);
        /// returns the media files the online tree gained, to fetch into the tree's media folder.
        /// </summary>
        public List<MediaDownloadInfo> ApplyToTree(DataManager data, Project amtChanges)
        {
            // The tree file's database must be the SQLite one, or this cast throws.
            var db = (SQLiteDatabaseNext)data.NextDB;
            var mappings = new List<Tuple<string, int, string>>();
            // Every edit below, including the records and the version bump, is committed together.
            // The mappings are imported only after the commit.
            using (var transaction = db.BeginTransaction())
            {
                foreach (var person in amtChanges.People.Where(p => p.Operation != OperationType.FM_UPDATE))
                {
                    if (person.Operation == OperationType.Delete)
                    {
                        var gone = data.People.Get(LocalId(person.Id));
                        if (gone != null)
                            data.People.Delete(gone);
                        continue;
                    }
                    // A person with no desktop ID is new online. A record is created for them and
                    // mapped to their online ID.
                    var dbPerson = person.Id == null ? db.DbPersonManager.CreatePerson(0, Guid.NewGuid()) : db.DbPersonManager.Get(LocalId(person.Id));
                    if (person.Id == null)
                        mappings.Add(Tuple.Create("Person", dbPerson.ID, person.AmtId));
                    // A fact from a conflict is applied only when the online side won.
                    foreach (var fact in person.Facts.Where(f => Wins(f, true)))
                    {
                        // Other facts take the fact type whose GEDCOM tag equals the online type.
                        // An unknown tag yields the default key, 0, which is skipped below.
                        var type = fact.Token == FactTokenName.Name ? FactTypeID.Name : fact.Token == FactTokenName.FT_local_designation ? FactTypeID.Gender
                            : GedcomExportProvider.Tags.FirstOrDefault(t => t.Value == fact.Type).Key;
                        // A fact without a desktop ID may have been created earlier in this pass,
                        // so its ID is taken from the pending mappings, or 0 when it has none.
                        int id = fact.Id == null ? mappings.FirstOrDefault(m => m.Item1 == "Fact" && m.Item3 == fact.AmtId)?.Item2 ?? 0 : LocalId(fact.Id);
                        if (fact.Operation == OperationType.Delete)
                        {
                            // A deleted fact is removed only if it still exists in the database.
                            if (id != 0 && db.DbFactManager.Get(id) != null)
                                db.Delete("Fact", id);
                            continue;
                        }
                        if (type == 0)
                            continue;
                        var dbFact = id != 0 ? db.DbFactManager.Get(id) : null;
                        if (dbFact == null)
                        {
                            // A couple's new fact (ClientId: the other partner) goes to the couple.
                            dbFact = fact.ClientId == null ? db.DbFactManager.CreateFact(dbPerson, type) : db.DbFactManager.CreateFact(Couple(dbPerson.ID, Id(fact.ClientId)), type);
                            mappings.Add(Tuple.Create("Fact", dbFact.ID, fact.AmtId));
                            // A newly created name or sex becomes the person's preferred one.
                            if (type == FactTypeID.Name || type == FactTypeID.Gender)
                                dbPerson.SetFactPreferred(dbFact);
                        }
                        // The name is stored as "Given /Family/", for example "Ann /Lee/", and the
                        // sex as the number of the shared Sex value.
                        dbFact.Text = type == FactTypeID.Name ? (fact.Given + " /" + fact.Family + "/").Trim()
                            : type == FactTypeID.Gender ? ((int)(ToSex(fact.Value) == Sex.Male ? MyFamily.Shared.Interfaces.Sex.Male : ToSex(fact.Value) == Sex.Female ? MyFamily.Shared.Interfaces.Sex.Female : MyFamily.Shared.Interfaces.Sex.Unknown)).ToString()
                            : fact.Value;
                        dbFact.Date = fact.Date?.Value;
                        // No place gives place ID 0. Otherwise the place is looked up by its text,
                        // or created.
                        dbFact.PlaceId = string.IsNullOrEmpty(fact.Place?.Value) ? 0 : db.DbPlaceManager.GetOrCreate(fact.Place.Value).ID;
                        db.DbFactManager.SaveObject(dbFact);
                    }
                }
                // Prefers the mappings from this pass and falls back to the stored mapping, which
                // is 0 when the person is unknown.
                int Id(string gid) => mappings.FirstOrDefault(m => m.Item1 == "Person" && m.Item3 == gid)?.Item2 ?? GetFtmId("Person", gid);
                // Finds a couple in either order, treating an empty partner as 0 so one-parent
                // couples match. Gives null when there is no such couple.
                object Find(int father, int mother) => db.Scalar("SELECT ID FROM Relationship WHERE IFNULL(Person1ID, 0) = @p0 AND IFNULL(Person2ID, 0) = @p1 OR IFNULL(Person1ID, 0) = @p1 AND IFNULL(Person2ID, 0) = @p0", father, mother);
                // Deletes the matching rows. In sql, @p0 is the couple, @p1 the person and @p2 the
                // Relationship table ID. A null couple deletes nothing.
                void Drop(string table, string sql, object couple, int person = 0)
                {
                    foreach (var row in couple == null ? new List<object[]>() : db.Query("SELECT ID FROM " + table + " WHERE " + sql, couple, person, TableID.RELATIONSHIP))
                        db.Delete(table, Convert.ToInt64(row[0]));
                }
                // Reuses an existing couple or creates one, where a partner ID of 0 means the
                // partner is left empty.
                IDbRelationship Couple(int father, int mother)
                {
                    var id = Find(father, mother);
                    return id != null ? db.DbRelationshipManager.Get(Convert.ToInt32(id))
                        : db.DbRelationshipManager.CreateRelationship(father == 0 ? null : db.DbPersonManager.Get(father), mother == 0 ? null : db.DbPersonManager.Get(mother));
                }
                // Relationships are applied only after all people and facts exist.
                foreach (var person in amtChanges.People.Where(p => p.Operation != OperationType.Delete && p.Operation != OperationType.FM_UPDATE))
                {
                    var added = person.Relationships.Where(r => r.Operation == OperationType.Add).ToList();
                    foreach (var spouse in added.Where(r => r.Role == Role.Spouse))
                        Couple(Id(spouse.Source), Id(spouse.Target));
                    if (added.Any(r => r.Role == Role.Father || r.Role == Role.Mother))
                    {
                        var couple = Couple(Id(added.FirstOrDefault(r => r.Role == Role.Father)?.Target), Id(added.FirstOrDefault(r => r.Role == Role.Mother)?.Target));
                        int child = Id(person.AmtId);
                        // The child link is written only for a known child and only once for each
                        // couple.
                        if (child != 0 && db.Scalar("SELECT ID FROM ChildRelationship WHERE RelationshipID = @p0 AND PersonID = @p1", couple.ID, child) == null)
                            db.DbChildRelationshipManager.SaveObject(couple.CreateChildRelationship(db.DbPersonManager.Get(child)));
                    }
                    var removed = person.Relationships.Where(r => r.Operation == OperationType.Delete).ToList();
                    foreach (var couple in removed.Where(r => r.Role == Role.Spouse).Select(r => Find(Id(r.Source), Id(r.Target))))
                    {
                        // The couple's child links and facts are deleted before the relationship
                        // itself.
                        Drop("ChildRelationship", "RelationshipID = @p0", couple);
                        Drop("Fact", "LinkTableID = @p2 AND LinkID = @p0", couple);
                        Drop("Relationship", "ID = @p0", couple);
                    }
                    if (removed.Any(r => r.Role == Role.Father || r.Role == Role.Mother))
                        Drop("ChildRelationship", "RelationshipID = @p0 AND PersonID = @p1", Find(Id(removed.FirstOrDefault(r => r.Role == Role.Father)?.Target), Id(removed.FirstOrDefault(r => r.Role == Role.Mother)?.Target)), Id(person.AmtId));
                }
                // The other records are applied inside the same transaction, and this yields the
                // media files to fetch.
                var media = ApplyRecordsToTree(db, GetCurrentState().TreeId, amtChanges, mappings);
                // The sync version is raised inside the transaction, so it commits together with
                // the changes.
                db.SyncVersionManager.Version++;
                transaction.Commit();
                ImportMappingsBulk(mappings);
                return media;
            }
        }

        /// <summary>Whether a changed fact goes to the other side: a fact of a conflict only when its own side won.</summary>
        private static bool Wins(Identity fact, bool fromAmt)
        {
            // For example, UseRight lets ApplyToTree (fromAmt true) apply the fact while
            // ApplyToOnline skips it. Without a resolution, any operation other than None passes.
            switch (fact.ConflictResolution)
            {
                case ConflictResolutionType.None:
                    return fact.Operation != OperationType.None;
                case ConflictResolutionType.UseLeft:
                case ConflictResolutionType.ResolveMatchFtm:
                    return !fromAmt;
                case ConflictResolutionType.UseRight:
                case ConflictResolutionType.ResolveMatchAmt:
                    return fromAmt;
                default:
                    return fact.Operation != OperationType.None;
            }
        }

        /// <summary>
        /// An online person's name, sex and facts as sync facts (AmtId: the online ID; the name's and the sex's are the
        /// person's with "-name", "-sex"), with the facts of the person's couples in the tree (ClientId: the other partner).
        /// </summary>
        private static List<Fact> ToFacts(OnlinePerson person, OnlineTree tree)
        {
            var facts = new List<Fact>();
            // A null person gives no facts, so a person missing from the base compares as entirely
            // new.
            if (person == null)
                return facts;
            // The name and sex become two synthetic facts with fixed IDs, which makes them
            // comparable with the desktop name and sex.
            facts.Add(new Fact { AmtId = person.Gid + "-name", Token = FactTokenName.Name, Given = person.GivenName, Family = person.Surname, Preferred = true });
            facts.Add(new Fact { AmtId = person.Gid + "-sex", Token = FactTokenName.FT_local_designation, Value = ToSex(person.Sex).ToString(), Preferred = true });
            // Births, deaths and marriages take the tokens the export gives them; the first of a kind is the preferred one.
            facts.AddRange(person.Facts.Select(f => new Fact
            {
                AmtId = f.Gid, Type = f.Type, Value = f.Description, Preferred = person.Facts.First(o => o.Type == f.Type) == f,
                Token = f.Type == "BIRT" ? FactTokenName.LockBirthDate : f.Type == "DEAT" ? FactTokenName.LockDeathDate : f.Type == "MARR" ? FactTokenName.LockMarriageDate : FactTokenName.OTHER,
                Date = f.Date == null ? null : new Date { Value = f.Date }, Place = f.Place == null ? null : new Place { Value = f.Place }
            }));
            // Couple facts are added only when a tree is passed in, taken from every family in
            // which the person is a parent.
            foreach (var family in tree?.Families.Where(f => f.FatherGid == person.Gid || f.MotherGid == person.Gid) ?? new OnlineFamily[0])
            {
                // Reuses this method on a temporary person that holds the family's facts. Skip(2)
                // drops its synthetic name and sex facts.
                var couple = ToFacts(new OnlinePerson { Facts = family.Facts }, null).Skip(2).ToList();
                couple.ForEach(f => f.ClientId = family.FatherGid == person.Gid ? family.MotherGid : family.FatherGid);
                facts.AddRange(couple);
            }
            return facts;
        }

        private static Sex ToSex(string value)
        {
            // Accepts both the letters and the full words, and anything else, null included, is
            // Unknown.
            return value == "M" || value == "Male" ? Sex.Male : value == "F" || value == "Female" ? Sex.Female : Sex.Unknown;
        }

        /// <summary>What a fact says, to compare the sides (blank and missing are alike).</summary>
        private static string Value(Fact fact)
        {
            // The name compares as trimmed "Given/Family". For example, given " Ann " with no
            // family name gives "Ann/".
            if (fact.Token == FactTokenName.Name)
                return (fact.Given ?? "").Trim() + "/" + (fact.Family ?? "").Trim();
            // Reading the sex through ToSex makes "M" and "Male" compare equal.
            if (fact.Token == FactTokenName.FT_local_designation)
                return ToSex(fact.Value).ToString();
            // For example, a BIRT fact with no value, date 1900 and no place gives "BIRT||1900|".
            return string.Join("|", fact.Type, fact.Value ?? "", fact.Date?.Value ?? "", fact.Place?.Value ?? "");
        }

        private static Person Copy(Person person, OperationType operation, IEnumerable<Fact> facts)
        {
            // The copy keeps the person's note but takes the given facts in place of the person's
            // own.
            var copy = new Person { Id = person.Id, ClientId = person.ClientId, Sex = person.Sex, Note = person.Note, Operation = operation };
            copy.Facts.AddRange(facts);
            return copy;
        }

        private static Fact Copy(Fact fact, OperationType operation, string amtId = null, string id = "")
        {
            // An id of "" keeps the fact's own ID, while null clears it. An amtId of null keeps
            // the fact's own online ID.
            return new Fact
            {
                Id = id == "" ? fact.Id : id, AmtId = amtId ?? fact.AmtId, ClientId = fact.ClientId, Token = fact.Token, Type = fact.Type, Preferred = fact.Preferred, Given = fact.Given,
                Family = fact.Family, Suffix = fact.Suffix, Value = fact.Value, Date = fact.Date, Place = fact.Place, Operation = operation
            };
        }

        /// <summary>The local ID of a record of the sync model (for a fact or citation, the part after the person's).</summary>
        private static int LocalId(string id)
        {
            // Takes the number after the last colon, so "12:34" gives 34. Null or non-numeric text
            // gives 0.
            return int.TryParse(id?.Split(':').Last(), out int local) ? local : 0;
        }
    }
}
