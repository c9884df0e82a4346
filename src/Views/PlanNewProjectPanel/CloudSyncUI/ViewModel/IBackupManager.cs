/*
 * Gives callers a data manager, a WPF dispatcher, a work item, a settable busy flag and a
 * command-raising call.
 */
using FTM.Data;
using Microsoft.Practices.CompositeUI;
using System.Windows.Threading;
using Dispatcher = System.Windows.Threading.Dispatcher;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel
{
    public interface IBackupManager
    {
        DataManager DataManager { get; }
        Dispatcher Dispatcher { get; }

        void RaiseCommand();

        bool IsBusy { get; set; }
        WorkItem WorkItem { get; }
    }

}
