/*
 * Code-behind for a WPF user control; its only logic is the constructor, which builds the visual
 * tree declared in its XAML.
 */
using System.Windows.Controls;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeInfo;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.View.TreeInfo
{
    /// <summary>
    /// Interaction logic for TreeVaultTreeInfoPanel.xaml
    /// </summary>
    public partial class TreeVaultTreeInfoPanel : UserControl
    {
        public TreeVaultTreeInfoPanel()
        {
            InitializeComponent();
        }
    }
}
