/*
 * Draws a loading message centred in the control, in the program's soft text colour, each time the
 * control is painted.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>Covers a view while its data loads, saying so in the middle.</summary>
    public class WaitControl : UserControl
    {
        public WaitControl()
        {
            // ResizeRedraw repaints the whole control on resize, so the message stays centred;
            // double buffering draws it off screen first.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, GlobalStrings.Loading, Font, ClientRectangle, Settings.Default.ControlTextSoft,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
