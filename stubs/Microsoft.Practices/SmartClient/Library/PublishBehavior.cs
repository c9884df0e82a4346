// Stand-in for the composite UI framework (not served by any registry): for a using block, an object's [EventPublication] events fire in a given WorkItem and scope.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace Microsoft.Practices.SmartClient.Library
{
    public sealed class PublishBehavior : IDisposable
    {
        private readonly Action _undo;

        // If the WorkItem already built the publisher, its publications take the scope until Dispose;
        // otherwise they are wired to the WorkItem for that time.
        public PublishBehavior(object publisher, WorkItem workItem, PublicationScope scope)
        {
            if (publisher == null) throw new ArgumentNullException(nameof(publisher));
            if (workItem == null) throw new ArgumentNullException(nameof(workItem));
            var built = workItem.WiringOf(publisher);
            if (built != null)
            {
                var saved = built.Publications.Select(p => new KeyValuePair<Publication, PublicationScope>(p, p.Scope)).ToList();
                foreach (var p in built.Publications) p.Scope = scope;
                _undo = () => saved.ForEach(s => s.Key.Scope = s.Value);
            }
            else
            {
                var wiring = new Wiring();
                Builder.WirePublications(publisher, workItem, wiring, scope);
                _undo = wiring.Undo;
            }
        }

        public void Dispose() => _undo();
    }
}
