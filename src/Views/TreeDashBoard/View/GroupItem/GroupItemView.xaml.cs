/*
 * Code-behind for a WPF user control whose constructor only loads the content defined in its XAML.
 */
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.View.GroupItem
{
    /// <summary>
    /// Interaction logic for GroupItemView.xaml
    /// </summary>
    public partial class GroupItemView: UserControl
    {
        #region Public Methods

        public GroupItemView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
