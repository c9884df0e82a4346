/*
 * Code-behind of the failed-media window. It sets the application's main form as the window's
 * owner. When given a view model, it binds it and lets the view model close the window.
 */
using System.Windows;
using FTM.Shared;
using FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.ProblematicMedia.ViewModels;

namespace FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.ProblematicMedia
{
    /// <summary>
    /// Interaction logic for ProblematicMediaDialog.xaml
    /// </summary>
    public partial class ProblematicMediaDialog : Window
    {
        public ProblematicMediaDialog()
        {
            InitializeComponent();
            new System.Windows.Interop.WindowInteropHelper(this).Owner = FTMApplicationContext.Instance.MainForm.Handle;
        }

        public void SetViewModel(DialogViewModel viewModel)
        {
            this.DataContext = viewModel;
            if (viewModel != null)
            {
                // A null view model is still bound as DataContext but gets no close action.
                viewModel.ActionCloseWindow = this.Close;
            }
        }
    }
}
