/*
 * Code-behind for a WPF user control whose content is defined entirely in its XAML, and the
 * constructor only loads that markup.
 */
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.View
{
    /// <summary>
    /// Interaction logic for FolderBrowserView.xaml
    /// </summary>
    public partial class FolderBrowserView : UserControl
    {
        #region Public Methods

        public FolderBrowserView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
