// src imports this namespace without using any of its types; this keeps the namespace present.
namespace MyFamily.Shared.Events
{
    internal static class EventsNamespace
    {
    }
}
