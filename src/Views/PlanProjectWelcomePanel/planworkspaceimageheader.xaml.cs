/*
 * WPF image header control whose constructor only loads its markup-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.PlanProjectWelcomePanel
{
    public partial class PlanWorkspaceImageHeaderControl : UserControl
    {
        public PlanWorkspaceImageHeaderControl()
        {
            InitializeComponent();
        }
    }
}
