/*
 * Hosts a WPF layout inside a WinForms ElementHost for the New tab's cloud backups: a restore
 * wizard docked at the top and the cloud sync list below it, both bound to one NewBackupVM. The
 * constructor builds that view model and registers it as IBackupManager on the root work item's
 * services. Dispose shuts it down and removes that registration. The INewProjectPanel calls
 * between those two points are passed on to the view model: Loaded and Unloaded, connection,
 * database and recent-file changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Forms;
using FTM.Connectivity;
using FTM.Data;
using FTM.UI.Common.ProgramSettingsInfoChanged;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel
{
    /// <summary>
    /// The New tab's cloud backups: the restore wizard over the list of backups, both on the one
    /// NewBackupVM, which the program finds as its IBackupManager.
    /// </summary>
    [ToolboxItem(false)]
    public sealed class AncestryCloudSyncPanel : System.Windows.Forms.Integration.ElementHost, INewProjectPanel
    {
        private readonly PlanNewProjectPanelPresenter _presenter;
        /// <summary>
        /// The one view model behind both child views, as their shared DataContext; this panel
        /// creates it and shuts it down.
        /// </summary>
        private readonly NewBackupVM _backupVM;

        public AncestryCloudSyncPanel(PlanNewProjectPanelPresenter presenter)
        {
            _presenter = presenter;
            _backupVM = new NewBackupVM(presenter.WorkItem);
            // Registered on the root work item rather than the presenter's own, so services
            // anywhere under the root can find it; Dispose removes it again.
            presenter.WorkItem.RootWorkItem.Services.Add<IBackupManager>(_backupVM);
            var content = new DockPanel { DataContext = _backupVM };
            var wizard = new EmergencyTreeRestoreView();
            // Only the wizard gets a dock; since a DockPanel fills its last child by default,
            // NewCloudSyncControl takes the space left below the wizard.
            DockPanel.SetDock(wizard, System.Windows.Controls.Dock.Top);
            content.Children.Add(wizard);
            content.Children.Add(new NewCloudSyncControl());
            Cursor = Cursors.Default;
            Child = content;
        }

        public void PreferencesChanged(SettingsChanged info)
        {
        }

        public void Loaded()
        {
            // Each time the panel is shown the view model refreshes, and Unloaded stops its
            // refresh timer; the tuple's values go through as they stand.
            _backupVM.OnRefreshView(this, new Tuple<bool, string>(false, string.Empty));
        }

        public void Unloaded()
        {
            _backupVM.StopRefreshTimerIfNeed();
        }

        public void ConnectionStateChanged(ConnectionState state)
        {
            _backupVM.OnConnectionStateChanged(state);
        }

        public void FtmDatabaseChanged()
        {
            // The as cast yields null when the data service is missing or not a DataManager, and
            // the view model then gets null.
            _backupVM.DataManager = _presenter.WorkItem.Services.Get<IDataService>() as DataManager;
        }

        public void MRUChanged()
        {
            _backupVM.MRUChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The view model is shut down before its service entry is removed; base.Dispose
                // runs whether or not disposing is true.
                _backupVM.Shutdown();
                _presenter.WorkItem.RootWorkItem.Services.Remove<IBackupManager>();
            }

            base.Dispose(disposing);
        }
    }
}
