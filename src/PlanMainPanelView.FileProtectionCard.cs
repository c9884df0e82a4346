/*
 * Shows a fixed reminder with OK and a "do not show again" box. The caller shows it modally and
 * reads chkNotShowAgain afterwards.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.PlanModule
{
    public partial class PlanMainPanelView
    {
        /// <summary>Reminds the user, before an export, that the exported file holds private facts to keep safe.</summary>
        public class FileProtectionCard : Form
        {
            /// <summary>
            /// The field is public so the caller can read Checked after the dialog closes.
            /// </summary>
            public CheckBox chkNotShowAgain;

            public FileProtectionCard()
            {
                Text = "Protect Your Exported File";
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MaximizeBox = MinimizeBox = ShowInTaskbar = false;
                StartPosition = FormStartPosition.CenterParent;
                ClientSize = new Size(420, 150);
                Controls.Add(new Label
                {
                    Text = "The exported file can hold private facts about living people. Keep it in a safe place and share it only with people you trust.",
                    Location = new Point(12, 12), Size = new Size(396, 60)
                });
                chkNotShowAgain = new CheckBox { Text = "Do not show this again", Location = new Point(12, 80), AutoSize = true };
                // The OK button's DialogResult closes the modal dialog, and AcceptButton lets
                // Enter do the same.
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(333, 114), Size = new Size(75, 23) };
                Controls.AddRange(new Control[] { chkNotShowAgain, ok });
                AcceptButton = ok;
            }
        }
    }
}
