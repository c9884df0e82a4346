using System;
using System.Windows;
using System.Windows.Interop;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.Helpers
{
    /// <summary>
    /// Lets a WPF window own WinForms dialogs and message boxes.
    /// </summary>
    public static class WpfExtensions
    {
        /// <summary>The window's handle as a WinForms owner; the handle is made if the window has not been shown yet.</summary>
        public static System.Windows.Forms.IWin32Window GetIWin32Window(this Window window)
        {
            return new Win32Window(new WindowInteropHelper(window).EnsureHandle());
        }

        private class Win32Window : System.Windows.Forms.IWin32Window
        {
            public Win32Window(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }
    }
}
