using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.View.Views
{
    /// <summary>
    /// Interaction logic for FtmTreesView.xaml
    /// </summary>
    public partial class FtmTreesView : UserControl
    {
        /// <summary>
        /// Only loads the XAML markup for the tree list.
        /// </summary>
        public FtmTreesView()
        {
            InitializeComponent();
        }
    }
}
