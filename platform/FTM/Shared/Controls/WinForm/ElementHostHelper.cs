using System.Windows.Forms.Integration;

namespace FTM.Shared.Controls.WinForm
{
    /// <summary>Helpers for WPF content hosted in WinForms.</summary>
    public static class ElementHostHelper
    {
        /// <summary>Makes the hosted content update the mouse cursor as the mouse moves over it, which a host does not do by itself.</summary>
        public static void FixCursorUpdating(this ElementHost host)
        {
            if (host.Child != null)
            {
                host.Child.MouseMove += (sender, e) => System.Windows.Input.Mouse.UpdateCursor();
            }
        }
    }
}
