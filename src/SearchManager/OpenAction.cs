namespace FTM.UI.PlanModule.SearchManager
{
    /// <summary>
    /// What should be done with a selected item
    /// </summary>
    public enum OpenAction
    {
        /// <summary>
        /// Import a selected item
        /// </summary>
        Import = 0,
        /// <summary>
        /// Open a selected item
        /// </summary>
        Open = 1,
        /// <summary>
        /// Restore a selected item
        /// </summary>
        Restore = 2
    }
}
