/*
 * Returns a Task for callers to await; the interface sets no timeout or cancellation.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault.Behaviours
{
    public interface ITreeVaultInitializeWaiter
    {
        Task GetWaiter();
    }
}
