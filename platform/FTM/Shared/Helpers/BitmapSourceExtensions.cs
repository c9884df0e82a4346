/*
 * Turns a GDI+ Bitmap into a WPF BitmapSource through a GDI bitmap handle, which is released once
 * the source is built.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace FTM.Shared.Helpers
{
    /// <summary>Shows WinForms bitmaps in WPF.</summary>
    public static class BitmapSourceExtensions
    {
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr handle);

        public static BitmapSource ToBitmapSource(this Bitmap bitmap)
        {
            IntPtr handle = bitmap.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                // GetHbitmap makes a new GDI object on each call, so without this delete every
                // conversion would leak one, even when creation throws.
                DeleteObject(handle);
            }
        }
    }
}
