using System.Windows;

namespace FTM.UI.Common.AlbumWalkGallery
{
    /// <summary>Lets the user pick media of the online gallery to import; its DataContext is an AlbumWalkDialogViewModel.</summary>
    public partial class AlbumWalkDialog : Window
    {
        public AlbumWalkDialog()
        {
            InitializeComponent();
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
