/*
 * Window code-behind with no logic of its own; the constructor only loads the XAML markup.
 */
using System.Windows;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault
{
    /// <summary>
    /// Interaction logic for DownloadFromTreeVaultDialog.xaml
    /// </summary>
    public partial class DownloadFromTreeVaultDialog : Window
    {
        public DownloadFromTreeVaultDialog()
        {
            InitializeComponent();
        }
    }
}
