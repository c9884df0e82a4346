// Replaces: the JSON records of the online tree service (trees and what they hold), as the stand-in store keeps them.
using System;
using System.Collections.Generic;

namespace Sync.ATM3.JSON
{
    /// <summary>One online tree with everything it holds.</summary>
    public class OnlineTree
    {
        public long TreeId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Owner { get; set; }
        public bool IsPublic { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateModified { get; set; }
        public string RootPersonGid { get; set; }
        public List<OnlinePerson> Persons { get; set; } = new List<OnlinePerson>();
        public List<OnlineFamily> Families { get; set; } = new List<OnlineFamily>();
        public List<OnlineSource> Sources { get; set; } = new List<OnlineSource>();
        public List<OnlineCitation> Citations { get; set; } = new List<OnlineCitation>();
        public List<OnlineRepository> Repositories { get; set; } = new List<OnlineRepository>();
        public List<OnlineMedia> Media { get; set; } = new List<OnlineMedia>();
        public List<OnlineInvitee> Invitees { get; set; } = new List<OnlineInvitee>();
        public Dictionary<string, string> Attributes { get; set; } = new Dictionary<string, string>();
    }

    public class OnlinePerson
    {
        public string Gid { get; set; }
        public string GivenName { get; set; }
        public string Surname { get; set; }
        /// <summary>"M", "F" or "U".</summary>
        public string Sex { get; set; }
        public string Note { get; set; }
        public List<OnlineFact> Facts { get; set; } = new List<OnlineFact>();
        public List<string> MediaGids { get; set; } = new List<string>();
    }

    public class OnlineFact
    {
        public string Gid { get; set; }
        /// <summary>The fact's tag (BIRT, DEAT, MARR, OCCU...).</summary>
        public string Type { get; set; }
        public string Date { get; set; }
        public string Place { get; set; }
        public string Description { get; set; }
        public List<string> CitationGids { get; set; } = new List<string>();
    }

    public class OnlineFamily
    {
        public string Gid { get; set; }
        public string FatherGid { get; set; }
        public string MotherGid { get; set; }
        public List<string> ChildGids { get; set; } = new List<string>();
        public List<OnlineFact> Facts { get; set; } = new List<OnlineFact>();
    }

    public class OnlineSource
    {
        public string Gid { get; set; }
        public string Title { get; set; }
        public string Author { get; set; }
        public string Publisher { get; set; }
        public string Note { get; set; }
        public string RepositoryGid { get; set; }
    }

    public class OnlineCitation
    {
        public string Gid { get; set; }
        public string SourceGid { get; set; }
        public string Page { get; set; }
        public string Note { get; set; }
    }

    public class OnlineRepository
    {
        public string Gid { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
    }

    public class OnlineMedia
    {
        public string Gid { get; set; }
        public string Title { get; set; }
        /// <summary>The media file's name; the file itself is kept in the store's media folder of the tree.</summary>
        public string FileName { get; set; }
    }

    /// <summary>A user the tree is shared with, and the role given.</summary>
    public class OnlineInvitee
    {
        public string UserName { get; set; }
        public string Role { get; set; }
    }
}
