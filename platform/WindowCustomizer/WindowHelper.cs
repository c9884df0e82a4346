/*
 * Removes the maximize or minimize button from a WPF window by clearing that bit in its Win32
 * window style. The style is read through GetWindowLong and written back through SetWindowLong.
 * The window's native handle must already exist; both public methods go through ClearStyle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace WindowCustomizer
{
    /// <summary>Turns off a WPF window's title bar buttons (call once its handle exists, e.g. in OnSourceInitialized).</summary>
    public static class WindowHelper
    {
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;

        public static void DisableMaximize(Window window)
        {
            ClearStyle(window, WS_MAXIMIZEBOX);
        }

        public static void DisableMinimize(Window window)
        {
            ClearStyle(window, WS_MINIMIZEBOX);
        }

        private static void ClearStyle(Window window, int bits)
        {
            var handle = new WindowInteropHelper(window).Handle;
            // Only the given bits change: the current style is read, they are masked off with
            // ~bits, and the rest is written back.
            SetWindowLong(handle, GWL_STYLE, GetWindowLong(handle, GWL_STYLE) & ~bits);
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    }
}
