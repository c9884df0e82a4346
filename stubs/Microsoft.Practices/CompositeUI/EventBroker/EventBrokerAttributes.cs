// Stand-in for the composite UI framework (not served by any registry): the event broker's attributes and options.
using System;

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    // Which subscribers a firing reaches: the whole tree, the publisher's WorkItem, or it and its descendants.
    public enum PublicationScope { Global, WorkItem, Descendants }

    // Where a subscriber runs: on the publisher's thread, on the thread pool, or on the UI thread.
    public enum ThreadOption { Publisher, Background, UserInterface }

    [AttributeUsage(AttributeTargets.Event, AllowMultiple = true)]
    public sealed class EventPublicationAttribute : Attribute
    {
        public EventPublicationAttribute(string topic) : this(topic, PublicationScope.Global) { }

        public EventPublicationAttribute(string topic, PublicationScope scope)
        {
            Topic = topic;
            Scope = scope;
        }

        public string Topic { get; }
        public PublicationScope Scope { get; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class EventSubscriptionAttribute : Attribute
    {
        public EventSubscriptionAttribute(string topic) : this(topic, ThreadOption.Publisher) { }

        public EventSubscriptionAttribute(string topic, ThreadOption thread)
        {
            Topic = topic;
            Thread = thread;
        }

        public string Topic { get; }
        public ThreadOption Thread { get; set; }
    }
}
