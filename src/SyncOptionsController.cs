/*
 * Lets the user choose automatic or manual sync for the open linked tree. The controller gets the
 * sync service from its work item and goes on only when that service is the concrete SyncManager;
 * otherwise it returns without showing anything. It reads the current settings, opens the window
 * with the stored AutoUpdate value, and writes the choice back only when the user clicks OK.
 */
using System.Drawing;
using System.Windows.Forms;
using FTM.Shared.Services;
using FTM.UI.PlanModule.Properties;
using Microsoft.Practices.SmartClient.Library;

namespace FTM.UI.PlanModule
{
    /// <summary>Shows the sync options of the open linked tree (sync automatically or manually) and keeps the choice in its sync settings.</summary>
    public class SyncOptionsController : WorkItemController
    {
        public override void Run()
        {
            var syncManager = WorkItem.Services.Get<ISyncService>() as FTM.Sync.Manager.SyncManager;
            if (syncManager == null)
                return;
            var setting = syncManager.GetSettings();
            // The using block disposes the form after ShowDialog, because a modal form is only
            // hidden, not disposed, when it closes.
            using (var dialog = new SyncOptionsWindow(setting.AutoUpdate))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Only AutoUpdate changes; the rest of the settings object read above is
                    // written back as it was.
                    setting.AutoUpdate = dialog.Automatic;
                    syncManager.SetSetting(setting);
                }
            }
        }
    }

    /// <summary>The sync options window: sync changes automatically or manually.</summary>
    public class SyncOptionsWindow : Form
    {
        private readonly RadioButton _automatic;

        public SyncOptionsWindow(bool automatic)
        {
            Text = Resources.SyncOptionsTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 200);
            var group = new GroupBox { Text = Resources.SyncChanges, Location = new Point(12, 12), Size = new Size(356, 140) };
            _automatic = new RadioButton { Text = Resources.Automatically, Location = new Point(12, 22), AutoSize = true, Checked = automatic };
            // Both radio buttons sit in the same group box, so checking one clears the other, and
            // Automatic only needs to read the first.
            var manual = new RadioButton { Text = Resources.Manually, Location = new Point(12, 78), AutoSize = true, Checked = !automatic };
            group.Controls.AddRange(new Control[]
            {
                _automatic, new Label { Text = Resources.AutomaticallyHint, Location = new Point(30, 44), Size = new Size(320, 30) },
                manual, new Label { Text = Resources.ManuallyHint, Location = new Point(30, 100), Size = new Size(320, 30) }
            });
            var ok = new Button { Text = Resources.OK, DialogResult = DialogResult.OK, Location = new Point(212, 164) };
            var cancel = new Button { Text = Resources.Cancel, DialogResult = DialogResult.Cancel, Location = new Point(293, 164) };
            Controls.AddRange(new Control[] { group, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public bool Automatic => _automatic.Checked;
    }
}
