using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault
{
    /// <summary>
    /// Interaction logic for TreeVaultStorageIndicatorSmall.xaml
    /// </summary>
    public partial class TreeVaultStorageIndicatorSmall : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TreeVaultStorageIndicatorSmall" /> class.
        /// </summary>
        public TreeVaultStorageIndicatorSmall()
        {
            InitializeComponent();
        }
    }
}
