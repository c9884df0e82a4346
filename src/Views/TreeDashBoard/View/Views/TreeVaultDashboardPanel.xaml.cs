/*
 * Code-behind for a WPF user control; its only logic is the constructor, which builds the visual
 * tree declared in its XAML.
 */
using System.Windows.Controls;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.Views;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.View.Views
{
    /// <summary>
    /// Interaction logic for TreeVaultDashboardPanel.xaml
    /// </summary>
    public partial class TreeVaultDashboardPanel : UserControl
    {
        public TreeVaultDashboardPanel()
        {
            InitializeComponent();
        }
    }
}
