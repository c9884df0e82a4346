using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>The colours of the tool bars at the foot of a view: flat, in the program's panel colours.</summary>
    public class BottomViewProfessionalColorTable : ProfessionalColorTable
    {
        public override Color ToolStripGradientBegin => Settings.Default.ControlLightColor;

        public override Color ToolStripGradientMiddle => Settings.Default.ControlLightColor;

        public override Color ToolStripGradientEnd => Settings.Default.ControlLightColor;

        public override Color ToolStripBorder => Settings.Default.GrayTextColor;
    }
}
