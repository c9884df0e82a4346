// Replaces: the Blend SDK's System.Windows.Interactivity (outside code that no registry here serves): behaviours
// attached to WPF elements in XAML through Interaction.Behaviors.
using System.Collections.Specialized;

namespace System.Windows.Interactivity
{
    /// <summary>Reusable code attached to an element; a Freezable so its bindings see the element's DataContext.</summary>
    public abstract class Behavior : Freezable
    {
        internal DependencyObject Element { get; private set; }

        internal void Attach(DependencyObject element)
        {
            Element = element;
            OnAttached();
        }

        internal void Detach()
        {
            OnDetaching();
            Element = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>A behaviour for elements of type T.</summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject => (T)Element;
    }

    /// <summary>The behaviours of one element: each is attached when added and detached when removed.</summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        internal BehaviorCollection(DependencyObject owner)
        {
            ((INotifyCollectionChanged)this).CollectionChanged += (sender, e) =>
            {
                foreach (Behavior behavior in e.OldItems ?? new Behavior[0])
                    behavior.Detach();
                foreach (Behavior behavior in e.NewItems ?? new Behavior[0])
                    behavior.Attach(owner);
            };
        }

        protected override Freezable CreateInstanceCore()
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>The attached Behaviors property.</summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata(null));

        /// <summary>The element's behaviours, made empty on first use.</summary>
        public static BehaviorCollection GetBehaviors(DependencyObject element)
        {
            var behaviors = (BehaviorCollection)element.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(element);
                element.SetValue(BehaviorsProperty, behaviors);
            }

            return behaviors;
        }
    }
}
