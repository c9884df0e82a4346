// Stand-in for the composite UI framework (not served by any registry): src imports this namespace without using any of its types; this keeps the namespace present.
namespace Microsoft.Practices.CompositeUI.UIElements
{
    internal static class UIElementsNamespace
    {
    }
}
