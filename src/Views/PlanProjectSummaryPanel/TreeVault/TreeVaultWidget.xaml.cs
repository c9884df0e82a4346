/*
 * Code-behind of a WPF user control that only loads its XAML content and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.TreeVault
{
    /// <summary>
    /// Interaction logic for TreeVaultWidget.xaml
    /// </summary>
    public partial class TreeVaultWidget : UserControl
    {
        public TreeVaultWidget()
        {
            InitializeComponent();
        }
    }
}
