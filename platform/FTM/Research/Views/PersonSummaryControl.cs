/*
 * Shows a person's name followed, in parentheses, by what the person's ToString gives for the
 * format "ls", in a bold label that fills a 32-pixel strip; a null person leaves the label empty.
 */
using System.Drawing;
using System.Windows.Forms;
using MyFamily.Shared.Interfaces;

namespace FTM.Research.Views
{
    /// <summary>Who a merge is about: the person's name and life span.</summary>
    public class PersonSummaryControl : UserControl
    {
        public PersonSummaryControl(IPerson person)
        {
            Height = 32;
            Controls.Add(new Label
            {
                Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font(SystemFonts.DefaultFont.FontFamily, 10, FontStyle.Bold),
                Text = person == null ? string.Empty : person + " (" + person.ToString("ls") + ")"
            });
        }
    }
}
