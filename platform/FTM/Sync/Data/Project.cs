using System.Collections.Generic;
using FTM.Sync.ATM3;

namespace FTM.Sync.Data
{
    /// <summary>The records that one side of a sync changed, as the sync engine compares and merges them (incremental sync).</summary>
    public class Project
    {
        /// <summary>The ID of the person the tree starts from (its home person).</summary>
        public string RootPerson { get; set; }

        public List<ProjectPerson> Persons { get; } = new List<ProjectPerson>();

        public List<ProjectFamily> Families { get; } = new List<ProjectFamily>();
    }
}
