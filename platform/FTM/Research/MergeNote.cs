using MyFamily.Shared.Interfaces;

namespace FTM.Research
{
    /// <summary>A note of the tree (Host) and the one merged in (Import), and what the merge keeps.</summary>
    public class MergeNote
    {
        public MergeFlag Flag { get; set; }

        public INote HostNote { get; set; }

        public INote ImportNote { get; set; }
    }
}
