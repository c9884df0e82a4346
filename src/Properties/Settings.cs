using System.Configuration;

namespace FTM.UI.PlanModule.Properties
{
    internal sealed partial class Settings
    {
        /// <summary>Saves the settings. Each one is read first: Mono writes a setting never read in this run as empty, losing its default.</summary>
        public override void Save()
        {
            foreach (SettingsProperty property in Properties)
            {
                _ = this[property.Name];
            }

            base.Save();
        }
    }
}
