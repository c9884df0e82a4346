using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.Common
{
    /// <summary>A button with a drop-down part on its right: a click there opens its ContextMenuStrip, a click elsewhere is a plain click.</summary>
    public class SplitButton : Button
    {
        private const int SplitWidth = 16;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && ContextMenuStrip != null && e.X >= Width - SplitWidth)
            {
                ContextMenuStrip.Show(this, new Point(0, Height));
                return;
            }

            base.OnMouseDown(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (ContextMenuStrip == null)
                return;
            int x = Width - SplitWidth;
            e.Graphics.DrawLine(SystemPens.ControlDark, x, 4, x, Height - 5);
            int cx = x + SplitWidth / 2, cy = Height / 2;
            e.Graphics.FillPolygon(Enabled ? SystemBrushes.ControlText : SystemBrushes.GrayText,
                new[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 2) });
        }
    }
}
