using MyFamily.Shared.Interfaces;

namespace FTM.Data.DB
{
    // Rows of the tree file as the import and creation paths write them: a record is written when it is
    // created (so it has its ID) and again by its manager's SaveObject.

    public interface IDbPerson
    {
        int ID { get; }

        /// <summary>The Sex number as text ("1" male), from the preferred Gender fact.</summary>
        string Sex { get; }

        int NameFactId { get; }

        int PreferredMediaFileId { get; set; }

        IDbRelationship PreferredRelationship { get; set; }

        IDbChildRelationship PreferredChildRelationship { get; set; }

        /// <summary>Makes the fact the person's preferred one of its type, at once; a Name or Gender fact also sets the person's name or sex.</summary>
        void SetFactPreferred(IDbFact fact);

        void Save();
    }

    public interface IDbFact
    {
        int ID { get; }

        FactTypeID FactTypeID { get; }

        string Text { get; set; }

        /// <summary>The encoded date (DateExtensions.EncodeDate), or null.</summary>
        string Date { get; set; }

        int PlaceId { get; set; }
    }

    public interface IDbRelationship
    {
        int ID { get; }

        int Person1Id { get; }

        int Person2Id { get; }

        /// <summary>A RelationshipStatus number.</summary>
        int Status { get; set; }

        /// <summary>Makes the person a child of the couple.</summary>
        IDbChildRelationship CreateChildRelationship(IDbPerson child);
    }

    public interface IDbChildRelationship
    {
        int ID { get; }

        int RelationshipId { get; }

        int PersonId { get; }
    }

    public interface IDbPlace
    {
        int ID { get; }

        string Name { get; }
    }

    public interface IDbMediaFile
    {
        int ID { get; }

        string FileName { get; }

        string Caption { get; }

        /// <summary>The stored thumbnail image bytes, or null.</summary>
        byte[] Thumbnail { get; }
    }

    /// <summary>A category of the records of one table.</summary>
    public interface IDbTag
    {
        int ID { get; }

        string Name { get; }
    }
}
