// Stand-in for the composite UI framework (not served by any registry): for a using block, changes to a WorkItem's State are undone at the end.
using System;
using System.Collections.Generic;
using Microsoft.Practices.CompositeUI;

namespace Microsoft.Practices.SmartClient.Library
{
    public sealed class VolatileState : IDisposable
    {
        private readonly State _state;
        private readonly Dictionary<string, object> _saved;

        public VolatileState(State state)
        {
            _state = state ?? throw new ArgumentNullException(nameof(state));
            _saved = state.Snapshot();
        }

        public void Dispose() => _state.Restore(_saved);
    }
}
