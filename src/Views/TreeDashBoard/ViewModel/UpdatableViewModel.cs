using FTM.Shared.ViewModels;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel
{
    /// <summary>
    /// View model that defines update method (for example to refresh the list of underlying items).
    /// </summary>
    public class UpdatableViewModel : BaseViewModelWithDispatcher
    {
        /// <summary>
        /// Update the view model
        /// </summary>
        public virtual void Update() { }
    }
}
