namespace MyFamily.Shared.Interfaces
{
    /// <summary>The kind of a fact, stored in Fact.FactTypeID.</summary>
    public enum FactTypeID
    {
        Name = 1,
        Gender = 2,
        Birth = 3,
        Death = 4,

        // The other events and facts a GEDCOM file brings (GedcomImportProvider maps its tags to these).
        Burial = 5,
        Christening = 6,
        Baptism = 7,
        Cremation = 8,
        Residence = 9,
        Occupation = 10,
        Education = 11,
        Religion = 12,
        Emigration = 13,
        Immigration = 14,
        Naturalization = 15,
        Census = 16,
        Marriage = 17,
        Divorce = 18,
        Engagement = 19,

        /// <summary>Any other event; its kind is in the fact's text.</summary>
        Event = 20,

        /// <summary>A title (Dr., Rev.) and a nickname, taken out of a typed name by its fixes (PersonName.Parse).</summary>
        Title = 21,
        Nickname = 22,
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

    /// <summary>How a child is related to a parent, or how a couple is related.</summary>
    public enum RelationshipNature
    {
        Unknown,
        Birth,
        Adopt,
        Foster,
        Sealing,
        ImmigrationSponsor,
        Inlaw,
        Step,
        Physical,
        Sponsor,
        God,
        WitnessFriend,
        CombinePss,
        Midwife
    }

    /// <summary>What the records of a category (a tag) are.</summary>
    public enum CategoryType
    {
        None = 0,
        Media,
        Task
    }
}
