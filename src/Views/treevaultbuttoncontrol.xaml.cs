/*
 * WPF button control whose constructor only loads its markup content.
 */
using System.Windows.Controls;
namespace FTM.UI.PlanModule.Views
{
    public partial class TreeVaultButtonControl : UserControl
    {
        public TreeVaultButtonControl()
        {
            InitializeComponent();
        }
    }
}
