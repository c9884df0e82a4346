/*
 * A view model that holds only the copy command passed in by its creator, fixed at construction.
 */
using System.Windows.Input;
using FTM.Shared.ViewModels;

namespace FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.TreeVault
{
    public class TreeVaultWidgetNotUploadedViewModel : ViewModelBase
    {
        public TreeVaultWidgetNotUploadedViewModel(ICommand copyCommand)
        {
            CopyCommand = copyCommand;
        }

        public ICommand CopyCommand { get; }
    }
}
