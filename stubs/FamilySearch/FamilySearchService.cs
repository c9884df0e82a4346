// Replaces: the FamilySearch client of the research service (a server): sign-in, the current user,
// person look-up and the tree export, all answered from the store of FTM.Communication.FamilySearchStore.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FTM.Communication;
using FTM.Services.FamilySearch;
using Gx.Fs;
using WebServiceProxies.FamilySearch;

namespace FTM.Services.FamilySearch
{
    /// <summary>The people of an export, the couples among them and each child with the parents exported with it.</summary>
    public class ExportPersonResponse
    {
        public List<FamilySearchPerson> Persons { get; } = new List<FamilySearchPerson>();

        public List<FamilySearchCouple> Relations { get; } = new List<FamilySearchCouple>();

        public List<FamilySearchChildAndParents> ChildRelations { get; } = new List<FamilySearchChildAndParents>();

        /// <summary>The titles of the sources the exported people cite.</summary>
        public List<string> Sources { get; } = new List<string>();
    }

    public class FamilySearchCouple
    {
        public string Person1 { get; set; }

        public string Person2 { get; set; }
    }

    public class FamilySearchChildAndParents
    {
        public string Father { get; set; }

        public string Mother { get; set; }

        public string Child { get; set; }
    }
}

namespace FTM.Shared.Controls.ResearchService
{
    /// <summary>FamilySearch as the program uses it.</summary>
    public interface IFamilySearchService
    {
        bool IsLoggedIn { get; }

        bool Login();

        Task<FamilySearchPlatform> GetCurrentUserAsync(CancellationToken token);

        /// <summary>The name of the person of that ID; throws KeyNotFoundException when there is none.</summary>
        Task<string> GetFSPersonName(string fsId);

        /// <summary>
        /// The person of rootId with the asked-for generations of ancestors and descendants, and of descendants
        /// of each ancestor; isIncomplete when a linked person could not be fetched. An unknown root gives no people.
        /// </summary>
        Task<(ExportPersonResponse result, string rootPerson, bool isIncomplete)> ExportTreeAsync(string rootId, IProgress<double> progress,
            int ancestorGenerations, int descendantGenerations, int ancestorsDescendantGenerations, CancellationToken token);
    }

    /// <summary>FamilySearch answered from the store on this machine.</summary>
    public class FamilySearchService : IFamilySearchService
    {
        public bool IsLoggedIn => FamilySearchSecurity.IsLoggedIn;

        public bool Login() => FamilySearchSecurity.Login();

        public Task<FamilySearchPlatform> GetCurrentUserAsync(CancellationToken token)
        {
            return Task.Run(() =>
            {
                var me = FamilySearchStore.Get(SignedIn()) ?? throw new KeyNotFoundException(FamilySearchSecurity.UserPersonId);
                var answer = new FamilySearchPlatform();
                answer.Users.Add(new Gx.Fs.Users.User { PersonId = me.Id, DisplayName = me.FullName, FullName = me.FullName, FamilyName = me.Surname });
                return answer;
            }, token);
        }

        public Task<string> GetFSPersonName(string fsId)
        {
            return Task.Run(() =>
            {
                SignedIn();
                return (FamilySearchStore.Get(fsId) ?? throw new KeyNotFoundException(fsId)).FullName;
            });
        }

        public Task<(ExportPersonResponse result, string rootPerson, bool isIncomplete)> ExportTreeAsync(string rootId, IProgress<double> progress,
            int ancestorGenerations, int descendantGenerations, int ancestorsDescendantGenerations, CancellationToken token)
        {
            return Task.Run(() =>
            {
                SignedIn();
                var response = new ExportPersonResponse();
                var root = FamilySearchStore.Get(rootId);
                if (root == null)
                {
                    return (response, (string)null, false);
                }

                var people = new Dictionary<string, FamilySearchPerson> { [root.Id] = root };
                bool incomplete = false;
                // Walks generation by generation along one kind of link, adding the people it reaches.
                List<FamilySearchPerson> Walk(IEnumerable<FamilySearchPerson> from, Func<FamilySearchPerson, List<string>> links, int generations)
                {
                    var reached = new List<FamilySearchPerson>();
                    var level = from.ToList();
                    for (int g = 0; g < generations && level.Count > 0; g++)
                    {
                        token.ThrowIfCancellationRequested();
                        var next = new List<FamilySearchPerson>();
                        foreach (var id in level.SelectMany(links).Distinct())
                        {
                            if (!people.TryGetValue(id, out var person))
                            {
                                person = FamilySearchStore.Get(id);
                                incomplete |= person == null;
                                if (person == null)
                                {
                                    continue;
                                }

                                people[person.Id] = person;
                            }

                            next.Add(person);
                        }

                        reached.AddRange(next);
                        level = next;
                        progress?.Report(Math.Min(99.0, people.Count));
                    }

                    return reached;
                }

                var ancestors = Walk(new[] { root }, p => p.Parents, ancestorGenerations);
                Walk(new[] { root }, p => p.Children, descendantGenerations);
                Walk(ancestors, p => p.Children, ancestorsDescendantGenerations);
                response.Persons.AddRange(people.Values);
                foreach (var person in response.Persons)
                {
                    response.Relations.AddRange(person.Spouses.Where(s => people.ContainsKey(s) && string.CompareOrdinal(person.Id, s) < 0)
                        .Select(s => new FamilySearchCouple { Person1 = person.Id, Person2 = s }));
                    var parents = person.Parents.Where(people.ContainsKey).Select(id => people[id]).ToList();
                    if (parents.Count > 0)
                    {
                        var father = parents.FirstOrDefault(p => p.Gender == "Male") ?? parents.FirstOrDefault(p => p.Gender != "Female");
                        var mother = parents.FirstOrDefault(p => p != father);
                        response.ChildRelations.Add(new FamilySearchChildAndParents { Father = father?.Id, Mother = mother?.Id, Child = person.Id });
                    }
                }

                response.Sources.AddRange(response.Persons.SelectMany(p => p.Sources).Distinct());
                progress?.Report(100.0);
                return (response, root.Id, incomplete);
            }, token);
        }

        private static string SignedIn()
        {
            return FamilySearchSecurity.UserPersonId ?? throw new UnauthorizedAccessException("Not signed in to FamilySearch.");
        }
    }
}
