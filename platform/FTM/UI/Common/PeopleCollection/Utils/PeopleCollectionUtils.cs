namespace FTM.UI.Common.PeopleCollection.Utils
{
    // The people views' helpers' namespace; the export dialog imports it but uses none of its types.
    internal static class PeopleCollectionUtils
    {
    }
}
