/*
 * Code-behind for a WPF statistics user control; the constructor only loads the layout and
 * bindings declared in its XAML.
 */
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.View.TreeStatistic
{
    /// <summary>
    /// Interaction logic for AncestryTreeStatistic.xaml
    /// </summary>
    public partial class AncestryTreeStatistic: UserControl
    {
        #region Public Methods

        public AncestryTreeStatistic()
        {
            InitializeComponent();
        }
        #endregion
    }
}
