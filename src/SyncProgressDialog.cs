using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.UI.Extra.Sync;

namespace FTM.UI.PlanModule
{
    /// <summary>
    /// The progress of a sync (download, import, upload): the overall bar counts the steps, the lower bar the
    /// work of the current step, with Cancel. A worker set with SetWorkerThread starts when the dialog is shown;
    /// the worker ends the dialog by setting DialogResult (from any thread). A derived dialog may show a WPF view
    /// instead (SubstituteContenteByWPFView); its model then gets the same values.
    /// </summary>
    public class SyncProgressDialog : Form
    {
        public enum DIALOG_TYPE
        {
            /// <summary>An import: its value is the number of overall steps (reading, records, citations media, saving).</summary>
            DIALOG_TYPE_IMPORT = 4
        }

        private readonly Label _lblTitle = new Label { Location = new Point(12, 12), Size = new Size(416, 20) };
        private readonly Label _lblSource = new Label { Location = new Point(12, 36), Size = new Size(416, 20), AutoEllipsis = true };
        private readonly Label _lblTarget = new Label { Location = new Point(12, 58), Size = new Size(416, 20), AutoEllipsis = true };
        private readonly ProgressBar _totalBar = new ProgressBar { Location = new Point(12, 84), Size = new Size(416, 16) };
        private readonly Label _lblStep = new Label { Location = new Point(12, 108), Size = new Size(416, 20), AutoEllipsis = true };
        private readonly ProgressBar _stepBar = new ProgressBar { Location = new Point(12, 130), Size = new Size(416, 20) };
        private readonly Button _btnCancel = new Button { Text = GlobalStrings.ProgressDialogCancel, Location = new Point(340, 162), Size = new Size(88, 26) };
        private BackgroundWorker _worker;
        private IProgressSyncViewModel _viewModel;
        private int _total;
        private int _totalMax = 1;
        private int _step;
        private int _stepMax = 100;
        private string _stepText = string.Empty;
        private ProgressBarStyle _stepStyle = ProgressBarStyle.Blocks;
        private bool _cancellable = true;

        protected bool _isCancelling;
        protected string _lastErrorMessage;

        public SyncProgressDialog(IMessageBoxService messageBoxService)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            _btnCancel.Click += (sender, e) => Cancel();
            Controls.AddRange(new Control[] { _lblTitle, _lblSource, _lblTarget, _totalBar, _lblStep, _stepBar, _btnCancel });
            ClientSize = new Size(440, 224);
        }

        /// <summary>Raised when the user (or a lost connection) cancels.</summary>
        public event EventHandler Canceled;

        public SyncType SyncType { get; set; }

        public SyncErrorLevel ErrorLevel { get; set; }

        public bool IsCancelling => _isCancelling;

        public string LastErrorMessage => _lastErrorMessage;

        /// <summary>Why the service refused the sync (SetAuthorizeError); null when it did not.</summary>
        public string AuthorizeErrorMessage { get; private set; }

        /// <summary>The connection was lost during the sync.</summary>
        public bool IsNoConnection { get; private set; }

        /// <summary>Ends the dialog with this result; the worker may set it from its own thread.</summary>
        public new DialogResult DialogResult
        {
            get => base.DialogResult;
            set => Post(() => base.DialogResult = value);
        }

        /// <summary>Title, what is done, the target and source names, and the number of overall steps.</summary>
        public void Init(string title, string text, string target, string source, int totalSteps)
        {
            Text = title;
            _lblTitle.Text = text;
            _lblTarget.Text = target;
            _lblSource.Text = source;
            _totalMax = Math.Max(1, totalSteps);
            _total = 0;
            ShowProgress(false);
        }

        public void SetWorkerThread(BackgroundWorker worker)
        {
            _worker = worker;
        }

        /// <summary>Starts the worker (once).</summary>
        public void DoWork()
        {
            if (_worker != null && !_worker.IsBusy)
            {
                var worker = _worker;
                _worker = null;
                worker.RunWorkerAsync();
            }
        }

        public void SetCancellable(bool cancellable)
        {
            _cancellable = cancellable;
            ShowProgress(false);
        }

        /// <summary>Tells the user whether Cancel may be used now.</summary>
        public void SetCancelMessage(bool cancellable)
        {
            SetCancellable(cancellable);
        }

        public void HideOnError()
        {
            Post(Hide);
        }

        /// <summary>The connection was lost: the sync is cancelled; donotRetry also keeps the user from cancelling again.</summary>
        public void HandleOfflineState(bool donotRetry)
        {
            IsNoConnection = true;
            Post(() =>
            {
                Cancel();
                if (donotRetry)
                {
                    SetCancellable(false);
                }
            });
        }

        public void IncrementTotalProgress()
        {
            _total = Math.Min(_total + 1, _totalMax);
            ShowProgress(false);
        }

        /// <summary>Starts a new current step: its text, length and bar style.</summary>
        public void SetupCurrentProgress(string text, int maximum, ProgressBarStyle style = ProgressBarStyle.Blocks)
        {
            _stepText = text ?? string.Empty;
            _stepMax = Math.Max(1, maximum);
            _step = 0;
            _stepStyle = style;
            ShowProgress(true);
        }

        public void SetupCurrentProgressText(string text)
        {
            _stepText = text ?? string.Empty;
            ShowProgress(true);
        }

        /// <summary>Moves the current bar to position (0: one further); a text that is not empty replaces the step's text.</summary>
        public void IncrementCurrentProgress(int position, string text)
        {
            _step = Math.Min(position > 0 ? position : _step + 1, _stepMax);
            if (!string.IsNullOrEmpty(text))
            {
                _stepText = text;
            }

            ShowProgress(true);
        }

        public void ResetCurrentProgress()
        {
            _step = 0;
            ShowProgress(true);
        }

        public int GetCurrentMaximum() => _stepMax;

        public int GetCurrentPosition() => _step;

        /// <summary>The text of the current step.</summary>
        public string CurrentStepLabel => _stepText;

        /// <summary>Links of the downloaded tree to citations, sources and repositories it lacks (by online ID).</summary>
        public List<string> FailedCitationsLinks { get; set; }

        public List<string> FailedSourcesLinks { get; set; }

        public List<string> FailedRepositoryLinks { get; set; }

        protected void SetAuthorizeError(Exception error)
        {
            AuthorizeErrorMessage = error?.Message ?? GlobalStrings.SyncError;
            _lastErrorMessage = AuthorizeErrorMessage;
        }

        /// <summary>Shows the WPF view (with its model) over the dialog's own controls; width and height (or offsetY) grow the dialog.</summary>
        protected void SubstituteContenteByWPFView(object view, IProgressSyncViewModel viewModel, int width = 0, int height = 0, int offsetY = 0)
        {
            _viewModel = viewModel;
            _viewModel.AncestryMemberTree = _lblSource.Text;
            _viewModel.FamilyTreeMaker = _lblTarget.Text;
            _viewModel.TopText = _lblTitle.Text;
            _viewModel.CancelAction = Cancel;
            ((System.Windows.FrameworkElement)view).DataContext = viewModel;
            ClientSize = new Size(ClientSize.Width + width, ClientSize.Height + height + offsetY);
            Controls.Clear();
            Controls.Add(new System.Windows.Forms.Integration.ElementHost { Dock = DockStyle.Fill, Child = (System.Windows.UIElement)view });
            ShowProgress(true);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            DoWork();
        }

        private void Cancel()
        {
            if (_cancellable && !_isCancelling)
            {
                _isCancelling = true;
                _lastErrorMessage = null;
                ShowProgress(false);
                Canceled?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Shows the values (on the UI thread).</summary>
        private void ShowProgress(bool step)
        {
            Post(() =>
            {
                _totalBar.Maximum = _totalMax;
                _totalBar.Value = Math.Min(_total, _totalMax);
                _stepBar.Style = _stepStyle;
                _stepBar.Maximum = _stepMax;
                _stepBar.Value = Math.Min(_step, _stepMax);
                _lblStep.Text = _stepText;
                _btnCancel.Enabled = _cancellable && !_isCancelling;
                if (_viewModel != null)
                {
                    _viewModel.CurrentTotalStep = _total;
                    _viewModel.TotalStepCount = _totalMax;
                    _viewModel.StepDescription = _stepText;
                    _viewModel.CurrentStep = _step;
                    _viewModel.StepCount = _stepMax;
                    _viewModel.IsStepCountUnknow = _stepStyle == ProgressBarStyle.Marquee;
                    _viewModel.IsCancelEnabled = _cancellable && !_isCancelling;
                }
            });
        }

        /// <summary>Runs the action on the UI thread (later, from another thread); before the window exists, at once.</summary>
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
    }
}
