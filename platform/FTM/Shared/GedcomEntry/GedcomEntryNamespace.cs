// src imports this namespace without using any of its types; this keeps the namespace present.
namespace FTM.Shared.GedcomEntry
{
    internal static class GedcomEntryNamespace
    {
    }
}
