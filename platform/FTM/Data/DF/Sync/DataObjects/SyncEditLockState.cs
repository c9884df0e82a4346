using System;

namespace FTM.Data.DF.Sync.DataObjects
{
    /// <summary>Which copy of a linked tree was edited last (kept with the online tree): a file edited elsewhere may not sync properly.</summary>
    public class SyncEditLockState
    {
        public long TreeId { get; set; }

        /// <summary>This machine's tree file the state was read for.</summary>
        public string FilePath { get; set; }

        public bool IsMostRecentVersion { get; set; }

        public string MostRecenbtVersionMachine { get; set; }

        public string MostRecentVersionFilePath { get; set; }

        public DateTime MostRecentVersionDateTime { get; set; }

        /// <summary>True while the state is still the one of that tree and file.</summary>
        public bool Recheck(long treeId, string filePath)
        {
            return TreeId == treeId && string.Equals(FilePath, filePath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
