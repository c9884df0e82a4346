// Stand-in for the composite UI framework (not served by any registry): marks a property or parameter the builder fills from the WorkItem's services (or with the WorkItem itself).
using System;

namespace Microsoft.Practices.CompositeUI
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class ServiceDependencyAttribute : Attribute
    {
    }
}
