/*
 * Code-behind for a WPF details view whose constructor only loads the content and bindings
 * declared in its XAML.
 */
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.View
{
    /// <summary>
    /// Interaction logic for TreeDetailsView.xaml
    /// </summary>
    public partial class TreeDetailsView : UserControl
    {
        #region Public Methods

        public TreeDetailsView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
