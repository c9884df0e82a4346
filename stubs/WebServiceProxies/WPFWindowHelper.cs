// Replaces: the online service client library's window helper (outside code): gives a WPF window a WinForms owner.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace WebServiceProxies
{
    public static class WPFWindowHelper
    {
        /// <summary>Makes the window owned by the native window of that handle (none when zero).</summary>
        public static void AddOwner(Window window, IntPtr owner)
        {
            if (owner != IntPtr.Zero)
                new WindowInteropHelper(window).Owner = owner;
        }

        /// <summary>Takes the icon off the window's title bar (a dialog frame without the system icon).</summary>
        public static void RemoveIcon(Window window)
        {
            IntPtr handle = new WindowInteropHelper(window).Handle;
            SetWindowLong(handle, -20, GetWindowLong(handle, -20) | 0x0001);
            SendMessage(handle, 0x0080, new IntPtr(0), IntPtr.Zero);
            SendMessage(handle, 0x0080, new IntPtr(1), IntPtr.Zero);
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);
    }
}
