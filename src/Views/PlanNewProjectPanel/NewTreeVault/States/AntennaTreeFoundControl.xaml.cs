/*
 * Code-behind for a user control defined in XAML; constructing it just loads the markup.
 */
using System.Windows.Controls;
using FTM.Shared;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault.States
{
    /// <summary>
    /// Interaction logic for AntennaTreeFoundControl.xaml
    /// </summary>
    public partial class AntennaTreeFoundControl : UserControl
    {
        public AntennaTreeFoundControl()
        {
            InitializeComponent();
        }
    }
}
