/*
 * Extends the shared tree model with a read-only id and icon URI, plus settable sharing, privacy
 * and link fields.
 */
using System;

namespace FTM.UI.PlanModule.SearchManager.Interfaces
{
    public interface IAncestryTreeInfoModel : ITreeInfoModelBase
    {
        long TreeId { get; }
        Uri IconUri { get; }
        int SharedCount { get; set; }
        bool Private { get; set; }
        bool Linked { get; set; }
        string LinkedTree { get; set; }
    }
}
