using System;
using System.Collections.Generic;
using FTM.Sync.ATM3;

namespace FTM.Sync.Data
{
    /// <summary>
    /// A tree in the sync model: the whole tree for an upload, or the records one side of a sync
    /// changed, as the sync engine compares and merges them.
    /// </summary>
    public class Project : Identity
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string Version { get; set; }

        /// <summary>The ID of the person the tree starts from (its home person).</summary>
        public string RootPerson { get; set; }

        /// <summary>True for the changes read from the online tree.</summary>
        public bool FromAmt { get; set; }

        /// <summary>True once the names of the deleted records were filled in (for the change log's details).</summary>
        public bool AmtNamesLoaded { get; set; }

        /// <summary>When the tree file was last changed.</summary>
        public DateTime ProjectModificationDate { get; set; }

        /// <summary>The tree's sync version when the project was made.</summary>
        public int ProjectSyncVersion { get; set; }

        public List<Person> People { get; } = new List<Person>();

        public List<Artifact> Artifacts { get; } = new List<Artifact>();

        public List<Repository> Repositories { get; } = new List<Repository>();

        public List<Source> Sources { get; } = new List<Source>();

        public List<Hint> Hints { get; } = new List<Hint>();

        public List<CropRect> CropRects { get; } = new List<CropRect>();

        public Statistics Statistics { get; set; }

        public Info Info { get; set; }

        /// <summary>The people of a tree read from another service (FamilySearch), with their families.</summary>
        public List<ProjectPerson> Persons { get; } = new List<ProjectPerson>();

        public List<ProjectFamily> Families { get; } = new List<ProjectFamily>();
    }
}
