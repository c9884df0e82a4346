namespace FTM.UI.PlanModule.SearchManager.DbInfoReader
{
    /// <summary>
    /// Names of the queries that can be read from a tree's database.
    /// </summary>
    internal enum CommandName
    {
        /// <summary>
        /// Get the error code if an error occured within API, 
        /// e.g. tried to open DDA1 file
        /// </summary>
        ErrorCode,
        /// <summary>
        /// Get ancestry tree state of selected tree
        /// </summary>
        AncestryState,
        /// <summary>
        /// Get date modified of selected tree
        /// </summary>
        DateModification,
        /// <summary>
        /// Get familysearch tree state of selected tree
        /// </summary>
        FamilySearchState,
        /// <summary>
        /// Get selected tree's filepath
        /// </summary>
        FilePath,
        /// <summary>
        /// Get Base64 string for selected tree's icon
        /// </summary>
        Icon,
        /// <summary>
        /// Get Base64 string for selected tree's icon if it is from v1
        /// </summary>
        IconOlderVersion,
        /// <summary>
        /// Get selected tree's count of media items
        /// </summary>
        MediaCount,
        /// <summary>
        /// Get selected tree's count of people
        /// </summary>
        PeopleCount,
        /// <summary>
        /// Get selected tree's preferred person
        /// </summary>
        PersonHome,
        /// <summary>
        /// Get selected tree's name
        /// </summary>
        TreeName,
        /// <summary>
        /// Get selected tree's TreeVault state
        /// </summary>
        TreeVaultState,

        /// <summary>
        /// Get the preferred person sex of selected tree
        /// </summary>
        HomePersonSex,
        /// <summary>
        /// Get the preferred person sex of selected tree when it's from v1
        /// </summary>
        HomePersonSexOlderVersion,

        /// <summary>
        /// Get the name of tree synchronized with selected tree
        /// </summary>
        AncestryTreeName,
        /// <summary>
        /// Get the id of tree synchronized with selected tree
        /// </summary>
        AncestryTreeId,
    }
}
