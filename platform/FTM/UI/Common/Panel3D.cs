using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FTM.UI.Common
{
    /// <summary>
    /// A panel painted with a top-to-bottom gradient when both gradient colours are set, and with a
    /// raised 3D border when Draw3D is set.
    /// </summary>
    public class Panel3D : Panel
    {
        public Panel3D()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public bool Draw3D { get; set; }

        public Color GradientBegin { get; set; }

        public Color GradientEnd { get; set; }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (GradientBegin.IsEmpty || GradientEnd.IsEmpty || Width == 0 || Height == 0)
            {
                base.OnPaintBackground(e);
            }
            else
            {
                using (var brush = new LinearGradientBrush(ClientRectangle, GradientBegin, GradientEnd, LinearGradientMode.Vertical))
                {
                    e.Graphics.FillRectangle(brush, ClientRectangle);
                }
            }

            if (Draw3D)
            {
                ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, Border3DStyle.Raised);
            }
        }
    }
}
