/*
 * Code-behind for a modal dialog whose Continue button sets DialogResult to true.
 */
using System.Windows;

namespace FTM.UI.PlanModule.Views.SyncUI.ProblemMediaDialog
{
    /// <summary>
    /// Interaction logic for MediaDialog.xaml
    /// </summary>
    public partial class MediaDialog : Window
    {
        public MediaDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// For a window opened with ShowDialog, setting DialogResult closes it and makes ShowDialog
        /// return true.
        /// </summary>
        private void Continue_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
