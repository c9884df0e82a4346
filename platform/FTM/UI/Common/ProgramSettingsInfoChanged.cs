using System;

namespace FTM.UI.Common.ProgramSettingsInfoChanged
{
    /// <summary>What a change of the program's settings touched, as the ProgramSettingsChanged event tells it.</summary>
    [Flags]
    public enum SettingsChanged
    {
        None = 0,
        Appearance = 1 << 0,
        Colors = 1 << 1,
        DarkerControlColors = 1 << 2,
        DisplayColors = 1 << 3,
        DisplayColorsChanged = 1 << 4,
        FormLayout = 1 << 5,
        ImageColorsChanged = 1 << 6,
        IncludeLivingPeopleOnReports = 1 << 7,
        ProgramColors = 1 << 8,
        ProjectFolder = 1 << 9,
        UIControlColor = 1 << 10
    }
}
