/*
 * WPF Grid code-behind that loads its XAML and, on a button click, moves keyboard focus to the
 * textBox element declared in that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.View.GroupItem
{
    /// <summary>
    /// Interaction logic for GroupItemSearchView.xaml
    /// </summary>
    public partial class GroupItemSearchView : Grid

    {
        #region Public Methods

        public GroupItemSearchView()
        {
            InitializeComponent();
        }
        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            textBox.Focus();
        }
    }
}
