using System.Collections.Generic;
using MyFamily.Shared.Interfaces;

namespace FTM.Sync.ATM3
{
    /// <summary>A person of a sync Project (FTM.Sync.Data.Project): the ID it has on the other side, names, sex, facts and the titles of the sources it cites.</summary>
    public class ProjectPerson
    {
        public string Id { get; set; }

        public string GivenName { get; set; }

        public string Surname { get; set; }

        public string Sex { get; set; }

        public List<ProjectFact> Facts { get; } = new List<ProjectFact>();

        public List<string> Sources { get; } = new List<string>();
    }

    /// <summary>A fact: its kind, text (the kind's name for an Event), date and place.</summary>
    public class ProjectFact
    {
        public FactTypeID Type { get; set; }

        public string Text { get; set; }

        public string Date { get; set; }

        public string Place { get; set; }
    }

    /// <summary>A family of a Project: the parents' IDs (either may be missing) and the children's.</summary>
    public class ProjectFamily
    {
        public string FatherId { get; set; }

        public string MotherId { get; set; }

        public List<string> ChildIds { get; } = new List<string>();
    }
}
