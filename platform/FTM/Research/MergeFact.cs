using MyFamily.Shared.Interfaces;

namespace FTM.Research
{
    /// <summary>A fact merged in and what the merge keeps of it.</summary>
    public class MergeFact
    {
        public IFact fact;

        public MergeFlag flag;

        /// <summary>The action of a flag, without ApplyToAll.</summary>
        public static MergeFlag GetMergeAction(MergeFlag flag)
        {
            return flag & ~MergeFlag.ApplyToAll;
        }
    }
}
