namespace FTM.Shared.Data
{
    /// <summary>A piece of work on the open tree that runs in the background.</summary>
    public class Job
    {
    }
}
