/*
 * Code-behind for a WPF statistics user control; the constructor only loads the layout and
 * bindings defined in its XAML.
 */
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.View.TreeStatistic
{
    /// <summary>
    /// Interaction logic for TreeVaultTreeStatistic.xaml
    /// </summary>
    public partial class TreeVaultTreeStatistic: UserControl
    {
        #region Public Methods

        public TreeVaultTreeStatistic()
        {
            InitializeComponent();
        }
        #endregion
    }
}
