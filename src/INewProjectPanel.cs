/*
 * Lets the panel receive changed program settings through one method.
 */
using FTM.UI.Common.ProgramSettingsInfoChanged;

namespace FTM.UI.PlanModule
{
    public interface INewProjectPanel
    {
        void PreferencesChanged(SettingsChanged info);
    }
}
