/*
 * A dialog that shows a heading and a message under a given window caption, and closes with a true
 * result when OK is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using WebServiceProxies;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI
{
    /// <summary>
    /// Interaction logic for ConfirmationTreeVaultWindow.xaml
    /// </summary>
    public partial class ConfirmationTreeVaultWindow
    {
        public ConfirmationTreeVaultWindow(IntPtr ownerHandle, string title, string message, string windowTitle)
        {
            InitializeComponent();
            if (ownerHandle != IntPtr.Zero)
            {
                // Sets a Win32 owner so the dialog stays above that native window; a zero handle
                // leaves it unowned.
                new WindowInteropHelper(this).Owner = ownerHandle;
            }
            this.Title = windowTitle;
            TitleText.Text = title;
            MessageText.Text = message;
        }

        private void OkBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }
    }
}
