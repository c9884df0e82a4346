/*
 * View model for the download dialog that holds the tree name and three commands. The Download and
 * Cancel commands receive the dialog Window as their parameter and close it by setting
 * DialogResult. Each command is created on first read and then reused.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using FTM.Shared;
using FTM.Shared.ViewModels;
using HelpUtility = FTM.Shared.HelpUtility;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault.ViewModels
{
    public class DownloadFromTreeVaultVM : ViewModelBase
    {
        #region Fields

        private string _treeName;
        private RelayCommand _helpCommand;
        private RelayCommand<Window> _cancelCommand;
        private RelayCommand<Window> _downloadCommand;

        #endregion

        #region Propertyes

        public string TreeName
        {
            get { return _treeName; }
            set
            {
                _treeName = value;
                RaisePropertyChanged("TreeName");
            }
        }

        public RelayCommand HelpCommand
        {
            get
            {
                return _helpCommand ?? (_helpCommand = new RelayCommand(HelpCommandExecuted));
            }
        }

        private void HelpCommandExecuted()
        {
            try
            {
                // Any help failure is swallowed, so the dialog keeps working without the help
                // file.
                HelpUtility.ShowHelp(Utils.GetHelpFilePath(), HelpNavigator.Topic, "c_Plan/To_upload_a_tree_to_TreeVault.htm");
            }
            catch (Exception)
            {
            }
        }

        public RelayCommand<Window> DownloadCommand =>
            _downloadCommand ?? (_downloadCommand = new RelayCommand<Window>(DownloadCommandExecuted));

        private void DownloadCommandExecuted(Window w)
        {
            // Closes with true only when TreeName does not name an existing file, including when
            // it is null. Otherwise the command does nothing and the dialog stays open.
            if (!File.Exists(TreeName))
            {
                w.DialogResult = true;
            }
        }
        public RelayCommand<Window> CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new RelayCommand<Window>(CancelCommandExecuted));

        private void CancelCommandExecuted(Window w)
        {
            // Setting false closes the dialog as a cancel.
            w.DialogResult = false;
        }
        #endregion
    }
}
