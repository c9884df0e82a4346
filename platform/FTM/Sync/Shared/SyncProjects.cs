using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FTM.Shared;
using Newtonsoft.Json;

namespace FTM.Sync.Shared
{
    /// <summary>
    /// The local record of the trees linked to online trees (one state a tree), kept in a JSON file
    /// under the user's application data; use2012Db picks the older record. A read-only record
    /// reads the file and never writes it.
    /// </summary>
    public class SyncProjects : IDisposable
    {
        private static readonly object FileLock = new object();
        private readonly bool _readOnly;
        private readonly string _path;
        private readonly List<FtmSyncState> _projects;
        private bool _changed;

        public SyncProjects(bool readOnly = false, bool use2012Db = false)
        {
            _readOnly = readOnly;
            _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FTM", use2012Db ? "SyncProjects2012.json" : "SyncProjects.json");
            lock (FileLock)
            {
                _projects = File.Exists(_path)
                    ? JsonConvert.DeserializeObject<List<FtmSyncState>>(File.ReadAllText(_path)) ?? new List<FtmSyncState>()
                    : new List<FtmSyncState>();
            }
        }

        /// <summary>The state of the online tree of that ID, or null.</summary>
        public FtmSyncState FindProject(long treeId)
        {
            return _projects.FirstOrDefault(p => p.TreeId == treeId);
        }

        /// <summary>The state of the tree file of that ProjectId, or null.</summary>
        public FtmSyncState FindProject(Guid projectId)
        {
            return _projects.FirstOrDefault(p => p.FtmId == projectId);
        }

        /// <summary>Every state, keyed by the ID of its online tree.</summary>
        public List<KeyValuePair<long, FtmSyncState>> GetAllProjects()
        {
            return _projects.Select(p => new KeyValuePair<long, FtmSyncState>(p.TreeId, p)).ToList();
        }

        /// <summary>Puts the state in place of the one of its tree and saves.</summary>
        public void UpdateProject(FtmSyncState state)
        {
            _projects.RemoveAll(p => p.TreeId == state.TreeId);
            _projects.Add(state);
            _changed = true;
            SaveChanges();
        }

        public void RemoveProject(FtmSyncState state)
        {
            _projects.RemoveAll(p => p.TreeId == state.TreeId);
            _changed = true;
        }

        public void RemoveProject(long treeId)
        {
            _projects.RemoveAll(p => p.TreeId == treeId);
            _changed = true;
        }

        /// <summary>Writes the record (when read-only, only after the caller changed it: a rename or a removal).</summary>
        public void SaveChanges()
        {
            if (_readOnly && !_changed)
                return;
            lock (FileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                File.WriteAllText(_path, JsonConvert.SerializeObject(_projects, Formatting.Indented));
            }
        }

        public void Dispose()
        {
            SaveChanges();
        }
    }
}
