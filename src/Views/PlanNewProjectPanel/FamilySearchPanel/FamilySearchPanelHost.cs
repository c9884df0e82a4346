/*
 * Hosts a WPF family-search view inside a Windows Forms control. The view's model is built from
 * the presenter's work item and this host. Preference changes are accepted but ignored.
 */
using System.ComponentModel;
using System.Windows.Forms;

using FTM.Connectivity;
using FTM.Shared;
using FTM.UI.Common;
using FTM.UI.Common.ProgramSettingsInfoChanged;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.FamilySearchPanel
{
    [ToolboxItem(false)]
    public sealed class FamilySearchPanelHost : System.Windows.Forms.Integration.ElementHost, IFamilySearchPanel, INewProjectPanel
    {
        public FamilySearchPanelHost(PlanNewProjectPanelPresenter presenter)
        {
            this.Cursor = Cursors.Default;
            this.Child = new View.FamilySearchPanelView
            {
                DataContext = new ViewModel.FamilySearchPanelViewModel(presenter.WorkItem, this)
            };
        }

        /// <summary>
        /// Empty, so settings changes have no effect on this panel.
        /// </summary>
        public void PreferencesChanged(SettingsChanged info)
        {
        }
    }
}
