namespace MyFamily.Shared.Controls.Mapping
{
    // The map controls' namespace; the export dialog imports it but uses none of its types.
    internal static class Mapping
    {
    }
}
