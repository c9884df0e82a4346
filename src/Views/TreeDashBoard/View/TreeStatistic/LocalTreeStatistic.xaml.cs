/*
 * Code-behind for a WPF statistics user control whose layout and bindings all come from XAML
 * loaded by the constructor.
 */
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.View.TreeStatistic
{
    /// <summary>
    /// Interaction logic for LocalTreeStatistic.xaml
    /// </summary>
    public partial class LocalTreeStatistic: UserControl
    {
        #region Public Methods

        public LocalTreeStatistic()
        {
            InitializeComponent();
        }
        #endregion
    }
}
