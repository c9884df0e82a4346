/*
 * Lets this panel receive changed program settings through one method.
 */
using FTM.UI.Common.ProgramSettingsInfoChanged;

namespace FTM.UI.PlanModule
{
    public interface IPlanProjectHistoryPanel
    {
        void PreferencesChanged(SettingsChanged info);
    }
}
