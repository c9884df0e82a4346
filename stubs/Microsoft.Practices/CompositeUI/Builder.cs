// Stand-in for the composite UI framework (not served by any registry): builds objects for a WorkItem ([InjectionConstructor], [ServiceDependency], [CreateNew]) and wires their events and command handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.ObjectBuilder;

namespace Microsoft.Practices.CompositeUI
{
    internal static class Builder
    {
        private const BindingFlags Declared = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

        // Picks the [InjectionConstructor], else the only public one, else the parameterless one.
        internal static object Create(Type type, WorkItem workItem)
        {
            var ctors = type.GetConstructors();
            var ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectionConstructorAttribute), true))
                       ?? (ctors.Length == 1 ? ctors[0] : ctors.FirstOrDefault(c => c.GetParameters().Length == 0));
            if (ctor == null)
                throw new InvalidOperationException($"{type.FullName} has no constructor the builder can use: mark one with [InjectionConstructor].");
            var args = ctor.GetParameters()
                .Select(p => Resolve(p.ParameterType, p.IsDefined(typeof(CreateNewAttribute), true), workItem, $"parameter '{p.Name}' of {type.Name}"))
                .ToArray();
            try { return ctor.Invoke(args); }
            catch (TargetInvocationException ex) when (ex.InnerException != null) { Rethrow(ex.InnerException); throw; }
        }

        // Sets [ServiceDependency] properties first, then [CreateNew] ones (their setters may use the former).
        internal static void Inject(object item, WorkItem workItem)
        {
            var properties = Hierarchy(item.GetType())
                .SelectMany(t => t.GetProperties(Declared))
                .GroupBy(p => p.Name).Select(g => g.First())
                .Where(p => p.GetIndexParameters().Length == 0 && p.GetSetMethod(true) != null)
                .ToList();
            foreach (var p in properties.Where(p => Attribute.IsDefined(p, typeof(ServiceDependencyAttribute), true)))
                Set(p, item, Resolve(p.PropertyType, false, workItem, $"property {item.GetType().Name}.{p.Name}"));
            foreach (var p in properties.Where(p => Attribute.IsDefined(p, typeof(CreateNewAttribute), true)))
                Set(p, item, workItem.CreateNew(p.PropertyType, null));
        }

        // Event publications, event subscriptions and command handlers; each leaves its undo in the wiring.
        internal static void Wire(object item, WorkItem workItem, Wiring wiring)
        {
            WirePublications(item, workItem, wiring, null);
            foreach (var method in Methods(item.GetType()))
            {
                foreach (EventSubscriptionAttribute a in Attribute.GetCustomAttributes(method, typeof(EventSubscriptionAttribute), true))
                {
                    var topic = workItem.EventTopics[a.Topic];
                    var subscription = topic.AddSubscription(item, method, workItem, a.Thread);
                    wiring.Undo += () => topic.RemoveSubscription(subscription);
                }
                foreach (CommandHandlerAttribute a in Attribute.GetCustomAttributes(method, typeof(CommandHandlerAttribute), true))
                {
                    var handler = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), item, method);
                    var command = workItem.Commands[a.CommandName];
                    command.AddHandler(handler);
                    wiring.Undo += () => command.RemoveHandler(handler);
                }
            }
        }

        internal static void WirePublications(object item, WorkItem workItem, Wiring wiring, PublicationScope? scope)
        {
            var events = Hierarchy(item.GetType()).SelectMany(t => t.GetEvents(Declared)).GroupBy(e => e.Name).Select(g => g.First());
            foreach (var ev in events)
            {
                foreach (EventPublicationAttribute a in Attribute.GetCustomAttributes(ev, typeof(EventPublicationAttribute), true))
                {
                    var publication = new Publication(workItem.EventTopics[a.Topic], workItem, scope ?? a.Scope);
                    var handler = Delegate.CreateDelegate(ev.EventHandlerType, publication, Publication.HandleMethod);
                    var add = ev.GetAddMethod(true);
                    var remove = ev.GetRemoveMethod(true);
                    add.Invoke(item, new object[] { handler });
                    wiring.Publications.Add(publication);
                    wiring.Undo += () => remove.Invoke(item, new object[] { handler });
                }
            }
        }

        internal static void Rethrow(Exception ex) => System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();

        private static object Resolve(Type type, bool createNew, WorkItem workItem, string what)
        {
            if (createNew) return workItem.CreateNew(type, null);
            if (typeof(WorkItem).IsAssignableFrom(type))
            {
                for (var w = workItem; w != null; w = w.Parent)
                    if (type.IsInstanceOfType(w)) return w;
                throw new InvalidOperationException($"No WorkItem of type {type.FullName} for {what}.");
            }
            var service = workItem.Services.Get(type, false);
            // A missing service throws InvalidOperationException in this stub; the Composite UI
            // Application Block throws ServiceMissingException for a required service dependency
            // that is not registered.
            if (service == null)
                throw new InvalidOperationException($"The service {type.FullName} needed by {what} is not registered.");
            return service;
        }

        private static void Set(PropertyInfo property, object item, object value)
        {
            try { property.GetSetMethod(true).Invoke(item, new[] { value }); }
            catch (TargetInvocationException ex) when (ex.InnerException != null) { Rethrow(ex.InnerException); }
        }

        // The type and its bases, up to the first framework (GAC) type, which carries none of these attributes.
        private static IEnumerable<Type> Hierarchy(Type type)
        {
            for (var t = type; t != null && !t.Assembly.GlobalAssemblyCache; t = t.BaseType)
                yield return t;
        }

        // Every method once: an override counts as the method it overrides.
        private static IEnumerable<MethodInfo> Methods(Type type)
        {
            var seen = new HashSet<MethodInfo>();
            foreach (var m in Hierarchy(type).SelectMany(t => t.GetMethods(Declared)))
                if (seen.Add(m.GetBaseDefinition()))
                    yield return m;
        }
    }

    // What building an object wired up, to be undone when it is torn down.
    internal sealed class Wiring
    {
        internal readonly List<Publication> Publications = new List<Publication>();
        internal Action Undo = () => { };
    }

    internal sealed class RefComparer : IEqualityComparer<object>
    {
        internal static readonly RefComparer Instance = new RefComparer();
        public new bool Equals(object x, object y) => ReferenceEquals(x, y);
        public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
    }
}
