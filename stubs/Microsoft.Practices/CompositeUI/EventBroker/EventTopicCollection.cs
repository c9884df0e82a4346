// Stand-in for the composite UI framework (not served by any registry): the event topics by name, one set for a WorkItem tree.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    public class EventTopicCollection
    {
        private readonly Dictionary<string, EventTopic> _topics = new Dictionary<string, EventTopic>();

        // The topic of that name, created when it does not exist yet.
        public EventTopic this[string name]
        {
            get
            {
                lock (_topics)
                {
                    if (!_topics.TryGetValue(name, out var topic))
                        _topics.Add(name, topic = new EventTopic());
                    return topic;
                }
            }
        }

        public EventTopic Get(string name)
        {
            lock (_topics) return _topics.TryGetValue(name, out var topic) ? topic : null;
        }

        public void Add(EventTopic topic, string name)
        {
            if (topic == null) throw new ArgumentNullException(nameof(topic));
            lock (_topics)
            {
                if (_topics.ContainsKey(name)) throw new ArgumentException($"The event topic '{name}' already exists.", nameof(name));
                _topics.Add(name, topic);
            }
        }
    }
}
