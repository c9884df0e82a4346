/*
 * A warning dialog that shows the system exclamation icon beside a title and a message, and
 * returns a true result when its button is clicked.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using WebServiceProxies;
using Image = System.Windows.Controls.Image;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI
{
    /// <summary>
    /// Interaction logic for DeleteOnlineSnapshotWindow.xaml
    /// </summary>
    public partial class DeleteOnlineSnapshotWindow : Window
    {
        public DeleteOnlineSnapshotWindow(IntPtr ownerHandle, string title, string message)
        {
            InitializeComponent();
            if (ownerHandle != IntPtr.Zero)
            {
                new WindowInteropHelper(this).Owner = ownerHandle;
            }

            Icon iconInfo = SystemIcons.Exclamation;
            // Converts the GDI exclamation icon into a WPF BitmapSource at the icon's own pixel
            // size so the Image control can display it.
            warningIcon.Source = Imaging.CreateBitmapSourceFromHIcon(iconInfo.Handle, new System.Windows.Int32Rect(0, 0, iconInfo.Width, iconInfo.Height), BitmapSizeOptions.FromEmptyOptions());
            titleText.Text = title;
            messageText.Text = message;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The native window handle first exists at this point, so WPFWindowHelper.RemoveIcon
            // is called only after base initialization has run.
            base.OnSourceInitialized(e);
            WPFWindowHelper.RemoveIcon(this);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
