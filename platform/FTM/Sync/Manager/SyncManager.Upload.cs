using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Services;
using FTM.Shared;
using FTM.Sync.Data;
using FTM.Sync.Shared;
using WebServiceProxies;

namespace FTM.Sync.Manager
{
    /// <summary>The sync manager's part in uploading the open tree to a new online tree.</summary>
    public partial class SyncManager
    {
        /// <summary>The mappings of an upload are about to be imported.</summary>
        public event EventHandler<EventArgs<FtmSyncState>> MappingsImportStarting;

        public Exception GetLastError() => Error;

        /// <summary>Starts the sync state of an upload of the open tree (kept until the upload saves it).</summary>
        public void UpdateSyncState(Guid projectId, string treeName, int treeRights)
        {
            var state = GetCurrentState() ?? new FtmSyncState();
            state.FtmId = projectId;
            state.TreeName = treeName;
            state.SyncId = Guid.NewGuid();
            state.FtmFilePath = _database?.FileName;
            state.Status = new SyncStatus { State = SyncState.Working };
            SetSyncState(state, false);
        }

        /// <summary>Keeps the state; a finished sync that completed is saved (the tree file is then linked, and the link recorded in SyncProjects whatever saveProjects says).</summary>
        public void UpdateFtmState(FtmSyncState state, bool syncFinished = false, bool saveProjects = false)
        {
            bool completed = state.Status?.State == SyncState.Completed || state.Status?.State == SyncState.Success;
            SetSyncState(state, syncFinished && completed && state.TreeId > 0);
        }

        /// <summary>ValidateSyncState with the person data of the hints (not kept).</summary>
        public void ValidateSyncState(MemberTreeAttributes tree, FtmSyncState state, object hintsPersonData)
        {
            ValidateSyncState(tree, state);
        }

        public void OnMappingsImportStarting(FtmSyncState state)
        {
            MappingsImportStarting?.Invoke(this, new EventArgs<FtmSyncState>(state));
        }

        /// <summary>Records the mappings of an uploaded project: each record's local ID and the online ID it got.</summary>
        public void ImportMappingsBulk(Project project)
        {
            int Local(string id) => int.TryParse(id?.Split(':').Last(), out int local) ? local : 0;
            var mappings = new List<Tuple<string, int, string>>();
            void Add(string kind, IEnumerable<Identity> records)
            {
                mappings.AddRange(records.Where(r => !string.IsNullOrEmpty(r.AmtId) && Local(r.Id) != 0).Select(r => Tuple.Create(kind, Local(r.Id), r.AmtId)));
            }
            Add("Person", project.People);
            Add("Fact", project.People.SelectMany(p => p.Facts));
            Add("Citation", project.People.SelectMany(p => p.Citations));
            Add("Source", project.Sources);
            Add("Repository", project.Repositories);
            Add("Media", project.Artifacts);
            ImportMappingsBulk(mappings);
        }

        /// <summary>The mappings of an upload are written final; none is kept as a template to clear.</summary>
        public void BulkClearIsTeplate()
        {
        }

        /// <summary>Notes a media file the online service does not take, so that it is not sent again.</summary>
        public void IgnoreUnsupportedMedia(int mediaId)
        {
            lock (this)
            {
                var settings = GetSettings();
                if (!settings.IgnoredMediaIds.Contains(mediaId))
                {
                    settings.IgnoredMediaIds.Add(mediaId);
                    SetSetting(settings);
                }
            }
        }

        /// <summary>Removes an online tree and every link to it: this machine's records and the open tree's state.</summary>
        public void RemoveTree(long treeId)
        {
            if (OnlineTreeStore.GetTree(treeId) != null)
                OnlineTreeStore.DeleteTree(treeId);
            RemoveSync(treeId);
        }

        /// <summary>Drops the local link to an online tree: the open tree's state and the record of the link.</summary>
        public void RemoveSync(long treeId)
        {
            using (var projects = new SyncProjects())
            {
                projects.RemoveProject(treeId);
                projects.SaveChanges();
            }
            if (_state != null && _state.TreeId == treeId)
            {
                Execute("DELETE FROM Sync_State");
                _state = null;
            }
        }
    }
}
