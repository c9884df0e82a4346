// Stand-in for the composite UI framework (not served by any registry): a WorkItem's services by type, looked up through the parent WorkItems.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.CompositeUI.Utility;

namespace Microsoft.Practices.CompositeUI
{
    public class ServiceCollection
    {
        private readonly WorkItem _owner;
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        internal ServiceCollection(WorkItem owner)
        {
            _owner = owner;
        }

        public event EventHandler<DataEventArgs<object>> Added;
        public event EventHandler<DataEventArgs<object>> Removed;

        // Registers an existing object as the TService of this WorkItem and builds it up.
        public void Add<TService>(TService service) => Register(typeof(TService), service, owned: false);

        public TService AddNew<TService>() where TService : class => AddNew<TService, TService>();

        public TService AddNew<TImpl, TService>() where TImpl : TService
        {
            _owner.ThrowIfTerminated();
            var service = Builder.Create(typeof(TImpl), _owner);
            Register(typeof(TService), service, owned: true);
            return (TService)service;
        }

        public TService Get<TService>() => (TService)Get(typeof(TService), false);

        // With ensureExists, a missing service throws instead of giving null.
        public TService Get<TService>(bool ensureExists) => (TService)Get(typeof(TService), ensureExists);

        public object Get(Type serviceType, bool ensureExists = false)
        {
            for (var w = _owner; w != null; w = w.Parent)
                lock (w.Sync)
                    if (w.Services._services.TryGetValue(serviceType, out var service))
                        return service;
            // With ensureExists, this stub throws InvalidOperationException for a service found in
            // no WorkItem up to the root, unlike the Composite UI Application Block, which throws
            // its ServiceMissingException.
            if (ensureExists)
                throw new InvalidOperationException($"The service {serviceType.FullName} is not registered in the WorkItem or its parents.");
            return null;
        }

        public void Remove<TService>() => Remove(typeof(TService));

        internal bool ContainsInstance(object item)
        {
            lock (_owner.Sync) return _services.Values.Any(s => ReferenceEquals(s, item));
        }

        internal void Clear()
        {
            List<Type> types;
            lock (_owner.Sync) types = _services.Keys.ToList();
            foreach (var type in types) Remove(type);
        }

        private void Register(Type serviceType, object service, bool owned)
        {
            if (service == null) throw new ArgumentNullException(nameof(service));
            _owner.ThrowIfTerminated();
            lock (_owner.Sync)
            {
                if (_services.ContainsKey(serviceType))
                    throw new ArgumentException($"A service of type {serviceType.FullName} is already registered in this WorkItem.");
                _services.Add(serviceType, service);
                if (owned) _owner.Owned.Add(service);
            }
            try { _owner.BuildUp(service, null); }
            catch { Remove(serviceType); throw; }
            Added?.Invoke(this, new DataEventArgs<object>(service));
        }

        private void Remove(Type serviceType)
        {
            object service;
            bool stillUsed, owned;
            lock (_owner.Sync)
            {
                if (!_services.TryGetValue(serviceType, out service)) return;
                _services.Remove(serviceType);
                stillUsed = _services.Values.Any(s => ReferenceEquals(s, service)) || _owner.Store.Values.Any(v => ReferenceEquals(v, service));
                owned = !stillUsed && _owner.Owned.Remove(service);
            }
            if (!stillUsed)
            {
                _owner.TearDown(service);
                if (owned) (service as IDisposable)?.Dispose();
            }
            Removed?.Invoke(this, new DataEventArgs<object>(service));
        }
    }
}
