/*
 * Exposes a task that completes when the object is disposed, registering itself as the root work
 * item's ITreeVaultInitializeWaiter until then, so code that resolves that service can await the
 * Dispose call.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Practices.CompositeUI;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault.Behaviours
{
    public class TreeVaultInitializeAtEndBehaviour : ITreeVaultInitializeWaiter, IDisposable
    {
        private readonly WorkItem _workItem;
        private readonly TaskCompletionSource<bool> _waiter = new TaskCompletionSource<bool>();

        public TreeVaultInitializeAtEndBehaviour(WorkItem workItem)
        {
            _workItem = workItem.RootWorkItem;
            _workItem.Services.Add<ITreeVaultInitializeWaiter>(this);
        }

        public Task GetWaiter()
        {
            return _waiter.Task;
        }

        public void Dispose()
        {
            // The task completes before the service is removed; a second Dispose would make
            // SetResult throw InvalidOperationException.
            _waiter.SetResult(true);
            _workItem.Services.Remove<ITreeVaultInitializeWaiter>();    
        }
    }
}
