namespace MyFamily.Shared.Interfaces
{
    /// <summary>The open tree as a project of the program.</summary>
    public class MyProject
    {
        public static MyProject Current { get; } = new MyProject();

        /// <summary>The ID of the online tree the open tree is linked to (empty: none).</summary>
        public string ExternalId { get; set; }
    }
}
