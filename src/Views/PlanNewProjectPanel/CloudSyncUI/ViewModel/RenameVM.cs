/*
 * Backs a rename dialog: the edited name decides whether OK is enabled, and both commands close
 * the dialog window passed to them as the command parameter by setting its DialogResult.
 */
using System.Windows;
using FTM.Shared;
using FTM.Shared.ViewModels;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel
{
    public class RenameVM:ViewModelBase
    {
        private string _name;

        public RenameVM(string name)
        {
            Name = name;
        }

        public string Name
        {
            get => _name;
            set
            {
                // Re-querying OKCommand here keeps the OK button in step with typing. The getter
                // creates the command on first use, so this also works from the constructor,
                // before any binding has read the command.
                _name = value;
                RaisePropertyChanged(nameof(Name));
                OKCommand.RaiseCanExecuteChanged();
            }
        }
        private RelayCommand<Window> _okCommand;
        public RelayCommand<Window> OKCommand
        {
            get
            {
                return _okCommand ?? (_okCommand = new RelayCommand<Window>(OkExecute, OkCanExecute));
            }
        }

        /// <summary>
        /// A blank or whitespace-only name, such as "  ", keeps OK disabled.
        /// </summary>
        private bool OkCanExecute(Window w) => !string.IsNullOrWhiteSpace(Name);

        private void OkExecute(Window window)
        {
            // On a window opened with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return this value.
            window.DialogResult = true;
        }

        private RelayCommand<Window> _cancelCommand;
        public RelayCommand<Window> CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand<Window>(CancelExecute)); }
        }

        private void CancelExecute(Window window)
        {
            window.DialogResult = false;
        }
    }
}
