using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace FTM.Sync.Shared
{
    /// <summary>How often the whole download of an online tree was tried and how often it worked.</summary>
    public class TreeStats
    {
        public long TreeId { get; set; }
        public int BulkAttemptCount { get; set; }
        public int BulkSuccessCount { get; set; }

        /// <summary>The tree file an upload is counted for (Guid.Empty for a download's record).</summary>
        public Guid FtmId { get; set; }
    }

    /// <summary>The download counts of the online trees, kept in a JSON file under the user's application data.</summary>
    public class TreeStatistics : IDisposable
    {
        private static readonly object FileLock = new object();
        private readonly string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FTM", "TreeStatistics.json");
        private readonly List<TreeStats> _stats;

        public TreeStatistics()
        {
            lock (FileLock)
                _stats = File.Exists(_path) ? JsonConvert.DeserializeObject<List<TreeStats>>(File.ReadAllText(_path)) ?? new List<TreeStats>() : new List<TreeStats>();
        }

        /// <summary>The counts of the tree; create adds a zero record when there is none.</summary>
        public TreeStats FindProject(long treeId, bool create)
        {
            var stats = _stats.FirstOrDefault(s => s.TreeId == treeId);
            if (stats == null && create)
                _stats.Add(stats = new TreeStats { TreeId = treeId });
            return stats;
        }

        /// <summary>The upload counts of the tree file; create adds a zero record when there is none.</summary>
        public TreeStats FindProject(Guid ftmId, bool create)
        {
            var stats = _stats.FirstOrDefault(s => s.FtmId == ftmId && s.TreeId == 0);
            if (stats == null && create)
                _stats.Add(stats = new TreeStats { FtmId = ftmId });
            return stats;
        }

        /// <summary>Saves the counts of the tree.</summary>
        public void UpdateProject(TreeStats stats)
        {
            _stats.RemoveAll(s => s.TreeId == stats.TreeId);
            _stats.Add(stats);
            lock (FileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                File.WriteAllText(_path, JsonConvert.SerializeObject(_stats, Formatting.Indented));
            }
        }

        public void Dispose()
        {
        }
    }
}
