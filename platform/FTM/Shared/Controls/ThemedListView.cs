using System;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>
    /// A list whose rows are drawn by its owner: in details view each cell gets its background
    /// (the highlight on selected rows) and is then handed to DrawListSubItem, or drawn as text
    /// when nothing handles it.
    /// </summary>
    public class ThemedListView : ListView
    {
        /// <summary>Whether selected rows take the program's colours (Settings) rather than the system's highlight.</summary>
        public bool UseThemedColor { get; set; }

        public event EventHandler<DrawThemedListViewSubItemEventArgs> DrawListSubItem;

        public void FillRectangle(Graphics graphics, Rectangle bounds, Color color)
        {
            using (var brush = new SolidBrush(color))
            {
                graphics.FillRectangle(brush, bounds);
            }
        }

        /// <summary>Draws one line of text, cut with an ellipsis where it does not fit.</summary>
        public void DrawText(Graphics graphics, Rectangle bounds, Color color, string text)
        {
            TextRenderer.DrawText(graphics, text, Font, bounds, color,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }

        /// <summary>Draws the image; on a selected row its rectangle is first filled with the row's colour.</summary>
        public void DrawImage(Graphics graphics, Rectangle bounds, Color backColor, Image image, bool selected)
        {
            if (selected)
            {
                FillRectangle(graphics, bounds, backColor);
            }

            graphics.DrawImage(image, bounds);
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            // Details rows are drawn cell by cell in OnDrawSubItem.
            e.DrawDefault = View != View.Details;
            base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            base.OnDrawSubItem(e);
            bool selected = e.Item.Selected;
            Color back = !selected ? e.Item.BackColor : UseThemedColor ? Settings.Default.ControlDarkColor : SystemColors.Highlight;
            Color fore = !selected ? e.Item.ForeColor : UseThemedColor ? Settings.Default.ControlTextColor : SystemColors.HighlightText;
            FillRectangle(e.Graphics, e.Bounds, back);

            var args = new DrawThemedListViewSubItemEventArgs(e.Graphics, e.Bounds, e.Item, e.SubItem, e.ColumnIndex, back, fore);
            if (DrawListSubItem != null)
            {
                DrawListSubItem(this, args);
            }
            else
            {
                DrawText(e.Graphics, e.Bounds, fore, e.SubItem.Text);
            }
        }
    }

    /// <summary>A cell of a ThemedListView to draw, with the colours of its row.</summary>
    public class DrawThemedListViewSubItemEventArgs : EventArgs
    {
        public DrawThemedListViewSubItemEventArgs(Graphics graphics, Rectangle bounds, ListViewItem item, ListViewItem.ListViewSubItem subItem,
            int columnIndex, Color backColor, Color foreColor)
        {
            Graphics = graphics;
            Bounds = bounds;
            Item = item;
            SubItem = subItem;
            ColumnIndex = columnIndex;
            BackColor = backColor;
            ForeColor = foreColor;
        }

        public Graphics Graphics { get; }

        public Rectangle Bounds { get; }

        public ListViewItem Item { get; }

        public ListViewItem.ListViewSubItem SubItem { get; }

        public int ColumnIndex { get; }

        public Color BackColor { get; }

        public Color ForeColor { get; }
    }
}
