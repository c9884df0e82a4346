namespace FTM.UI.PlanModule.SearchManager
{
    /// <summary>
    /// Known tree file formats in declared order; the members after the explicit zero take the
    /// values 1 through 8.
    /// </summary>
    public enum FTMFileVersion
    {
        OLD_NONSQLVERSION = 0,
        NONFTM_GEDCOM,
        OLD_SQLITEVERSION,
        DDA,
        DDA3,

        FTM2014,

        FTM2014_1,

        FTM2017,

        FTM2019,

        /// <summary>
        /// An alias that must move whenever a newer version is added after FTM2019.
        /// </summary>
        LAST_VERSION = FTM2019,

        /// <summary>
        /// The version could not be read (the file is missing or unreadable).
        /// </summary>
        None = -1,

        /// <summary>
        /// Another program's file the tree lists show but only import can read (.paf, .leg, .fdb).
        /// </summary>
        Unsupported = -2,
    }
}
