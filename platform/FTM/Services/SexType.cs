namespace FTM.Services
{
    /// <summary>A home person's sex in tree summaries, stored by name in a tree's HomePersonSex setting.</summary>
    public enum SexType
    {
        Unknown = 0,
        Male = 1,
        Female = 2,
        Other = 3
    }
}
