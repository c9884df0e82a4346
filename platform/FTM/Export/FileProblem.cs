using System;
using FTM.Data.DB;

namespace FTM.Export
{
    /// <summary>A media file of the tree that a sync could not send or fetch, and why.</summary>
    public class FileProblem
    {
        public string Path { get; set; }
        public IDbMediaFile MediaFile { get; set; }
        public Exception Exception { get; set; }
    }
}
