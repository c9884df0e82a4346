/*
 * A label that paints as usual, or, with the Bullet style, draws a bullet at the padding's
 * top-left and its text wrapped beside it.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.Common
{
    public enum ListItemStyle
    {
        None,
        Bullet
    }

    /// <summary>A label shown as an item of a list: a bullet, then its text, wrapped beside the bullet.</summary>
    public class ListItemLabel : Label
    {
        public ListItemLabel(IContainer container)
        {
            container?.Add(this);
        }

        public ListItemStyle ListItemStyle { get; set; }

        /// <summary>The space around the bullet.</summary>
        public Padding BulletPadding { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Any style but Bullet is painted by the base label.
            if (ListItemStyle != ListItemStyle.Bullet)
            {
                base.OnPaint(e);
                return;
            }

            const string bullet = "\u2022";
            // A disabled label draws both the bullet and the text in the system grey text colour.
            var color = Enabled ? ForeColor : SystemColors.GrayText;
            TextRenderer.DrawText(e.Graphics, bullet, Font, new Point(BulletPadding.Left, BulletPadding.Top), color);
            // The text starts after the bullet's width plus the left and right padding; for
            // example, padding of 4 on each side and a 6-pixel bullet give an indent of 14.
            var indent = BulletPadding.Horizontal + TextRenderer.MeasureText(bullet, Font).Width;
            // NoPrefix shows ampersands as they are, and WordBreak wraps the text within the width
            // left after the indent.
            TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(indent, BulletPadding.Top, Width - indent, Height - BulletPadding.Top), color,
                TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix);
        }
    }
}
