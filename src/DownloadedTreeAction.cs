namespace FTM.UI.PlanModule
{
    ///<summary>
    /// Enum for the behavior requested by the user for how to handle the downloaded tree data.
    ///</summary>
    public enum DownloadedTreeAction
    {
        /// <summary>
        /// What the user chose for downloaded tree data; Cancel means neither importing nor
        /// merging.
        /// </summary>
        Import,
        Merge,
        Cancel
    }
}
