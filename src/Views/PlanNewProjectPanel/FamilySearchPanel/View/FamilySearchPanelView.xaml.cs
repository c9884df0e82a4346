/*
 * Code-behind for the FamilySearch panel view; its constructor only loads the layout defined in
 * XAML.
 */
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.FamilySearchPanel.View
{
    public partial class FamilySearchPanelView : UserControl
    {
        public FamilySearchPanelView()
        {
            InitializeComponent();
        }
    }
}
