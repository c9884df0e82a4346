// Stand-in for the composite UI framework (not served by any registry): a named event topic that carries firings to the subscriptions in scope.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    public class EventTopic
    {
        private readonly object _lock = new object();
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        // Calls each subscriber in scope; the first exception a subscriber throws on this thread
        // reaches the caller once the others have run. A null WorkItem reaches every subscriber.
        public void Fire(object sender, EventArgs e, WorkItem workItem, PublicationScope scope = PublicationScope.Global)
        {
            Subscription[] subscriptions;
            lock (_lock) subscriptions = _subscriptions.ToArray();
            Exception first = null;
            foreach (var s in subscriptions.Where(s => workItem == null || InScope(s.WorkItem, workItem, scope)))
            {
                try { s.Deliver(sender, e); }
                catch (Exception ex) { first = first ?? ex; }
            }
            // Only the first subscriber exception reaches the caller, rethrown as itself, and the
            // rest are dropped; in the Composite UI Application Block, Fire gathers every
            // subscriber's exception into one EventTopicException that it throws after all
            // subscribers have run.
            if (first != null) Builder.Rethrow(first);
        }

        // Subscribes the named method of the subscriber: (object sender, TArgs e) or no parameters.
        public void AddSubscription(object subscriber, string handlerMethodName, WorkItem workItem, ThreadOption threadOption)
        {
            var method = subscriber.GetType().GetMethod(handlerMethodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                         ?? throw new ArgumentException($"{subscriber.GetType().FullName} has no method {handlerMethodName}.", nameof(handlerMethodName));
            AddSubscription(subscriber, method, workItem, threadOption);
        }

        public void RemoveSubscription(object subscriber, string handlerMethodName)
        {
            lock (_lock) _subscriptions.RemoveAll(s => ReferenceEquals(s.Subscriber, subscriber) && s.Method.Name == handlerMethodName);
        }

        internal Subscription AddSubscription(object subscriber, MethodInfo method, WorkItem workItem, ThreadOption threadOption)
        {
            var subscription = new Subscription(subscriber, method, workItem, threadOption);
            lock (_lock) _subscriptions.Add(subscription);
            return subscription;
        }

        internal void RemoveSubscription(Subscription subscription)
        {
            lock (_lock) _subscriptions.Remove(subscription);
        }

        private static bool InScope(WorkItem subscriberWorkItem, WorkItem publisherWorkItem, PublicationScope scope)
        {
            switch (scope)
            {
                case PublicationScope.WorkItem: return subscriberWorkItem == publisherWorkItem;
                case PublicationScope.Descendants: return subscriberWorkItem != null && subscriberWorkItem.IsSelfOrDescendantOf(publisherWorkItem);
                default: return true;
            }
        }
    }

    internal sealed class Subscription
    {
        internal Subscription(object subscriber, MethodInfo method, WorkItem workItem, ThreadOption thread)
        {
            if (method.GetParameters().Length > 2)
                throw new ArgumentException($"{method.DeclaringType?.FullName}.{method.Name} cannot subscribe to an event: it must take (object sender, EventArgs e) or nothing.");
            Subscriber = subscriber;
            Method = method;
            WorkItem = workItem;
            Thread = thread;
        }

        internal object Subscriber { get; }
        internal MethodInfo Method { get; }
        internal WorkItem WorkItem { get; }
        internal ThreadOption Thread { get; }

        internal void Deliver(object sender, EventArgs e)
        {
            switch (Thread)
            {
                case ThreadOption.UserInterface:
                    UiThread.Send(() => Invoke(sender, e));
                    break;
                case ThreadOption.Background:
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        try { Invoke(sender, e); }
                        catch (Exception ex) { System.Diagnostics.Trace.TraceError($"Event subscriber {Method.DeclaringType?.Name}.{Method.Name} failed: {ex}"); }
                    });
                    break;
                default:
                    Invoke(sender, e);
                    break;
            }
        }

        private void Invoke(object sender, EventArgs e)
        {
            var count = Method.GetParameters().Length;
            var args = count == 2 ? new object[] { sender, e } : count == 1 ? new object[] { e } : null;
            try { Method.Invoke(Subscriber, args); }
            catch (TargetInvocationException ex) when (ex.InnerException != null) { Builder.Rethrow(ex.InnerException); }
        }
    }

    // One [EventPublication] event of one object: raising it fires the topic from the object's WorkItem.
    internal sealed class Publication
    {
        internal static readonly MethodInfo HandleMethod = typeof(Publication).GetMethod(nameof(Handle), BindingFlags.NonPublic | BindingFlags.Instance);

        internal Publication(EventTopic topic, WorkItem workItem, PublicationScope scope)
        {
            Topic = topic;
            WorkItem = workItem;
            Scope = scope;
        }

        internal EventTopic Topic { get; }
        internal WorkItem WorkItem { get; }
        internal PublicationScope Scope { get; set; }

        private void Handle(object sender, EventArgs e) => Topic.Fire(sender, e, WorkItem, Scope);
    }
}
