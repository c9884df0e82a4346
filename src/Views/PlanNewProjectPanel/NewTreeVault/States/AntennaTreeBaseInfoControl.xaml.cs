/*
 * Code-behind for a user control whose content is defined in XAML; the constructor only loads that
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using FTM.Shared;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault.States
{
    /// <summary>
    /// Interaction logic for AntennaTreeBaseInfoControl.xaml
    /// </summary>
    public partial class AntennaTreeBaseInfoControl : UserControl
    {
        public AntennaTreeBaseInfoControl()
        {
            InitializeComponent();
        }
    }
    
}
