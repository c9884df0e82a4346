// Stand-in for the composite UI framework (not served by any registry): a child WorkItem whose job is done by a controller it builds.
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.ObjectBuilder;

namespace Microsoft.Practices.SmartClient.Library
{
    public class ControlledWorkItem<TController> : WorkItem, IBuilderAware where TController : WorkItemController
    {
        public TController Controller { get; private set; }

        public override void Run() => Controller.Run();

        // The controller is built once the WorkItem has its parent, so it sees the parent's services.
        void IBuilderAware.OnBuiltUp(string id) => Controller = Items.AddNew<TController>();

        void IBuilderAware.OnTearingDown() { }
    }
}
