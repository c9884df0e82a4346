using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>What a worker reports its progress to.</summary>
    public interface IProgressCallback
    {
        void SetText(int index, string text);

        void SetRange(int minimum, int maximum);

        void SetPosition(int position);

        void Increment(int value);
    }

    /// <summary>
    /// Shows the progress of a worker: its lines of text, a bar and a Cancel button. Shown, it starts the
    /// worker; it closes when the worker sets DialogResult (from any thread) or when the worker thread ends.
    /// A line is "key|flags|label|value" (flags: p a path, shortened with an ellipsis; % the percent line,
    /// whose value may hold {0} for the percent done), or a plain label.
    /// </summary>
    public class ProgressDialog : Form, IProgressCallback
    {
        private readonly Thread _thread;
        private readonly Task _task;
        private readonly List<Line> _lines = new List<Line>();
        private readonly ProgressBar _bar = new ProgressBar { Location = new Point(12, 0), Size = new Size(416, 20) };
        private readonly Button _btnCancel = new Button { Text = GlobalStrings.ProgressDialogCancel, Size = new Size(88, 26) };
        private readonly System.Windows.Forms.Timer _textTimer = new System.Windows.Forms.Timer { Interval = 250 };
        private readonly object _sync = new object();
        private Line _percentLine;
        private int _minimum;
        private int _maximum;
        private int _position;
        private ProgressBarStyle _style = ProgressBarStyle.Blocks;
        private bool _canCancel;
        private bool _posted;

        public ProgressDialog(string title, bool showPercent, int maximum, Thread worker, params string[] labels)
            : this(title, showPercent, maximum, labels)
        {
            _thread = worker;
        }

        public ProgressDialog(string title, bool showPercent, int maximum, Task worker, params string[] labels)
            : this(title, showPercent, maximum, labels)
        {
            _task = worker;
        }

        private ProgressDialog(string title, bool showPercent, int maximum, string[] labels)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            _maximum = maximum;
            foreach (var label in labels)
            {
                AddLine(label);
            }

            if (showPercent && _percentLine == null)
            {
                AddLine("comp|%||" + GlobalStrings.ProgressDialogPercentComplete);
            }

            var y = 12 + _lines.Count * 22;
            _bar.Top = y;
            _btnCancel.Location = new Point(428 - _btnCancel.Width, y + 32);
            _btnCancel.Click += (sender, e) => Cancel();
            Controls.Add(_bar);
            Controls.Add(_btnCancel);
            ClientSize = new Size(440, _btnCancel.Bottom + 12);
            _textTimer.Tick += (sender, e) => UpdateView();
        }

        /// <summary>Raised on the UI thread when the user cancels.</summary>
        public event EventHandler Canceled;

        public bool IsCancelling { get; private set; }

        public bool CanCancel
        {
            get => _canCancel;
            set => SetCancellable(value);
        }

        /// <summary>The text of the percent line.</summary>
        public string PercentCompleteText
        {
            set => SetText(null, value);
        }

        /// <summary>Ends the dialog with this result; the worker may set it from its own thread.</summary>
        public new DialogResult DialogResult
        {
            get => base.DialogResult;
            set => Post(() => base.DialogResult = value);
        }

        /// <summary>Sets the value of the line of that key (null: the percent line).</summary>
        public void SetText(string key, string text)
        {
            var line = key == null ? _percentLine : _lines.Find(l => l.Key == key);
            if (line != null)
            {
                Change(() => line.Text = text);
            }
        }

        public void SetText(int index, string text)
        {
            if (index >= 0 && index < _lines.Count)
            {
                Change(() => _lines[index].Text = text);
            }
        }

        public void SetRange(int minimum, int maximum)
        {
            Change(() =>
            {
                _minimum = minimum;
                _maximum = maximum;
            });
        }

        public void SetPosition(int position)
        {
            Change(() => _position = position);
        }

        public void StepTo(int position)
        {
            SetPosition(position);
        }

        public void PerformStep()
        {
            Increment(1);
        }

        public void Increment(int value)
        {
            Change(() => _position += value);
        }

        public void SetCancellable(bool cancellable)
        {
            Change(() => _canCancel = cancellable);
        }

        public void SetProgressBarStyle(ProgressBarStyle style)
        {
            Change(() => _style = style);
        }

        /// <summary>Hides the dialog at once, so that it does not stand over an error message.</summary>
        public void HideOnError()
        {
            Post(Hide);
        }

        /// <summary>From now on the text is redrawn four times a second instead of at each change (for fast workers).</summary>
        public void StartUpdateTextTimer()
        {
            _textTimer.Start();
        }

        public void StopUpdateTextTimer()
        {
            _textTimer.Stop();
            UpdateView();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            UpdateView();
            if (_thread != null)
            {
                if (_thread.ThreadState.HasFlag(ThreadState.Unstarted))
                {
                    _thread.Start();
                }

                // A worker that ends without a result ends the dialog (cancelled if the user asked).
                ThreadPool.QueueUserWorkItem(state =>
                {
                    _thread.Join();
                    Post(() =>
                    {
                        if (Visible && base.DialogResult == DialogResult.None)
                        {
                            base.DialogResult = IsCancelling ? DialogResult.Cancel : DialogResult.OK;
                        }
                    });
                });
            }
            else if (_task != null && _task.Status == TaskStatus.Created)
            {
                _task.Start();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _textTimer.Dispose();
            }

            base.Dispose(disposing);
        }

        private void AddLine(string label)
        {
            var parts = label.Split('|');
            var line = parts.Length < 4 ? new Line { Caption = label, Text = string.Empty }
                : new Line { Key = parts[0], Caption = parts[2], Text = parts[3] };
            var top = 12 + _lines.Count * 22;
            var captionWidth = string.IsNullOrEmpty(line.Caption) ? 0 : 130;
            line.CaptionLabel = new Label { Text = line.Caption, Location = new Point(12, top), Size = new Size(captionWidth, 20), UseMnemonic = false };
            line.ValueLabel = new Label
            {
                Location = new Point(12 + captionWidth, top), Size = new Size(416 - captionWidth, 20), UseMnemonic = false,
                AutoEllipsis = parts.Length >= 4 && parts[1].Contains("p")
            };
            if (parts.Length >= 4 && parts[1].Contains("%"))
            {
                _percentLine = line;
            }

            Controls.Add(line.CaptionLabel);
            Controls.Add(line.ValueLabel);
            _lines.Add(line);
        }

        private void Cancel()
        {
            if (_canCancel && !IsCancelling)
            {
                IsCancelling = true;
                _btnCancel.Enabled = false;
                Canceled?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Changes the state under the lock and has it shown (at once, or at the next tick of the text timer).</summary>
        private void Change(Action change)
        {
            lock (_sync)
            {
                change();
                if (_posted || _textTimer.Enabled)
                {
                    return;
                }

                _posted = IsHandleCreated;
            }

            Post(UpdateView);
        }

        /// <summary>Runs the action on the UI thread (later, when called from another one); before the window exists it runs at once.</summary>
        private void Post(Action action)
        {
            if (IsHandleCreated && InvokeRequired)
            {
                try
                {
                    BeginInvoke(action);
                }
                catch (InvalidOperationException)
                {
                    // the window was closed meanwhile
                }
            }
            else if (!IsDisposed)
            {
                action();
            }
        }

        private void UpdateView()
        {
            if (!IsHandleCreated)
            {
                return;
            }

            lock (_sync)
            {
                _posted = false;
                _bar.Style = _style;
                _bar.Minimum = 0;
                _bar.Maximum = Math.Max(1, _maximum - _minimum);
                var done = Math.Max(0, Math.Min(_position - _minimum, _bar.Maximum));
                _bar.Value = done;
                _btnCancel.Enabled = _canCancel && !IsCancelling;
                foreach (var line in _lines)
                {
                    line.ValueLabel.Text = line == _percentLine && line.Text != null && line.Text.Contains("{0}")
                        ? string.Format(line.Text, done * 100 / _bar.Maximum) : line.Text;
                }
            }
        }

        private sealed class Line
        {
            public string Key;
            public string Caption;
            public string Text;
            public Label CaptionLabel;
            public Label ValueLabel;
        }
    }
}
