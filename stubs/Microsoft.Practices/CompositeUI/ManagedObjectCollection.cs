// Stand-in for the composite UI framework (not served by any registry): a WorkItem's objects by id (Items, SmartParts, WorkItems).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Practices.CompositeUI
{
    public class ManagedObjectCollection<TItem> : IEnumerable<KeyValuePair<string, TItem>> where TItem : class
    {
        private readonly WorkItem _owner;
        private readonly Func<object, bool> _filter;

        internal ManagedObjectCollection(WorkItem owner, Func<object, bool> filter)
        {
            _owner = owner;
            _filter = filter;
        }

        public int Count => Snapshot().Count;

        public TItem this[string id] => Get(id);

        // Creates the object with the builder, adds it under the id (a new one when null) and builds it up.
        public T AddNew<T>(string id = null) where T : TItem => (T)_owner.CreateNew(typeof(T), id);

        // Adds an existing object and builds it up (injection, events, commands).
        public void Add(TItem item, string id = null) => _owner.Add(item, id, owned: false, build: true);

        public TItem Get(string id)
        {
            if (id == null) return null;
            lock (_owner.Sync)
                return _owner.Store.TryGetValue(id, out var item) && Accepts(item) ? (TItem)item : null;
        }

        public bool Contains(TItem item) => Snapshot().Any(p => ReferenceEquals(p.Value, item));

        // Removes the object and tears it down (its subscriptions and command handlers go).
        public void Remove(TItem item)
        {
            if (Contains(item)) _owner.Remove(item, dispose: false);
        }

        public ICollection<T> FindByType<T>() => Snapshot().Select(p => p.Value).OfType<T>().ToList();

        public IEnumerator<KeyValuePair<string, TItem>> GetEnumerator() => Snapshot().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private bool Accepts(object item) => item is TItem && _filter(item);

        private List<KeyValuePair<string, TItem>> Snapshot()
        {
            lock (_owner.Sync)
                return _owner.Store.Where(p => Accepts(p.Value))
                    .Select(p => new KeyValuePair<string, TItem>(p.Key, (TItem)p.Value)).ToList();
        }
    }
}
