using System;
using System.Collections.Generic;
using FTM.Data.DF.Sync.DataObjects;
using FTM.Services;
using FTM.Shared;
using Newtonsoft.Json;
using WebServiceProxies;

namespace FTM.Sync.Manager
{
    public partial class SyncManager
    {
        private const string EditLockKey = "editlock";

        /// <summary>Media files still to transfer and in all (uploads, downloads).</summary>
        public event EventHandler<EventArgs<Tuple<int, int>>> SyncMediaUploadProgress;

        public event EventHandler<EventArgs<Tuple<int, int>>> SyncMediaDownloadProgress;

        public event EventHandler AllSyncMediaCompleted;

        public ITransferService TransferService { get; set; }

        public Exception GetLastError()
        {
            return Error;
        }

        public MemberTreeAttributes GetTreeAttributes(long treeId)
        {
            return GetTreeAttributes(treeId, true);
        }

        /// <summary>The online tree's attributes as last read, read when not yet.</summary>
        public MemberTreeAttributes GetTreeAttributesCached(long treeId)
        {
            return GetTreeAttributes(treeId, false);
        }

        /// <summary>The open tree's state read again from the file, with the online tree's modified date.</summary>
        public FtmSyncState GetOnlineState()
        {
            var state = GetCurrentState(true);
            return state == null ? null : UpdateOnlineTreeModified(state);
        }

        /// <summary>Takes the online tree's modified date into the state (unchanged when the online tree cannot be read).</summary>
        public FtmSyncState UpdateOnlineTreeModified(FtmSyncState state)
        {
            var tree = GetTreeAttributes(state.TreeId, true);
            if (tree != null && tree.TreeId != 0)
                state.TreeModified = tree.DateModified;
            return state;
        }

        /// <summary>Reads the open tree's online attributes again, so the cached ones tell whether the online tree changed.</summary>
        public void UpdateOnlineVersionHasChanges()
        {
            var state = GetCurrentState(false);
            if (state != null && state.TreeId > 0)
                GetTreeAttributes(state.TreeId, true);
        }

        public void DeleteDatabase(string ftmFile, FtmSyncState state, bool removeSyncRecord)
        {
            if (removeSyncRecord && state != null)
                RemoveSync(state.SyncId, state.TreeId);
            DeleteDatabase(ftmFile, state);
        }

        /// <summary>Which copy of the tree was edited last, as the online tree records it (this file when none is recorded).</summary>
        public SyncEditLockState GetEditLockState(long treeId)
        {
            var tree = OnlineTreeStore.GetTree(treeId);
            string json;
            var state = tree != null && tree.Attributes.TryGetValue(EditLockKey, out json) ? JsonConvert.DeserializeObject<SyncEditLockState>(json)
                : new SyncEditLockState { MostRecenbtVersionMachine = Environment.MachineName, MostRecentVersionFilePath = FileUtils.FtmTreeDataFilePath };
            state.TreeId = treeId;
            state.FilePath = FileUtils.FtmTreeDataFilePath;
            state.IsMostRecentVersion = state.MostRecenbtVersionMachine == Environment.MachineName
                && string.Equals(state.MostRecentVersionFilePath, state.FilePath, StringComparison.OrdinalIgnoreCase);
            return state;
        }

        /// <summary>Records with the online tree that this machine's file is the one edited last.</summary>
        public void SetEditLockState(SyncEditLockState state)
        {
            state.MostRecenbtVersionMachine = Environment.MachineName;
            if (OnlineTreeStore.GetTree(state.TreeId) != null)
                OnlineTreeStore.SetAttribute(state.TreeId, EditLockKey, JsonConvert.SerializeObject(state));
        }

        /// <summary>Drops the media of those tree media IDs from the open tree's sync media queue.</summary>
        public void RemoveMediaItems(List<int> ftmMediaIds)
        {
            foreach (int id in ftmMediaIds)
                Execute("DELETE FROM Sync_Media WHERE FtmMediaID = @p0", id);
        }

        protected void OnSyncMediaProgress(bool upload, int remaining, int total)
        {
            var args = new EventArgs<Tuple<int, int>>(Tuple.Create(remaining, total));
            (upload ? SyncMediaUploadProgress : SyncMediaDownloadProgress)?.Invoke(this, args);
            if (remaining == 0)
                AllSyncMediaCompleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
