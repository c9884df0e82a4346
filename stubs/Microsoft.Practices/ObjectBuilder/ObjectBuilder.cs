// Stand-in for the composite UI framework (not served by any registry): the builder's attributes and the IBuilderAware callbacks.
using System;

namespace Microsoft.Practices.ObjectBuilder
{
    // Objects told when a WorkItem has built them up and when it tears them down.
    public interface IBuilderAware
    {
        void OnBuiltUp(string id);
        void OnTearingDown();
    }

    // The builder creates a new object for this property or parameter and adds it to the WorkItem.
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class CreateNewAttribute : Attribute
    {
    }

    // The constructor the builder uses.
    [AttributeUsage(AttributeTargets.Constructor)]
    public sealed class InjectionConstructorAttribute : Attribute
    {
    }
}
