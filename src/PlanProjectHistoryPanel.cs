/*
 * Paints the panel in the program's background colour and repaints it when colour settings change.
 */
using System.Windows.Forms;
using FTM.Shared;
using FTM.UI.Common.ProgramSettingsInfoChanged;

namespace FTM.UI.PlanModule
{
    /// <summary>The tree's history panel; it follows the program's colours.</summary>
    [System.ComponentModel.ToolboxItem(false)]
    public class PlanProjectHistoryPanel : UserControl, IPlanProjectHistoryPanel
    {
        public PlanProjectHistoryPanel()
        {
            SetDisplayColors();
        }

        public void PreferencesChanged(SettingsChanged info)
        {
            // SettingsChanged is tested as a flag, so only changes that include colours repaint
            // the panel.
            if ((info & SettingsChanged.Colors) != 0)
            {
                SetDisplayColors();
            }
        }

        private void SetDisplayColors()
        {
            BackColor = Settings.Default.BackgroundPanel;
        }
    }
}
