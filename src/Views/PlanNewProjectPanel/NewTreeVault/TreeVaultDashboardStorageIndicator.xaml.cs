using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault
{
    /// <summary>
    /// Interaction logic for TreeVaultDashboardStorageIndicator.xaml
    /// </summary>
    public partial class TreeVaultDashboardStorageIndicator : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TreeVaultDashboardStorageIndicator" /> class.
        /// </summary>
        public TreeVaultDashboardStorageIndicator()
        {
            InitializeComponent();
        }
    }
}
