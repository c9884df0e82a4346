// Stand-in for the composite UI framework (not served by any registry): smart parts (views), the workspaces that show them, and the info that says how.
using System;

namespace Microsoft.Practices.CompositeUI.SmartParts
{
    // Marks a view class as a smart part (it is listed in WorkItem.SmartParts).
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SmartPartAttribute : Attribute
    {
    }

    public interface ISmartPartInfo
    {
        string Title { get; set; }
        string Description { get; set; }
    }

    public class SmartPartInfo : ISmartPartInfo
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }

    // A smart part that says how a workspace should show it.
    public interface ISmartPartInfoProvider
    {
        ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType);
    }

    public interface IWorkspace
    {
        void Show(object smartPart);
        void Show(object smartPart, ISmartPartInfo smartPartInfo);
        void Close(object smartPart);
    }
}
