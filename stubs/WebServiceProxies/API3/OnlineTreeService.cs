// Replaces: the online tree service's handling of tree uploads and changes (a server). It works on
// the stand-in store (OnlineTreeStore): new records get IDs there, and their Gids are answered.
using System;
using System.Collections.Generic;
using System.Linq;
using Sync.ATM3.JSON;
using Sync.ATM3;
using Sync.ATM3.Model;

namespace WebServiceProxies.API3
{
    /// <summary>What the service does with each request.</summary>
    public static class OnlineTreeService
    {
        public static CreateTreeResponse CreateTree(API3CreateTreeRequest request)
        {
            var response = new CreateTreeResponse();
            if (Refused("CreateTree", response))
                return response;
            var owner = FTMSecurity.GetCredentials()?.UserName?.UserName;
            response.TreeId = OnlineTreeStore.CreateTree(new OnlineTree { Name = request.Name, Description = request.Description, IsPublic = request.IsPublic, Owner = owner });
            response.TreeGid = new Gid(GidHelper.GenerateTreeGID(response.TreeId));
            return response;
        }

        public static AddPersonsResponse CreatePersons(API3CreatePersonsRequest request)
        {
            var response = new AddPersonsResponse();
            if (Refused("CreatePersons", response))
                return response;
            long treeId = request.TreeId != 0 ? request.TreeId : request.Persons.Select(p => p.Gid?.TreeId ?? 0).FirstOrDefault();
            return Change(treeId, response, tree =>
            {
                foreach (var person in request.Persons)
                {
                    var online = new OnlinePerson { Gid = NextId(tree, "I"), Sex = "U" };
                    tree.Persons.Add(online);
                    response.GidMap[person.Gid.V] = GidHelper.Create(online.Gid, GidHelper.PersonType, treeId);
                    SetPerson(tree, online, person, response);
                }
            });
        }

        public static UpdateContainerResponse UpdateContainer(Container container)
        {
            var response = new UpdateContainerResponse();
            if (Refused("UpdateContainer", response))
                return response;
            var gids = new IEnumerable<EntityBase>[] { container?.Media, container?.Repositories, container?.Sources, container?.Citations, container?.Persons, container?.Trees }
                .Where(l => l != null).SelectMany(l => l).Select(e => e.Gid);
            long treeId = gids.Select(g => g?.TreeId ?? 0).FirstOrDefault(id => id != 0);
            return Change(treeId, response, tree =>
            {
                if (container.Media != null)
                    response.AddMediaResponse = Part(container.Media, response, (m, part) =>
                    {
                        if (!OnlineTreeStore.TakeUploadedMedia(m.MediaId, treeId))
                            throw new InvalidOperationException("Media file " + m.MediaId + " was not uploaded.");
                        var online = tree.Media.FirstOrDefault(x => x.Gid == m.MediaId) ?? Add(tree.Media, new OnlineMedia { Gid = m.MediaId }, m.MediaId, m, part, GidHelper.MediaType, treeId);
                        online.Title = m.Title;
                        online.FileName = m.MediaId;
                    });
                if (container.Repositories != null)
                    response.AddCitationRepositoriesResponse = Part(container.Repositories, response, (r, part) =>
                    {
                        var id = NextId(tree, "R");
                        var online = Add(tree.Repositories, new OnlineRepository { Gid = id }, id, r, part, GidHelper.RepositoryType, treeId);
                        online.Name = r.Name;
                        online.Address = r.Address;
                    });
                if (container.Sources != null)
                    response.AddCitationSourcesResponse = Part(container.Sources, response, (s, part) =>
                    {
                        var id = NextId(tree, "S");
                        var online = Add(tree.Sources, new OnlineSource { Gid = id }, id, s, part, GidHelper.SourceType, treeId);
                        online.Title = s.Title;
                        online.Author = s.Author;
                        online.Publisher = s.Publisher;
                        online.Note = s.Note;
                        online.RepositoryGid = s.Rgid?.Id;
                    });
                if (container.Citations != null)
                    response.AddCitationsResponse = Part(container.Citations, response, (c, part) =>
                    {
                        var id = c.Us == EntityBase.UsEnum.Add ? NextId(tree, "C") : c.Gid.Id;
                        var online = c.Us == EntityBase.UsEnum.Add ? Add(tree.Citations, new OnlineCitation { Gid = id }, id, c, part, GidHelper.CitationType, treeId)
                            : Find(tree.Citations, id, x => x.Gid);
                        online.SourceGid = c.Sgid?.Id;
                        online.Page = c.Page;
                        online.Note = c.Note;
                    });
                if (container.Persons != null)
                    response.UpdatePersonsResponse = Part(container.Persons, response, (p, part) => SetPerson(tree, Find(tree.Persons, p.Gid.Id, x => x.Gid), p, part));
                if (container.Trees != null)
                    response.UpdateTreesResponse = Part(container.Trees, response, (t, part) =>
                    {
                        if (t.RootPersonGid != null)
                            tree.RootPersonGid = Find(tree.Persons, t.RootPersonGid.Id, x => x.Gid).Gid;
                        tree.Name = t.Name ?? tree.Name;
                        tree.Description = t.Description ?? tree.Description;
                    });
            });
        }

        public static DeletePersonsResponse DeletePersons(API3DeletePersonsRequest request)
        {
            var response = new DeletePersonsResponse();
            if (Refused("DeletePersons", response))
                return response;
            long treeId = request.PersonGids.Select(g => g.TreeId).FirstOrDefault();
            var ids = new HashSet<string>(request.PersonGids.Select(g => g.Id));
            return Change(treeId, response, tree =>
            {
                tree.Persons.RemoveAll(p => ids.Contains(p.Gid));
                foreach (var family in tree.Families)
                {
                    family.FatherGid = ids.Contains(family.FatherGid ?? "") ? null : family.FatherGid;
                    family.MotherGid = ids.Contains(family.MotherGid ?? "") ? null : family.MotherGid;
                    family.ChildGids.RemoveAll(ids.Contains);
                }
                tree.Families.RemoveAll(f => f.FatherGid == null && f.MotherGid == null || f.ChildGids.Count == 0 && (f.FatherGid == null || f.MotherGid == null));
            });
        }

        public static ListPersonsResponse ListPersons(ListPersonsRequest request)
        {
            var response = new ListPersonsResponse { Container = new Container { Persons = new List<TreePerson>() } };
            if (Refused("ListPersons", response))
                return response;
            var tree = OnlineTreeStore.GetTree(request.TreeGid?.TreeId ?? 0);
            if (tree == null)
            {
                response.Fail("No such tree.");
                return response;
            }
            int.TryParse(request.Page, out int page);
            int.TryParse(request.Rows, out int rows);
            string given = request.Options?.GivenName ?? "";
            response.Container.Persons.AddRange(tree.Persons.Where(p => (p.GivenName ?? "").StartsWith(given, StringComparison.OrdinalIgnoreCase))
                .Skip(Math.Max(0, page - 1) * rows).Take(rows > 0 ? rows : int.MaxValue)
                .Select(p => new TreePerson { Gid = GidHelper.Create(p.Gid, GidHelper.PersonType, tree.TreeId), Names = { new PersonNameItem { G = p.GivenName, S = p.Surname } } }));
            return response;
        }

        public static DeleteTreesResponse DeleteTrees(API3DeleteTreesRequest request)
        {
            var response = new DeleteTreesResponse();
            if (Refused("DeleteTrees", response))
                return response;
            foreach (long treeId in request.TreeIds)
            {
                if (OnlineTreeStore.GetTree(treeId) == null)
                    response.Fail("Tree " + treeId + " not found.");
                else
                    OnlineTreeStore.DeleteTree(treeId);
            }
            return response;
        }

        public static CreateMediaTagsResponse CreateMediaTags(API3CreateMediaTagsRequest request)
        {
            var response = new CreateMediaTagsResponse();
            if (Refused("CreateMediaTags", response))
                return response;
            long treeId = request.Tags.Select(t => t.MediaGid?.TreeId ?? 0).FirstOrDefault();
            return Change(treeId, response, tree =>
            {
                foreach (var tag in request.Tags)
                    tree.Attributes["tag:" + tag.MediaGid.Id + ":" + tag.PersonGid.Id] = tag.Rect;
            });
        }

        /// <summary>Sets a person's names, sex, facts, media and relatives (the families they make) from the request.</summary>
        private static void SetPerson(OnlineTree tree, OnlinePerson online, TreePerson person, ContainerPartResponse response)
        {
            var name = person.Names.FirstOrDefault();
            if (name != null)
            {
                online.GivenName = name.G;
                online.Surname = name.S;
                response.AttributeIdMap[name.Id ?? ""] = online.Gid + "-name";
            }
            var gender = person.Genders.FirstOrDefault();
            if (gender != null)
            {
                online.Sex = gender.V;
                response.AttributeIdMap[gender.Id ?? ""] = online.Gid + "-sex";
            }
            online.Facts = person.Events.Select(e => Fact(tree, e, response)).ToList();
            online.MediaGids = person.MediaGids.Select(g => g.Id).ToList();
            online.Note = person.Note;
            var father = person.Relatives.FirstOrDefault(r => r.T == "F")?.Gid.Id;
            var mother = person.Relatives.FirstOrDefault(r => r.T == "M")?.Gid.Id;
            if (father != null || mother != null)
            {
                var family = Family(tree, father, mother);
                if (!family.ChildGids.Contains(online.Gid))
                    family.ChildGids.Add(online.Gid);
            }
            foreach (var spouse in person.Relatives.Where(r => r.T == "S"))
            {
                var family = online.Sex == "F" ? Family(tree, spouse.Gid.Id, online.Gid) : Family(tree, online.Gid, spouse.Gid.Id);
                foreach (var e in spouse.Events ?? new List<EventItem>())
                    family.Facts.Add(Fact(tree, e, response));
            }
        }

        private static OnlineFact Fact(OnlineTree tree, EventItem e, ContainerPartResponse response)
        {
            var fact = new OnlineFact { Gid = NextId(tree, "F"), Type = e.T, Date = e.D, Place = e.P, Description = e.Desc, CitationGids = e.CitationGids.Select(g => g.Id).ToList() };
            response.AttributeIdMap[e.Id ?? ""] = fact.Gid;
            return fact;
        }

        /// <summary>The family of the two parents, made when there is none.</summary>
        private static OnlineFamily Family(OnlineTree tree, string father, string mother)
        {
            var family = tree.Families.FirstOrDefault(f => f.FatherGid == father && f.MotherGid == mother);
            if (family == null)
                tree.Families.Add(family = new OnlineFamily { Gid = NextId(tree, "FAM"), FatherGid = father, MotherGid = mother });
            return family;
        }

        /// <summary>Does one kind of record of a container; a record that cannot be done fails the part (and the answer).</summary>
        private static ContainerPartResponse Part<T>(List<T> items, UpdateContainerResponse response, Action<T, ContainerPartResponse> each)
        {
            var part = new ContainerPartResponse();
            foreach (var item in items)
            {
                try
                {
                    each(item, part);
                }
                catch (System.Exception ex)
                {
                    part.Fail(ex.Message);
                    response.Fail(ex.Message);
                }
            }
            foreach (var map in part.GidMap)
                response.GidMap[map.Key] = map.Value;
            return part;
        }

        private static TOnline Add<TOnline>(List<TOnline> list, TOnline online, string id, EntityBase entity, ContainerPartResponse part, int type, long treeId)
        {
            list.Add(online);
            part.GidMap[entity.Gid.V] = GidHelper.Create(id, type, treeId);
            return online;
        }

        private static TOnline Find<TOnline>(List<TOnline> list, string id, Func<TOnline, string> gid)
        {
            var found = list.FirstOrDefault(x => gid(x) == id);
            if (found == null)
                throw new InvalidOperationException("No record " + id + " in the tree.");
            return found;
        }

        public static string NextId(OnlineTree tree, string prefix)
        {
            tree.Attributes.TryGetValue("next-id", out string last);
            int next = (int.TryParse(last, out int n) ? n : 0) + 1;
            tree.Attributes["next-id"] = next.ToString();
            return prefix + next;
        }

        private static TResponse Change<TResponse>(long treeId, TResponse response, Action<OnlineTree> change) where TResponse : ApiResponse
        {
            if (OnlineTreeStore.ChangeTree(treeId, tree => { change(tree); return tree; }) == null)
                response.Fail("Tree " + treeId + " not found.");
            return response;
        }

        private static bool Refused(string kind, ApiResponse response)
        {
            if (OnlineTreeStore.Refuses(kind))
                response.Fail("The service refused the request.");
            return response.Errors != null;
        }
    }
}
