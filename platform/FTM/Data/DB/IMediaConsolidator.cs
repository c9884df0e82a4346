using System.Collections.Generic;

namespace FTM.Data.DB
{
    /// <summary>Gathers a tree's media files into its media folder (before a backup with media).</summary>
    public interface IMediaConsolidator
    {
        /// <summary>Copies the tree's media files that lie outside its media folder into that folder, and points their records at the copies.</summary>
        void ConsolidateMedia(string treeFileName);

        /// <summary>The copies made, to delete when the tree's file is put back as it was.</summary>
        IEnumerable<string> MovedFileNames { get; }
    }
}
