// Stand-in for the composite UI framework (not served by any registry): keeps track of the active WorkItem; activating one deactivates the one before (unless it is an ancestor).
using Microsoft.Practices.CompositeUI;

namespace Microsoft.Practices.SmartClient.Library
{
    public interface IWorkItemActivationService
    {
        // Called by a WorkItem when it is activated, deactivated or terminated.
        void ChangeStatus(WorkItem item);
    }

    public class WorkItemActivationService : IWorkItemActivationService
    {
        private readonly object _lock = new object();

        public WorkItem ActiveWorkItem { get; private set; }

        public void ChangeStatus(WorkItem item)
        {
            WorkItem previous = null;
            lock (_lock)
            {
                if (item.Status == WorkItemStatus.Active)
                {
                    if (ActiveWorkItem == item) return;
                    previous = ActiveWorkItem;
                    ActiveWorkItem = item;
                }
                else if (ActiveWorkItem == item)
                {
                    var parent = item.Parent;
                    ActiveWorkItem = parent != null && parent.Status == WorkItemStatus.Active ? parent : null;
                }
            }
            if (previous != null && previous.Status == WorkItemStatus.Active && !item.IsSelfOrDescendantOf(previous))
                previous.Deactivate();
        }
    }
}
