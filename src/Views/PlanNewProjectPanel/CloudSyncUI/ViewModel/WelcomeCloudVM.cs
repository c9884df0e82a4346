/*
 * View model for the cloud welcome screen. The login command runs the action given by the creator,
 * and the learn-more command opens the configured assistance page in the browser. IsLoggedIn is
 * stored through the base class's property storage.
 */
using System;

using FTM.Services.Contracts.TreeVault.Model;
using FTM.Shared;
using FTM.Shared.ViewModels;

using Sync.SMK.FTMCloud.Model;


using Sync.SMK.Services;


namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel
{
    public class WelcomeCloudVM : ViewModelBase
    {
        /// <summary>
        /// The constructor replaces this no-op with the caller's action.
        /// </summary>
        Action _loginAction = () => { };

        public WelcomeCloudVM(Action loginAction)
        {
            _loginAction = loginAction;
        }

        public RelayCommand LoginCommand
        {
            get { return Get<RelayCommand>() ?? CreateCommand(LoginExecute); }
        }

        private void LoginExecute()
        {
            _loginAction();
        }

        RelayCommand _gotoURL = null;
        public RelayCommand GotoURLLearnMore
        {
            get { return _gotoURL ?? (_gotoURL = new RelayCommand(GotURLLearnMoreExecute)); }
        }
        void GotURLLearnMoreExecute()
        {
            // The address comes from the current location configuration, so it follows whatever
            // location is active.
            FTM.Shared.Utils.OpenUrlInBrowser(MyFamily.Shared.LocationConfiguration.LocationProvider.Current.TreeVaultAssistanceWelcomeScreenURL.AbsoluteUri);
        }

        public bool IsLoggedIn
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }
    }
}
