/*
 * Turns a downloaded FamilySearch export into the Project paired with it by ProvideDataCreator.
 * ReadProjectAsync runs on a worker thread. It first adds one ProjectPerson per exported person,
 * one progress step each. It then builds families, first from couple relations and then from child
 * relations. Families are keyed by an ordered (father, mother) pair, so a couple and its children
 * can share one ProjectFamily.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FTM.Communication;
using FTM.Services.FamilySearch;
using FTM.Sync.ATM3;
using FTM.Sync.Data;
using FTM.Shared.Interfaces;
using MyFamily.Shared.Interfaces;

namespace FTM.Sync.Shared
{
    /// <summary>The kind of tree a sync reader or writer handles.</summary>
    public enum SchemaType
    {
        Ancestry,
        API3,
        FamilySearch_TOGETHER
    }
}

namespace FTM.Sync.Shared.FS
{
    /// <summary>A downloaded FamilySearch tree and the Project it is read into.</summary>
    public interface IProvideData
    {
        ExportPersonResponse Response { get; }

        Project Project { get; }
    }

    public static class ProvideDataCreator
    {
        /// <summary>
        /// The Project starts empty; ReadProjectAsync fills this same instance and returns it.
        /// </summary>
        public static IProvideData Create(ExportPersonResponse response)
        {
            return new ProvideData { Response = response, Project = new Project() };
        }

        private class ProvideData : IProvideData
        {
            public ExportPersonResponse Response { get; set; }

            public Project Project { get; set; }
        }
    }

    /// <summary>Reads a FamilySearch export into its Project: the people with their facts, and a family for each couple and each set of parents.</summary>
    public class FSTreesDataReader
    {
        /// <summary>
        /// Keys match regardless of case, so "birth" and "BIRTH" both give FactTypeID.Birth.
        /// </summary>
        private static readonly Dictionary<string, FactTypeID> FactTypes = new Dictionary<string, FactTypeID>(StringComparer.OrdinalIgnoreCase)
        {
            ["Birth"] = FactTypeID.Birth, ["Death"] = FactTypeID.Death, ["Burial"] = FactTypeID.Burial, ["Christening"] = FactTypeID.Christening,
            ["Baptism"] = FactTypeID.Baptism, ["Cremation"] = FactTypeID.Cremation, ["Residence"] = FactTypeID.Residence,
            ["Occupation"] = FactTypeID.Occupation, ["Education"] = FactTypeID.Education, ["Religion"] = FactTypeID.Religion,
            ["Emigration"] = FactTypeID.Emigration, ["Immigration"] = FactTypeID.Immigration, ["Naturalization"] = FactTypeID.Naturalization,
            ["Census"] = FactTypeID.Census, ["Title"] = FactTypeID.Title, ["Nickname"] = FactTypeID.Nickname
        };

        private readonly ICustomDoubleProgress _progress;

        /// <summary>A reader of FamilySearch exports (the one schema it reads).</summary>
        public FSTreesDataReader(SchemaType schema, ICustomDoubleProgress progress)
        {
            _progress = progress;
        }

        public Task<Project> ReadProjectAsync(IProvideData data, CancellationToken token)
        {
            return Task.Run(() =>
            {
                var project = data.Project;
                var people = data.Response.Persons;
                if (_progress != null)
                {
                    _progress.IsProgressIndeterminate = false;
                    // At least 1, so an export with no people still gets a nonzero progress range.
                    _progress.ProgressMax = Math.Max(1, people.Count);
                }

                foreach (var person in people)
                {
                    // Cancellation is checked once per person; people already added stay in the
                    // Project.
                    token.ThrowIfCancellationRequested();
                    project.Persons.Add(Read(person));
                    if (_progress != null)
                    {
                        _progress.ProgressValue += 1.0;
                    }
                }

                // ToDictionary throws on two people with the same Id. A relation naming an Id
                // missing from Persons can make the lookups in Family throw KeyNotFoundException.
                var sex = people.ToDictionary(p => p.Id, p => p.Gender);
                var families = new Dictionary<(string, string), ProjectFamily>();
                ProjectFamily Family(string a, string b)
                {
                    // The father is the male partner, else the one not female.
                    bool swap = a != null && (b == null ? sex[a] == "Female" : sex[b] == "Male" || sex[a] == "Female" && sex[b] != "Female");
                    // A female P1 and a male P2 give the key (P2, P1). A lone female P1 with b
                    // null gives (null, P1), filling the mother slot. With a null there is no
                    // swap, so the key stays (null, b).
                    var key = swap ? (b, a) : (a, b);
                    if (!families.TryGetValue(key, out var family))
                    {
                        // Once the pair is ordered father-first, a couple relation and a child
                        // relation of the same two parents reach the same key and add to one
                        // family, created the first time that key is met.
                        families[key] = family = new ProjectFamily { FatherId = key.Item1, MotherId = key.Item2 };
                        project.Families.Add(family);
                    }

                    return family;
                }

                foreach (var couple in data.Response.Relations)
                {
                    Family(couple.Person1, couple.Person2);
                }

                foreach (var child in data.Response.ChildRelations)
                {
                    // A child with only a mother lands in (null, mother) through the swap. With
                    // only a father it lands in (father, null). All children with neither parent
                    // share the single (null, null) family.
                    Family(child.Father ?? child.Mother, child.Father == null ? null : child.Mother).ChildIds.Add(child.Child);
                }

                return project;
            }, token);
        }

        private static ProjectPerson Read(FamilySearchPerson person)
        {
            var read = new ProjectPerson { Id = person.Id, GivenName = person.GivenName, Surname = person.Surname, Sex = person.Gender };
            foreach (var fact in person.Facts)
            {
                // A null Type is looked up as the empty string, which the table lacks, so it
                // becomes an event instead of throwing on a null key.
                bool known = FactTypes.TryGetValue(fact.Type ?? string.Empty, out var type);
                // Unknown types become FactTypeID.Event and keep the type in the text: Type
                // "Military" with Value "Army" gives "Military: Army", and a blank Value gives
                // just "Military". A known or blank Type keeps only the Value.
                read.Facts.Add(new ProjectFact
                {
                    Type = known ? type : FactTypeID.Event,
                    Text = known || string.IsNullOrWhiteSpace(fact.Type) ? fact.Value : string.IsNullOrWhiteSpace(fact.Value) ? fact.Type : fact.Type + ": " + fact.Value,
                    Date = fact.Date,
                    Place = fact.Place
                });
            }

            read.Sources.AddRange(person.Sources);
            return read;
        }
    }
}
