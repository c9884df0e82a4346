// Replaces: the whole-tree answer of the online tree service's client library (a server's client).
using System.Collections.Generic;

namespace Sync.ATM3.JSON
{
    /// <summary>An online tree downloaded whole: its people, families, sources, citations, repositories and media.</summary>
    public class API3DownloadTreeResponse
    {
        public long TreeId { get; set; }
        public string TreeName { get; set; }
        public string RootPersonGid { get; set; }
        public List<OnlinePerson> PersonsCollection { get; set; } = new List<OnlinePerson>();
        public List<OnlineFamily> FamiliesCollection { get; set; } = new List<OnlineFamily>();
        public List<OnlineSource> SourcesCollection { get; set; } = new List<OnlineSource>();
        public List<OnlineCitation> CitationsCollection { get; set; } = new List<OnlineCitation>();
        public List<OnlineRepository> RepositoriesCollection { get; set; } = new List<OnlineRepository>();
        public List<OnlineMedia> MediaCollection { get; set; } = new List<OnlineMedia>();
        /// <summary>The folder the media files of the tree can be copied from.</summary>
        public string MediaFolder { get; set; }
    }
}
