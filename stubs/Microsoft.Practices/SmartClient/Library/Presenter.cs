// Stand-in for the composite UI framework (not served by any registry): the base of the module's presenters (View, injected WorkItem, build callbacks).
using System;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.ObjectBuilder;

namespace Microsoft.Practices.SmartClient.Library
{
    public abstract class Presenter<TView> : IBuilderAware, IDisposable
    {
        private TView _view;

        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        public TView View
        {
            get { return _view; }
            set
            {
                _view = value;
                OnViewSet();
            }
        }

        protected virtual void OnViewSet() { }

        public virtual void OnBuiltUp(string id) { }

        public virtual void OnTearingDown() { }

        // Takes the presenter out of its WorkItem, which tears it down (subscriptions, command handlers).
        public virtual void Dispose()
        {
            WorkItem?.Items.Remove(this);
        }
    }
}
