namespace MyFamily.Shared.Interfaces
{
    /// <summary>The kind of a fact, stored in Fact.FactTypeID.</summary>
    public enum FactTypeID
    {
        Name = 1,
        Gender = 2,
        Birth = 3,
        Death = 4,
        ADNATestID = 91,

        /// <summary>The link of a person to FamilySearch (tree summaries count these facts).</summary>
        FamilySearchID = 92
    }

    /// <summary>The kind of a couple, stored in Relationship.Status.</summary>
    public enum RelationshipStatus
    {
        Unknown = 0,
        Marriage = 1
    }

    /// <summary>What the records of a category (a tag) are.</summary>
    public enum CategoryType
    {
        None = 0,
        Media,
        Task
    }
}
