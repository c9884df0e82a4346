namespace FTM.UI.Extra
{
    /// <summary>The online services the user signs in to.</summary>
    public enum SearchService
    {
        Ancestry,
        FamilySearch
    }
}
