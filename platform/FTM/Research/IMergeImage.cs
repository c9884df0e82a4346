namespace FTM.Research
{
    /// <summary>A picture of a merge and what the merge keeps of it.</summary>
    public interface IMergeImage
    {
        MergeFlag Flag { get; set; }
    }
}
