using System.Configuration;

namespace FTM.UI.PlanModule.Properties
{
    internal sealed partial class Settings
    {
        /// <summary>Saves the settings. Each one is set to its value first: Mono writes a setting not set in this run as empty, losing its default.</summary>
        public override void Save()
        {
            foreach (SettingsProperty property in Properties)
            {
                _ = this[property.Name];
                SettingsPropertyValue value = PropertyValues[property.Name];
                value.PropertyValue = value.PropertyValue;
            }

            base.Save();
        }
    }
}
