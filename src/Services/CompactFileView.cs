/*
 * Builds a fixed-size compaction dialog in code: a label, two check boxes, and OK and Cancel
 * buttons. Setting these as the accept and cancel buttons lets Enter and Escape close the dialog
 * with the matching DialogResult. After the dialog closes, callers read BackupBeforeCompacting and
 * ExtendedAnalysis. Setting AllowBackup to false hides the backup choice.
 */
using System.Drawing;
using System.Windows.Forms;
using FTM.Shared;

namespace FTM.UI.PlanModule.Services
{
    /// <summary>Asks how to compact the tree: whether to back it up first and whether to check it thoroughly.</summary>
    public class CompactFileView : Form
    {
        /// <summary>
        /// The backup box starts checked, so a user who changes nothing gets a backup whenever
        /// backups are allowed.
        /// </summary>
        private readonly CheckBox _chkBackup = new CheckBox { Name = "chkBackup", Text = GlobalStrings.CompactBackupFirst, Checked = true, Bounds = new Rectangle(12, 64, 356, 22) };
        private readonly CheckBox _chkExtended = new CheckBox { Name = "chkExtended", Text = GlobalStrings.CompactExtendedAnalysis, Bounds = new Rectangle(12, 90, 356, 22) };

        public CompactFileView()
        {
            Text = GlobalStrings.CompactDialogTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 156);
            var ok = new Button { Name = "btnOK", Text = GlobalStrings.OK, DialogResult = DialogResult.OK, Bounds = new Rectangle(212, 120, 75, 26) };
            var cancel = new Button { Name = "btnCancel", Text = GlobalStrings.ProgressDialogCancel, DialogResult = DialogResult.Cancel, Bounds = new Rectangle(293, 120, 75, 26) };
            Controls.AddRange(new Control[] { new Label { Text = GlobalStrings.CompactDialogText, Bounds = new Rectangle(12, 12, 356, 46) }, _chkBackup, _chkExtended, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private bool _allowBackup = true;

        /// <summary>Whether the backup choice is offered; without it there is no backup first.</summary>
        public bool AllowBackup
        {
            get => _allowBackup;
            // Hiding the box does not clear its Checked state. The flag is what turns the backup
            // off: with AllowBackup false and the box still checked, BackupBeforeCompacting
            // returns false.
            set => _chkBackup.Visible = _allowBackup = value;
        }

        public bool BackupBeforeCompacting => _allowBackup && _chkBackup.Checked;

        public bool ExtendedAnalysis => _chkExtended.Checked;
    }
}
