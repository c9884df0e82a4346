using System.Runtime.CompilerServices;

// The tests drive the module's internal presenter methods and settings as its views do.
[assembly: InternalsVisibleTo("FTM.Tests")]
