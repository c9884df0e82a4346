using System.Collections.Generic;

namespace FTM.Sync.Data
{
    /// <summary>A person of the sync model: facts, relationships, citations, media, web links and notes.</summary>
    public class Person : Identity
    {
        public Sex Sex { get; set; }

        /// <summary>The ID of the artifact that is the person's portrait.</summary>
        public string ImageId { get; set; }

        public Note Note { get; set; }

        public Note ResearchNote { get; set; }

        public FamilySearch FamilySearch { get; set; }

        /// <summary>The person's name online (a deleted person's, for the change log).</summary>
        public string AmtName { get; set; }

        public bool IgnoreInChangeLog { get; set; }

        public List<Fact> Facts { get; } = new List<Fact>();

        public List<Relationship> Relationships { get; } = new List<Relationship>();

        public List<Citation> Citations { get; } = new List<Citation>();

        public List<ArtifactReference> Artifacts { get; } = new List<ArtifactReference>();

        public List<Weblink> Weblinks { get; } = new List<Weblink>();
    }

    /// <summary>A fact of a person (or, shared, of a couple): a name fact has Given/Family/Suffix, others Value, Date and Place.</summary>
    public class Fact : Identity
    {
        public FactTokenName Token { get; set; }

        /// <summary>The fact type's name (a custom fact's own).</summary>
        public string Type { get; set; }

        public bool Preferred { get; set; }

        public string Given { get; set; }

        public string Family { get; set; }

        public string Suffix { get; set; }

        public string Value { get; set; }

        public Date Date { get; set; }

        public string DateValue => Date?.Value;

        public Place Place { get; set; }

        public List<ArtifactReference> Artifacts { get; } = new List<ArtifactReference>();
    }

    /// <summary>A date as written, with the year, month and day read from it (0: not given).</summary>
    public class Date
    {
        public string Value { get; set; }

        public int Year { get; set; }

        public int Month { get; set; }

        public int Day { get; set; }
    }

    /// <summary>A place as written, with its parts where known.</summary>
    public class Place
    {
        public string Value { get; set; }

        public string Country { get; set; }

        public string State { get; set; }

        public string County { get; set; }

        public string City { get; set; }

        public string Township { get; set; }
    }

    public class Note : Identity
    {
        public string Value { get; set; }
    }

    /// <summary>A relationship of a person to another (Id/AmtId: the other person's), with its nature and role.</summary>
    public class Relationship : Identity
    {
        public RelationshipNature Nature { get; set; }

        public Role Role { get; set; }

        /// <summary>The IDs of the two people: the record's person and the relative.</summary>
        public string Source { get; set; }

        public string Target { get; set; }

        public bool Preferred { get; set; }

        /// <summary>The desktop family the relationship comes from.</summary>
        public string FamilyId { get; set; }
    }

    /// <summary>A citation of a source by a person, with the facts it supports (References).</summary>
    public class Citation : Identity
    {
        public bool IsPrivate { get; set; }

        public string SourceId { get; set; }

        public string SourceAmtId { get; set; }

        public string PersonId { get; set; }

        public string DatabaseId { get; set; }

        public string RecordId { get; set; }

        public string Page { get; set; }

        public Date Date { get; set; }

        public string Link { get; set; }

        public string Text { get; set; }

        public Note Note { get; set; }

        public bool ReadOnly { get; set; }

        public List<ArtifactReference> Artifacts { get; } = new List<ArtifactReference>();

        public List<CitationReference> References { get; } = new List<CitationReference>();
    }

    public class Source : Identity
    {
        public bool IsPrivate { get; set; }

        public string RepositoryId { get; set; }

        public string DatabaseId { get; set; }

        public string Title { get; set; }

        public string Author { get; set; }

        public string Publisher { get; set; }

        public string PublishLocation { get; set; }

        public string PublishDate { get; set; }

        public string CallNumber { get; set; }

        public Note Note { get; set; }

        public bool ReadOnly { get; set; }
    }

    public class Repository : Identity
    {
        public bool IsPrivate { get; set; }

        public string Name { get; set; }

        public string Phone { get; set; }

        public string Address { get; set; }

        public string Email { get; set; }

        public string CallNumber { get; set; }

        public Note Note { get; set; }
    }

    /// <summary>A media item of the tree (Location: the local file), with what it is attached to.</summary>
    public class Artifact : Identity
    {
        public string ImageId { get; set; }

        public string DocStoreId { get; set; }

        public string Location { get; set; }

        public string Thumbnail { get; set; }

        public string Name { get; set; }

        public string Size { get; set; }

        public string Type { get; set; }

        public string SubType { get; set; }

        public string Category { get; set; }

        public Date Date { get; set; }

        public Place Place { get; set; }

        public string Description { get; set; }

        public string Metadata { get; set; }

        public bool IsTreeOwned { get; set; }

        public PersonReference PersonReference { get; set; }

        public FactReference FactReference { get; set; }

        public CitationReference CitationReference { get; set; }

        public CommentReference CommentReference { get; set; }
    }

    /// <summary>The links of a media item (Id/AmtId: the artifact's) to people, facts and citations.</summary>
    public class ArtifactReference : Identity
    {
        public List<PersonReference> PersonReferences { get; } = new List<PersonReference>();

        public List<FactReference> FactReferences { get; } = new List<FactReference>();

        public List<CitationReference> CitationReferences { get; } = new List<CitationReference>();

        public List<Identity> AllReferences { get; } = new List<Identity>();
    }

    public class PersonReference : Identity
    {
    }

    public class FactReference : Identity
    {
        public string PersonId { get; set; }

        public string FactId { get; set; }
    }

    public class CitationReference : Identity
    {
        /// <summary>The ID of the citation pointed at.</summary>
        public string CitationId { get; set; }

        public string PersonId { get; set; }

        public string FactId { get; set; }

        public string Quality { get; set; }
    }

    public class CommentReference : Identity
    {
        public string CitationId { get; set; }

        public string Subject { get; set; }

        public string Comment { get; set; }
    }

    public class Weblink : Identity
    {
        public string Name { get; set; }

        public string Url { get; set; }
    }

    /// <summary>The person's ID in the FamilySearch tree.</summary>
    public class FamilySearch : Identity
    {
        public string FamilySearchId { get; set; }
    }

    /// <summary>The crop of a person's portrait (Id: the person's).</summary>
    public class CropRect : Identity
    {
        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }

    /// <summary>A person's portrait, as one side of a portrait conflict.</summary>
    public class PersonImage : Identity
    {
        public string ImageId { get; set; }

        public CropRect ImageCropRect { get; set; }
    }

    public class Hint : Identity
    {
        public System.Guid FtmGuid { get; set; }
    }

    public class ArtifactError : Identity
    {
        public string Message { get; set; }
    }

    /// <summary>Where a project was made: the program and system, and the sync times.</summary>
    public class Info
    {
        public string FtmVersion { get; set; }

        public string OS { get; set; }

        public string OSVersion { get; set; }

        public string LastSyncEndUtc { get; set; }

        public string LastSyncEndLocal { get; set; }

        public string CurrentSyncStartUtc { get; set; }

        public string CurrentSyncStartLocal { get; set; }
    }
}
