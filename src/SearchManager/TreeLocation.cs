namespace FTM.UI.PlanModule.SearchManager
{
    /// <summary>
    /// Location of a tree
    /// </summary>
    public enum TreeLocation
    {
        /// <summary>
        /// Tree has been recently accessed
        /// </summary>
        Recent,
        /// <summary>
        /// Local FTM application directory
        /// </summary>
        FtmFolder,
        /// <summary>
        /// Ancestry client
        /// </summary>
        Ancestry,
        /// <summary>
        /// Tree Vault client
        /// </summary>
        TreeVault,
        /// <summary>
        /// Local gedcom or ftm package locaton
        /// </summary>
        Local
    }
}
