/*
 * Counts the records of a project for the sync. CalculateStatistics walks the project's people
 * and, through them, their facts and citations. It gathers every media link at those three levels
 * into one list and sums the counts from that list. References is set last, because it is built
 * from three of the other totals.
 */
using System.Collections.Generic;
using System.Linq;

namespace FTM.Sync.Data
{
    /// <summary>The counts of the records of a project.</summary>
    public class Statistics
    {
        public int People { get; set; }
        public int Relationships { get; set; }
        public int Facts { get; set; }
        public int Notes { get; set; }
        public int References { get; set; }
        public int Sources { get; set; }
        public int Citations { get; set; }
        public int Repositories { get; set; }
        public int Artifacts { get; set; }
        public int PersonReferences { get; set; }
        public int FactReferences { get; set; }
        public int CitationReferences { get; set; }
        public int NoteReferences { get; set; }
        public int CommentReferences { get; set; }
        public int NumPeopleInTree { get; set; }
        public List<ArtifactError> ArtifactErrors { get; } = new List<ArtifactError>();

        public static Statistics CalculateStatistics(Project project)
        {
            var people = project.People;
            // Collects the media links on a person, on each of the person's facts and on each of
            // the person's citations. A media item linked at all three levels adds three entries.
            var references = people.SelectMany(p => p.Artifacts.Concat(p.Facts.SelectMany(f => f.Artifacts)).Concat(p.Citations.SelectMany(c => c.Artifacts))).ToList();
            // Notes counts a person once for a Note and once more for a ResearchNote, so a person
            // with both counts 2. CitationReferences adds the media links to citations and each
            // citation's own fact links in References.
            var statistics = new Statistics
            {
                People = people.Count,
                NumPeopleInTree = people.Count,
                Relationships = people.Sum(p => p.Relationships.Count),
                Facts = people.Sum(p => p.Facts.Count),
                Notes = people.Count(p => p.Note != null) + people.Count(p => p.ResearchNote != null),
                Sources = project.Sources.Count,
                Citations = people.Sum(p => p.Citations.Count),
                Repositories = project.Repositories.Count,
                Artifacts = project.Artifacts.Count,
                PersonReferences = references.Sum(r => r.PersonReferences.Count),
                FactReferences = references.Sum(r => r.FactReferences.Count),
                CitationReferences = references.Sum(r => r.CitationReferences.Count) + people.Sum(p => p.Citations.Sum(c => c.References.Count)),
                CommentReferences = project.Artifacts.Count(a => a.CommentReference != null)
            };
            // Example: 2 person links, 3 fact links and 4 citation links make References 9.
            statistics.References = statistics.PersonReferences + statistics.FactReferences + statistics.CitationReferences;
            return statistics;
        }
    }
}
