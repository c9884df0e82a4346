using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FTM.UI.Common.PeopleCollection.ViewModels;

namespace FTM.UI.Common.PeopleCollection.Views
{
    /// <summary>Picks one of the tree's saved lists of people (DataContext: a SavedListsVM).</summary>
    public partial class SavedListsCombobox : UserControl
    {
        private bool _winFormStyle;

        public SavedListsCombobox()
        {
            InitializeComponent();
        }

        /// <summary>Uses the font of the WinForms dialogs, for a form that hosts the control.</summary>
        public bool EnableWinFormStyle
        {
            get => _winFormStyle;
            set
            {
                _winFormStyle = value;
                FontFamily = value ? new FontFamily("Microsoft Sans Serif") : SystemFonts.MessageFontFamily;
                FontSize = value ? 11 : SystemFonts.MessageFontSize;
            }
        }

        /// <summary>Shows the button, before the list, that shows the people of the list picked.</summary>
        public bool EnableFirstItemButton
        {
            get => _showList.Visibility == Visibility.Visible;
            set => _showList.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ShowList_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as SavedListsVM)?.ShowSelectedList();
        }
    }
}
