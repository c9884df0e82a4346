/*
 * Gives the program one shared TraceSource named "FTM".
 */
using System.Diagnostics;

namespace FTM.Shared
{
    /// <summary>The program's trace sources.</summary>
    public static class TraceSources
    {
        public static TraceSource Default { get; } = new TraceSource("FTM");
    }
}
