namespace FTM.UI.PlanModule.SearchManager.Interfaces
{
    /// <summary>
    /// The file extension of the tree file
    /// </summary>
    public enum LocalTreeGroup
    {
        /// <summary>
        /// Mobile Document
        /// </summary>
        Document,
        /// <summary>
        /// Backup of a mobile document
        /// </summary>
        Backup,
        /// <summary>
        /// Gedcom file
        /// </summary>
        Gedcom
    }
}
