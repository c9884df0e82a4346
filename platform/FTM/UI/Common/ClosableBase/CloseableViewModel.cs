using System;
using FTM.Shared;
using FTM.Shared.ViewModels;

namespace FTM.UI.Common.ClosableBase
{
    /// <summary>
    /// The view model of a CloseableWindow: asks its window to show, hide, come back or close.
    /// </summary>
    public abstract class CloseableViewModel : ViewModelBase
    {
        internal event EventHandler ShowDialogRequested;

        internal event EventHandler HideRequested;

        internal event EventHandler ShowRestoreRequested;

        /// <summary>Carries the dialog result the window closes with.</summary>
        internal event EventHandler<EventArgs<bool?>> ClosingRequested;

        /// <summary>Shows the window as a dialog (nothing when it is already shown).</summary>
        public void OnShowDialogRequest()
        {
            ShowDialogRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Hides the window; it keeps its state and can be shown again.</summary>
        public virtual void OnHideRequest()
        {
            HideRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Shows the hidden or minimized window again and brings it to the front.</summary>
        public void OnShowRestoreRequest()
        {
            ShowRestoreRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Closes the window with that dialog result (a window that hides on close only hides).</summary>
        protected virtual void OnClosingRequest(bool? result = null)
        {
            ClosingRequested?.Invoke(this, new EventArgs<bool?>(result));
        }

        /// <summary>Called when the user closes the window (its close button, Alt+F4).</summary>
        public virtual void RaiseWindowClosingRequest()
        {
            OnClosingRequest();
        }
    }
}
