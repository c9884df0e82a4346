// Stand-in for the composite UI framework (not served by any registry): the WorkItem, a container of objects, services, state, workspaces and child WorkItems.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.SmartClient.Library;

namespace Microsoft.Practices.CompositeUI
{
    public enum WorkItemStatus { Inactive, Active, Terminated }

    public class WorkItem : IDisposable
    {
        // Every managed object by id; Items, SmartParts and WorkItems are filtered views of it.
        internal readonly Dictionary<string, object> Store = new Dictionary<string, object>();
        // Objects this WorkItem created (AddNew, [CreateNew]); disposed when it terminates.
        internal readonly HashSet<object> Owned = new HashSet<object>(RefComparer.Instance);
        // Objects built in this WorkItem, with what undoes their wiring.
        internal readonly Dictionary<object, Wiring> Built = new Dictionary<object, Wiring>(RefComparer.Instance);
        internal readonly object Sync = new object();
        private readonly CommandCollection _commands = new CommandCollection();
        private readonly EventTopicCollection _eventTopics = new EventTopicCollection();

        public WorkItem()
        {
            ID = Guid.NewGuid().ToString();
            Items = new ManagedObjectCollection<object>(this, o => true);
            SmartParts = new ManagedObjectCollection<object>(this, o => o.GetType().IsDefined(typeof(SmartPartAttribute), true));
            WorkItems = new ManagedObjectCollection<WorkItem>(this, o => o is WorkItem);
            Services = new ServiceCollection(this);
            Workspaces = new WorkspaceCollection(this);
            State = new State();
            UiThread.Capture();
        }

        public event EventHandler Activated;
        public event EventHandler Disposed;

        public string ID { get; internal set; }
        public WorkItem Parent { get; internal set; }
        public WorkItem RootWorkItem => Parent == null ? this : Parent.RootWorkItem;
        public WorkItemStatus Status { get; private set; }

        public ManagedObjectCollection<object> Items { get; }
        public ManagedObjectCollection<object> SmartParts { get; }
        public ManagedObjectCollection<WorkItem> WorkItems { get; }
        public ServiceCollection Services { get; }
        public WorkspaceCollection Workspaces { get; }
        public State State { get; }

        // Commands and event topics are one set for the whole tree, kept by the root.
        public CommandCollection Commands => RootWorkItem._commands;
        public EventTopicCollection EventTopics => RootWorkItem._eventTopics;

        public virtual void Run() { }

        public void Activate()
        {
            ThrowIfTerminated();
            if (Status == WorkItemStatus.Active) return;
            Status = WorkItemStatus.Active;
            Services.Get<IWorkItemActivationService>()?.ChangeStatus(this);
            Activated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Going inactive raises no event in this stub, unlike the Composite UI Application Block
        /// WorkItem, which raises Deactivating and Deactivated.
        /// </summary>
        public void Deactivate()
        {
            if (Status != WorkItemStatus.Active) return;
            Status = WorkItemStatus.Inactive;
            Services.Get<IWorkItemActivationService>()?.ChangeStatus(this);
        }

        public void Terminate()
        {
            if (Status == WorkItemStatus.Terminated) return;
            var activation = Services.Get<IWorkItemActivationService>();
            foreach (var child in WorkItems.Select(p => p.Value).ToList())
                child.Terminate();
            foreach (var item in Items.Select(p => p.Value).ToList())
                if (Items.Contains(item)) Remove(item, dispose: true);
            Services.Clear();
            Status = WorkItemStatus.Terminated;
            TearDown(this);
            activation?.ChangeStatus(this);
            if (Parent != null && Parent.Items.Contains(this)) Parent.Remove(this, dispose: false);
            // Disposed is the only event this stub raises on termination, unlike the Composite UI
            // Application Block WorkItem, which also raises Terminating and Terminated.
            Disposed?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose() => Terminate();

        internal void ThrowIfTerminated()
        {
            if (Status == WorkItemStatus.Terminated)
                throw new ObjectDisposedException(GetType().Name, "The WorkItem has been terminated.");
        }

        // Creates an object of the given type (a child WorkItem for WorkItem types), adds it and builds it up.
        internal object CreateNew(Type type, string id)
        {
            ThrowIfTerminated();
            if (typeof(WorkItem).IsAssignableFrom(type))
            {
                var child = (WorkItem)Activator.CreateInstance(type);
                child.Parent = this;
                if (id != null) child.ID = id;
                Add(child, child.ID, owned: true, build: false);
                try { child.BuildUp(child, child.ID); }
                catch { Remove(child, dispose: false); throw; }
                return child;
            }
            var created = Builder.Create(type, this);
            Add(created, id, owned: true, build: true);
            return created;
        }

        internal void Add(object item, string id, bool owned, bool build)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            ThrowIfTerminated();
            id = id ?? Guid.NewGuid().ToString();
            lock (Sync)
            {
                if (Store.ContainsKey(id)) throw new ArgumentException($"An item with the id '{id}' is already in the WorkItem.", nameof(id));
                if (Store.Values.Any(v => ReferenceEquals(v, item))) return;
                Store.Add(id, item);
                if (owned) Owned.Add(item);
            }
            if (!build) return;
            try { BuildUp(item, id); }
            catch { Remove(item, dispose: false); throw; }
        }

        internal void Remove(object item, bool dispose)
        {
            bool owned;
            lock (Sync)
            {
                var key = Store.FirstOrDefault(p => ReferenceEquals(p.Value, item)).Key;
                if (key == null) return;
                Store.Remove(key);
                owned = Owned.Remove(item);
            }
            if (item is WorkItem child && child.Parent == this)
            {
                child.Terminate();
                return;
            }
            if (!Services.ContainsInstance(item)) TearDown(item);
            if (dispose && owned) (item as IDisposable)?.Dispose();
        }

        internal void BuildUp(object item, string id)
        {
            lock (Sync)
            {
                if (Built.ContainsKey(item)) return;
                Built.Add(item, new Wiring());
            }
            UiThread.Capture();
            var wiring = Built[item];
            Builder.Inject(item, this);
            Builder.Wire(item, this, wiring);
            (item as IBuilderAware)?.OnBuiltUp(id);
            UiThread.Capture();
        }

        internal void TearDown(object item)
        {
            Wiring wiring;
            lock (Sync)
            {
                if (!Built.TryGetValue(item, out wiring)) return;
                Built.Remove(item);
            }
            (item as IBuilderAware)?.OnTearingDown();
            wiring.Undo();
        }

        internal Wiring WiringOf(object item)
        {
            lock (Sync) return Built.TryGetValue(item, out var w) ? w : null;
        }

        internal bool IsSelfOrDescendantOf(WorkItem ancestor)
        {
            for (var w = this; w != null; w = w.Parent)
                if (w == ancestor) return true;
            return false;
        }
    }
}
