namespace FTM.Data.NextDB.Managers
{
    /// <summary>Where the tree's settings are written.</summary>
    public sealed class DbSettingsProvider
    {
        /// <summary>Writes the settings not yet written: the tree's settings are written as they are set, so none are left.</summary>
        public void Commit()
        {
        }
    }
}
