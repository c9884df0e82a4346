namespace FTM.UI.PlanModule
{
    ///<summary>
    /// Enum for the behavior requested by the user for how to handle the downloaded tree Link/Unlink.
    ///</summary>
    public enum LinkedUnlinkedAction
    {
        /// <summary>
        /// What the user chose about linking a downloaded tree; Cancel stops the process.
        /// </summary>
        Linked,
        Unlinked,
        Cancel
    }
}
