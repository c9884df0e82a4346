// Stand-in for the composite UI framework (not served by any registry): a WorkItem's state values by key.
using System.Collections.Generic;

namespace Microsoft.Practices.CompositeUI
{
    public class State
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        // Null for a key never set.
        public object this[string key]
        {
            get { lock (_values) return _values.TryGetValue(key, out var value) ? value : null; }
            set { lock (_values) _values[key] = value; }
        }

        internal Dictionary<string, object> Snapshot()
        {
            lock (_values) return new Dictionary<string, object>(_values);
        }

        internal void Restore(Dictionary<string, object> snapshot)
        {
            lock (_values)
            {
                _values.Clear();
                foreach (var pair in snapshot) _values.Add(pair.Key, pair.Value);
            }
        }
    }
}
