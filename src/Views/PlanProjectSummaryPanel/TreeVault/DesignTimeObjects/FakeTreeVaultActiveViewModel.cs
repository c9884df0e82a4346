/*
 * An empty ViewModelBase subclass; it adds no state or behavior.
 */
using FTM.Shared.ViewModels;

namespace FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.TreeVault.DesignTimeObjects
{
    public class FakeTreeVaultActiveViewModel : ViewModelBase
    {
        public FakeTreeVaultActiveViewModel()
        {

        }
    }
}
