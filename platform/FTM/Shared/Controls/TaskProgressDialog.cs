using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>The work a TaskProgressDialog waits for.</summary>
    public class TaskProgressViewModel
    {
        /// <summary>The work; the dialog starts it when it is not started yet.</summary>
        public Task Task { get; set; }
    }

    /// <summary>A small dialog with a moving bar that waits for a task: OK when the task ends, Cancel when the user cancels.</summary>
    public class TaskProgressDialog : Form
    {
        private readonly TaskProgressViewModel _model;

        public TaskProgressDialog(TaskProgressViewModel model)
        {
            _model = model;
            Text = GlobalStrings.PleaseWait;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 84);
            var cancel = new Button { Text = GlobalStrings.ProgressDialogCancel, DialogResult = DialogResult.Cancel, Bounds = new Rectangle(232, 48, 76, 26) };
            Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, Bounds = new Rectangle(12, 14, 296, 20) });
            Controls.Add(cancel);
            CancelButton = cancel;
        }

        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);
            if (_model.Task.Status == TaskStatus.Created)
                _model.Task.Start();
            _model.Task.ContinueWith(t =>
            {
                if (Visible)
                    DialogResult = DialogResult.OK;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
