using System.Drawing;
using MyFamily.Shared.Interfaces;

namespace FTM.Research
{
    /// <summary>A person's portrait in the tree (Host) and the one merged in (Import), each with the part that shows the person.</summary>
    public class MergeCroppingImage : IMergeImage
    {
        public IMedia HostMedia { get; set; }

        public Rectangle HostCropRect { get; set; }

        public IMedia ImportMedia { get; set; }

        public Rectangle ImportCropRect { get; set; }

        public MergeFlag Flag { get; set; }
    }
}
