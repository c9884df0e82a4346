namespace FTM.UI.PlanModule
{
    /// <summary>
    /// Enum for describing the level of the error.
    /// </summary>
    public enum SyncErrorLevel
    {
        /// <summary>
        /// Warning lets sync go on; Critical is the more severe level.
        /// </summary>
        Warning,
        Critical,
    }
}
