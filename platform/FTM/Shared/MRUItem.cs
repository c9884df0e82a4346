using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace FTM.Shared
{
    /// <summary>A recently used tree file and when it was last opened.</summary>
    public class MRUItem
    {
        public MRUItem()
        {
        }

        public MRUItem(string filename)
        {
            Filename = filename;
            LastAccessed = DateTime.Now;
        }

        public string Filename { get; set; }

        public DateTime LastAccessed { get; set; }
    }

    /// <summary>The recently used tree files, the most recent first; one entry a file.</summary>
    public class MRUList : Collection<MRUItem>
    {
        public const int MaxCount = 10;

        /// <summary>The entry of the file, or null.</summary>
        public MRUItem Find(string filename)
        {
            return this.FirstOrDefault(i => string.Equals(i.Filename, filename, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Puts the entry in its place by time, replacing the file's older entry; the oldest beyond MaxCount go.</summary>
        public new void Add(MRUItem item)
        {
            MRUItem old = Find(item.Filename);
            if (old != null)
                Remove(old);
            int index = 0;
            while (index < Count && this[index].LastAccessed > item.LastAccessed)
                index++;
            Insert(index, item);
            while (Count > MaxCount)
                RemoveAt(Count - 1);
        }
    }
}
