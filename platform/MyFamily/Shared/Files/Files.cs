namespace MyFamily.Shared.Files
{
    // The program's file helpers' namespace; the export dialog imports it but uses none of its types.
    internal static class Files
    {
    }
}
