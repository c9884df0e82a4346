namespace FTM.Sync.Data
{
    /// <summary>What a sync does to a record. FM_* are the states the change log keeps (insert, update, unchanged).</summary>
    public enum OperationType
    {
        None,
        Nothing,
        Add,
        Merge,
        Update,
        Delete,
        FM_NONE,
        FM_UPDATE,
        /// <summary>The duplicate resolver names a record new on its side so.</summary>
        FM_INSERT = Add,
        /// <summary>The change log's details name Add, Merge and Delete so.</summary>
        New = Add,
        Changed = Merge,
        Deleted = Delete
    }

    /// <summary>How a conflict is resolved. Left is the desktop side, right the online side.</summary>
    public enum ConflictResolutionType
    {
        None,
        UseLeft,
        UseRight,
        UseNonBlank,
        UseOlder,
        UseNewest,
        FtmAppend,
        AmtAppend,
        Amalgamated,
        PreventOverride,
        ResolveMatchFtm,
        ResolveMatchAmt,
        FtmWins = UseLeft,
        AmtWins = UseRight
    }

    public enum Sex
    {
        Unknown,
        Male,
        Female,
        Other
    }

    /// <summary>The role a person has in a relationship to the record's person.</summary>
    public enum Role
    {
        Relative,
        Father,
        Mother,
        Child,
        Spouse
    }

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

    /// <summary>The kind of a sync fact (the online service's fact tokens).</summary>
    public enum FactTokenName
    {
        OTHER,
        NAME,
        SEX,
        Name,
        Fact_Name,
        FT_name_other,
        FT_local_designation,
        LockBirthDate,
        LockBirthPlace,
        LockMarriageDate,
        LockDeathDate
    }
}
