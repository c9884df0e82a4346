using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.Common
{
    /// <summary>The bracket that joins a person (at the middle of its left side) to the two parents (at its right corners).</summary>
    public class TreeLines : Control
    {
        private Color _lineColor = Color.Black;
        private int _lineWeight = 1;

        public TreeLines(IContainer container)
        {
            container?.Add(this);
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Color.Transparent;
        }

        public Color LineColor
        {
            get => _lineColor;
            set
            {
                _lineColor = value;
                Invalidate();
            }
        }

        public int LineWeight
        {
            get => _lineWeight;
            set
            {
                _lineWeight = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int half = _lineWeight / 2, x = Width / 2, top = half, bottom = Height - 1 - half, middle = Height / 2;
            using (var pen = new Pen(_lineColor, _lineWeight))
            {
                e.Graphics.DrawLine(pen, 0, middle, x, middle);
                e.Graphics.DrawLine(pen, x, top, x, bottom);
                e.Graphics.DrawLine(pen, x, top, Width, top);
                e.Graphics.DrawLine(pen, x, bottom, Width, bottom);
            }
        }
    }
}
