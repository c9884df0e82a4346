namespace FTM.Research
{
    /// <summary>A fact of a merge as its control shows it, with the user's choice.</summary>
    public class MergeDisplayItem
    {
        public MergeFact ResultFact { get; set; }
    }
}
