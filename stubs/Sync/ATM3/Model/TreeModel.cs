// Replaces: the record model of the online tree service's client library (a server's client): the
// IDs (Gids) and the records a request carries.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Sync.ATM3.Model
{
    /// <summary>An ID of the online service: "id:type:treeId" (V). Equal by V.</summary>
    public class Gid
    {
        public Gid()
        {
        }

        public Gid(string v)
        {
            V = v;
        }

        public string V { get; set; }

        /// <summary>The record's own ID (the first part of V).</summary>
        [JsonIgnore]
        public string Id => V?.Split(':')[0];

        /// <summary>The tree the record belongs to (the last part of V; 0: none).</summary>
        [JsonIgnore]
        public long TreeId => long.TryParse(V?.Split(':')[V.Split(':').Length - 1], out var id) ? id : 0;

        public override bool Equals(object obj) => obj is Gid other && other.V == V;

        public override int GetHashCode() => V?.GetHashCode() ?? 0;

        public override string ToString() => V;
    }

    /// <summary>The Gid of a person of a member tree.</summary>
    public class MemberTreePersonGid : Gid
    {
        public MemberTreePersonGid(string v) : base(v)
        {
        }
    }

    /// <summary>Something a request or an answer carries; ToJson writes it for the log.</summary>
    public abstract class JsonItem
    {
        public string ToJson() => JsonConvert.SerializeObject(this);
    }

    /// <summary>A record of a request; Us tells what the service does with it.</summary>
    public abstract class EntityBase : JsonItem
    {
        public enum UsEnum
        {
            Add,
            Replace,
            Delete
        }

        public Gid Gid { get; set; }

        public UsEnum Us { get; set; }
    }

    /// <summary>The records one request adds or changes in a tree.</summary>
    public class Container : JsonItem
    {
        public Container()
        {
        }

        public Container(List<TreePerson> persons, List<TreeCitation> citations, List<TreeSource> sources, List<TreeRepository> repositories,
            List<Media> media, List<TreeItem> trees, List<MediaTag> tags, string version)
        {
            Persons = persons;
            Citations = citations;
            Sources = sources;
            Repositories = repositories;
            Media = media;
            Trees = trees;
            Tags = tags;
            Version = version;
        }

        public List<TreePerson> Persons { get; set; }
        public List<TreeCitation> Citations { get; set; }
        public List<TreeSource> Sources { get; set; }
        public List<TreeRepository> Repositories { get; set; }
        public List<Media> Media { get; set; }
        public List<TreeItem> Trees { get; set; }
        public List<MediaTag> Tags { get; set; }
        public string Version { get; set; }
    }

    /// <summary>The tree itself: its name, description and root person.</summary>
    public class TreeItem : EntityBase
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public Gid RootPersonGid { get; set; }
    }

    /// <summary>A person: names (G given, S surname), genders, events (facts), relatives, media and note.</summary>
    public class TreePerson : EntityBase
    {
        public string Note { get; set; }
        public List<PersonNameItem> Names { get; set; } = new List<PersonNameItem>();
        public List<GenderItem> Genders { get; set; } = new List<GenderItem>();
        public List<EventItem> Events { get; set; } = new List<EventItem>();
        public List<RelativeItem> Relatives { get; set; } = new List<RelativeItem>();
        public List<Gid> MediaGids { get; set; } = new List<Gid>();
    }

    /// <summary>An attribute of a person: its ID (temporary until the service gives one).</summary>
    public abstract class AttributeItem
    {
        public string Id { get; set; }
    }

    public class PersonNameItem : AttributeItem
    {
        public string G { get; set; }
        public string S { get; set; }
    }

    public class GenderItem : AttributeItem
    {
        /// <summary>"M", "F" or "U".</summary>
        public string V { get; set; }
    }

    public class EventItem : AttributeItem
    {
        /// <summary>The fact's tag (BIRT, DEAT, MARR, OCCU...).</summary>
        public string T { get; set; }
        public string D { get; set; }
        public string P { get; set; }
        public string Desc { get; set; }
        public List<Gid> CitationGids { get; set; } = new List<Gid>();
    }

    /// <summary>A relative of a person: "F" father, "M" mother, "S" spouse.</summary>
    public class RelativeItem
    {
        public Gid Gid { get; set; }
        public string T { get; set; }

        /// <summary>The couple's facts (spouse only).</summary>
        public List<EventItem> Events { get; set; }
    }

    /// <summary>A citation of a source (Sgid) by a person (Pgid).</summary>
    public class TreeCitation : EntityBase
    {
        public Gid Pgid { get; set; }
        public Gid Sgid { get; set; }
        public string Page { get; set; }
        public string Note { get; set; }
    }

    public class TreeSource : EntityBase
    {
        public Gid Rgid { get; set; }
        public string Title { get; set; }
        public string Author { get; set; }
        public string Publisher { get; set; }
        public string Note { get; set; }
    }

    public class TreeRepository : EntityBase
    {
        public string Name { get; set; }
        public string Address { get; set; }
    }

    /// <summary>A media item of the tree: the uploaded file (MediaId) and its title.</summary>
    public class Media : EntityBase
    {
        public string MediaId { get; set; }
        public string Title { get; set; }
    }

    /// <summary>A link of media to a person, with the part of the picture that shows the person.</summary>
    public class MediaTag : EntityBase
    {
        public Gid MediaGid { get; set; }
        public Gid PersonGid { get; set; }
        public string Rect { get; set; }
    }

    /// <summary>A pointer from a record to a media item.</summary>
    public class MediaPointer
    {
        public Gid MediaGid { get; set; }
    }
}
