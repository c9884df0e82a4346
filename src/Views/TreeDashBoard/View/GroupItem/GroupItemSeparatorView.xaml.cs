/*
 * Code-behind for a WPF separator user control; all of its content comes from XAML that the
 * constructor loads.
 */
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.View.GroupItem
{
    /// <summary>
    /// Interaction logic for GroupItemSeparatorView.xaml
    /// </summary>
    public partial class GroupItemSeparatorView : UserControl
    {
        #region Public Methods

        public GroupItemSeparatorView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
