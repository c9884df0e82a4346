using System;
using System.Windows.Forms;
using FTM.UI.PlanModule.Constants;
using FTM.UI.PlanModule.Services;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace FTM.UI.PlanModule
{
    /// <summary>The module's entry: the start loads it into the root WorkItem; it shows the main panel and handles the module's own commands.</summary>
    public class PlanModuleInit
    {
        private PlanMainPanelView _mainPanel;

        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        [EventPublication("DashboardOptionsChanged", PublicationScope.Global)]
        public event EventHandler<EventArgs> DashboardOptionsChanged;

        /// <summary>Registers the module's services and shows the main panel in the main window's workspace.</summary>
        public void Load()
        {
            WorkItem.Services.AddNew<DnaMatchService, IDnaMatchService>();
            _mainPanel = WorkItem.SmartParts.AddNew<PlanMainPanelView>();
            WorkItem.Workspaces[WorkspaceNames.MainWorkspace].Show(_mainPanel);
        }

        [CommandHandler("Plan_View")]
        public void OnPlanView(object sender, EventArgs e)
        {
            WorkItem.Workspaces[WorkspaceNames.MainWorkspace].Show(_mainPanel);
        }

        [CommandHandler("DashboardOptions")]
        public void OnDashboardOptions(object sender, EventArgs e)
        {
            using (var dlg = new DashboardOptionsDialog())
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    Properties.Settings.Default.Save();
                    DashboardOptionsChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
