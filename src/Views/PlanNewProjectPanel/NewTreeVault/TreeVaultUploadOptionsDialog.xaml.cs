using System.Windows;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault
{
    /// <summary>
    /// Interaction logic for TreeVaultUploadOptionsDialog.xaml
    /// </summary>
    public partial class TreeVaultUploadOptionsDialog : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TreeVaultUploadOptionsDialog" /> class.
        /// </summary>
        public TreeVaultUploadOptionsDialog()
        {
            InitializeComponent();
        }
    }
}
