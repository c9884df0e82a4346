namespace FTM.Shared.IO
{
    // The namespace of the program's file helpers; the module's files import it before any of its types are written.
    internal static class SharedIO
    {
    }
}
