/*
 * User control with no logic of its own; the constructor only loads its XAML layout and resources.
 */
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault
{
    /// <summary>
    /// Interaction logic for TreeVaultStorageIndicator.xaml
    /// </summary>
    public partial class TreeVaultStorageIndicator : UserControl
    {
        public TreeVaultStorageIndicator()
        {
            InitializeComponent();
        }
    }
}
