namespace MyFamily.Shared.Interfaces
{
    /// <summary>A person's sex, as the tree stores it (its number in Gender facts).</summary>
    public enum Sex
    {
        Unknown = 0,
        Male = 1,
        Female = 2,
        Other = 3
    }
}
