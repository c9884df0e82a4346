// Replaces: the online service client library's window helper (outside code): gives a WPF window a WinForms owner.
using System;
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
    }
}
