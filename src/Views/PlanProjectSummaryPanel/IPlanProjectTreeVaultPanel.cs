/*
 * Provides a single hook for passing a SettingsChanged notice to the panel.
 */
using FTM.UI.Common.ProgramSettingsInfoChanged;

namespace FTM.UI.PlanModule.Views.PlanProjectSummaryPanel
{
    public interface IPlanProjectTreeVaultPanel
    {
        void PreferencesChanged(SettingsChanged info);
    }
}
