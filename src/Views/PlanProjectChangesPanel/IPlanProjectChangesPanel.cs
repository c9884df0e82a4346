/*
 * Lets the panel react to settings changes and either refresh or only clear its view.
 */
using FTM.UI.Common.ProgramSettingsInfoChanged;

namespace FTM.UI.PlanModule.Views.PlanProjectChangesPanel
{
    public interface IPlanProjectChangesPanel
    {
        void PreferencesChanged(SettingsChanged info);
        void UpdateView(bool clearOnly);
    }
}
