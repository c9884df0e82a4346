/*
 * Code-behind for a rename dialog that selects and focuses its text box once.
 */
using System.Windows;
using System.Windows.Controls;
using FTM.Services.Contracts;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI
{
    /// <summary>
    /// Interaction logic for RenameWindow.xaml
    /// </summary>
    public partial class RenameWindow : Window
    {
        public RenameWindow()
        {
            InitializeComponent();          
        }

     
        /// <summary>
        /// Detaches itself on the first text change, so the text is selected and focused just once
        /// and later typing is not selected again.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            (sender as TextBox).TextChanged -= TextBox_TextChanged;
            (sender as TextBox).SelectAll();
            (sender as TextBox).Focus();
        }


    }
}
