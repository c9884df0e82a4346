using System.Drawing;
using System.Windows.Forms;
using FTM.Shared;

namespace FTM.UI.PlanModule
{
    /// <summary>Tells that the online tree was downloaded into a linked tree, and offers to view it online.</summary>
    public class AncestryTreeSuccessLinkedDialog : Form
    {
        private readonly CheckBox _chkViewOnline = new CheckBox { Text = GlobalStrings.ViewOnlineTree, Location = new Point(12, 70), AutoSize = true };

        public AncestryTreeSuccessLinkedDialog()
        {
            Text = GlobalStrings.ProductName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(420, 140);
            Controls.Add(new Label { Text = GlobalStrings.OnlineTreeDownloaded, Location = new Point(12, 12), Size = new Size(396, 50) });
            Controls.Add(_chkViewOnline);
            var ok = new Button { Text = "OK", Location = new Point(320, 102), Size = new Size(88, 26), DialogResult = DialogResult.OK };
            Controls.Add(ok);
            AcceptButton = ok;
        }

        /// <summary>The user asked to see the tree online.</summary>
        public bool ViewOnlineTree => _chkViewOnline.Checked;
    }
}
