using System.ComponentModel;
using System.Windows;
using FTM.Shared;

namespace FTM.UI.Common.ClosableBase
{
    /// <summary>
    /// A window that does what its CloseableViewModel (its DataContext) asks: show, hide, come
    /// back or close; the user closing it goes through the view model too.
    /// </summary>
    public class CloseableWindow : Window
    {
        private bool _hideOnClose;
        private bool _closing;
        private CloseableViewModel _model;

        /// <summary>Follows the view model's requests from now on; hideOnClose keeps the window for reuse.</summary>
        protected void InitializeCloseable(bool hideOnClose)
        {
            _hideOnClose = hideOnClose;
            DataContextChanged += (sender, e) => Attach(e.NewValue as CloseableViewModel);
            Attach(DataContext as CloseableViewModel);
        }

        private void Attach(CloseableViewModel model)
        {
            if (_model != null)
            {
                _model.ShowDialogRequested -= OnShowDialogRequested;
                _model.HideRequested -= OnHideRequested;
                _model.ShowRestoreRequested -= OnShowRestoreRequested;
                _model.ClosingRequested -= OnClosingRequested;
            }

            _model = model;
            if (_model != null)
            {
                _model.ShowDialogRequested += OnShowDialogRequested;
                _model.HideRequested += OnHideRequested;
                _model.ShowRestoreRequested += OnShowRestoreRequested;
                _model.ClosingRequested += OnClosingRequested;
            }
        }

        private void OnShowDialogRequested(object sender, System.EventArgs e)
        {
            if (!IsVisible)
            {
                ShowDialog();
            }
        }

        private void OnHideRequested(object sender, System.EventArgs e)
        {
            Hide();
        }

        private void OnShowRestoreRequested(object sender, System.EventArgs e)
        {
            if (!IsVisible)
            {
                Show();
            }

            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }

            Activate();
        }

        private void OnClosingRequested(object sender, EventArgs<bool?> e)
        {
            if (_hideOnClose)
            {
                Hide();
            }
            else if (!_closing)
            {
                Close();
            }
        }

        /// <summary>The user's close goes to the view model; a window that hides on close is kept.</summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (e.Cancel || _closing)
                return;
            e.Cancel = _hideOnClose;
            _closing = !_hideOnClose;
            _model?.RaiseWindowClosingRequest();
        }
    }
}
