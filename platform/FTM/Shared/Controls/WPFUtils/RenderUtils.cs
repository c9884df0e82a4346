using System.Windows;
using System.Windows.Interop;

namespace FTM.Shared.Controls.WPFUtils
{
    public static class RenderUtils
    {
        /// <summary>Draws the WPF element's window in software (WPF inside WinForms hosts draws badly on some graphics drivers).</summary>
        public static void SetSoftwareRenderMode(FrameworkElement element)
        {
            if (PresentationSource.FromVisual(element) is HwndSource source)
                source.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
        }
    }
}
