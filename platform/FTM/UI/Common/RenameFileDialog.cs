using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FTM.UI.Common
{
    /// <summary>Asks for another name for a file whose name is taken; FileName is the new path, in the same folder.</summary>
    public class RenameFileDialog : Form
    {
        private readonly string _folder;
        private readonly TextBox _name;

        public RenameFileDialog(string fileName)
        {
            _folder = Path.GetDirectoryName(fileName);
            Text = "Rename File";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(400, 112);
            Controls.Add(new Label { Text = "A file named \"" + Path.GetFileName(fileName) + "\" already exists. Type a new name for the file:", Location = new Point(12, 10), Size = new Size(376, 32) });
            _name = new TextBox { Text = Path.GetFileName(fileName), Location = new Point(12, 46), Size = new Size(376, 20) };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(232, 78), Size = new Size(75, 23) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(313, 78), Size = new Size(75, 23) };
            Controls.AddRange(new Control[] { _name, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string FileName => Path.Combine(_folder, _name.Text.Trim());

        /// <summary>A name that the file system accepts and that no file has yet.</summary>
        public static bool IsValidFileName(string fileName)
        {
            string name = Path.GetFileName(fileName);
            return !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && !File.Exists(fileName);
        }
    }
}
