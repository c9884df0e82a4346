using System;

namespace FTM.Research
{
    /// <summary>What a merge keeps of a field: the one (Using: the tree's own, the desktop's) or the other (Target: the one merged in, the online tree's), both, or by date; ApplyToAll keeps the choice for the like fields.</summary>
    [Flags]
    public enum MergeFlag
    {
        None = 0,
        KeepUsing = 1,
        KeepTarget = 2,
        Append = 4,
        KeepOlder = 8,
        KeepNewer = 16,
        SourceNotecombine = 32,
        ApplyToAll = 256
    }
}
