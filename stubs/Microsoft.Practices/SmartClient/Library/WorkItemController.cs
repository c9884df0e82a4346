// Stand-in for the composite UI framework (not served by any registry): the controller of a ControlledWorkItem, which does the WorkItem's job in Run.
using Microsoft.Practices.CompositeUI;

namespace Microsoft.Practices.SmartClient.Library
{
    public abstract class WorkItemController
    {
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        public virtual void Run() { }
    }
}
