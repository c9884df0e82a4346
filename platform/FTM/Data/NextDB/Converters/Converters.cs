namespace FTM.Data.NextDB.Converters
{
    // The tree file converters' namespace; the export dialog imports it but uses none of its types.
    internal static class Converters
    {
    }
}
