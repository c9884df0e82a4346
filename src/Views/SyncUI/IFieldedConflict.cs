/*
 * Maps int keys to FieldConflict entries alongside a HasConflicts flag.
 */
using System.Collections.Generic;

namespace FTM.UI.PlanModule.Views.SyncUI
{
    interface IFieldedConflict
    {
        Dictionary<int, FieldConflict> Fields { get; }
        bool HasConflicts { get; }
    }
}
