namespace FTM.Sync.Data
{
    /// <summary>The records that one side of a sync changed, as the sync engine compares and merges them (incremental sync).</summary>
    public class Project
    {
    }
}
