/*
 * Gives a NewBackupVM this control's Dispatcher whenever it becomes the data context.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using FTM.UI.PlanModule.Views.PlanNewProjectPanel.ImportFilePanel;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel
{
    /// <summary>
    /// Interaction logic for EmergencyTreeRestoreView.xaml
    /// </summary>
    public partial class EmergencyTreeRestoreView : UserControl
    {
        public EmergencyTreeRestoreView()
        {
            InitializeComponent();
            this.DataContextChanged += CloudSyncControl_DataContextChanged;
        }

        void CloudSyncControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                // The as-cast yields null for any other type, so other data contexts are left
                // untouched. A null new value is skipped one step earlier.
                var context = (e.NewValue as NewBackupVM);
                if (context != null)
                    context.Dispatcher = this.Dispatcher;
            }
        }
    }
}
