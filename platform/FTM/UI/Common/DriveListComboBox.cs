using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.Common
{
    /// <summary>A drop-down list of drives (DriveItem), drawn in its ForeColor, which its owner greys while the list is not in use.</summary>
    public class DriveListComboBox : ComboBox
    {
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                Color color = (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : ForeColor;
                TextRenderer.DrawText(e.Graphics, Items[e.Index].ToString(), e.Font, e.Bounds, color, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }

            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }
}
