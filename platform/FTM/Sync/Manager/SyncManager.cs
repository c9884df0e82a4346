using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FTM.Data.DB;
using FTM.Data.DB.SQLite;
using FTM.Data.DF.Utils;
using FTM.Services;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.Sync.Shared;
using Newtonsoft.Json;
using Sync.ATM3.JSON;
using WebServiceProxies;
using WebServiceProxies.API3;
using WebServiceProxies.API3.Exception;
using WebServiceProxies.API3.ServiceProvider;
using WebServiceProxies.ServiceStatus;

namespace FTM.Sync.Manager
{
    /// <summary>
    /// Links tree files with the user's online trees: lists the online trees, keeps the sync state
    /// of the open tree file (its Sync_State table, and a copy in its mappings database), this
    /// machine's record of each link (kept with the online tree), and the mappings between local
    /// and online IDs (the mappings database beside the tree file).
    /// </summary>
    public partial class SyncManager : ISyncService
    {
        private static readonly string MachineKey = "sync:" + Environment.MachineName;
        private SQLiteStorageProviderNext _database;
        private Guid _ftmId;
        private FtmSyncState _state;
        private List<MemberTreeAttributes> _treeList;
        private int _treeListIndex;
        private int _treeListPageSize;

        public event EventHandler<EventArgs<FtmSyncState>> SyncStarted;
        public event EventHandler<EventArgs<SyncStatus>> AmtRequestProcessingChanged;
        public event EventHandler<EventArgs<FtmSyncState>> DownloadStarting;
        /// <summary>Bytes done and bytes in all of a download.</summary>
        public event EventHandler<EventArgs<Tuple<long, long>>> ProcessingChanged;
        public event EventHandler<EventArgs<FtmSyncProject>> DownloadComplete;
        /// <summary>The percent of the mappings imported so far.</summary>
        public event EventHandler<EventArgs<int>> MappingsImportProgress;
        public event EventHandler<EventArgs<FtmSyncState>> TreeChanged;

        /// <summary>The last error of a sync.</summary>
        public Exception Error { get; set; }

        /// <summary>True while a sync changes the online tree (an interruption then leaves it half changed).</summary>
        public bool IsCriticalPhase { get; private set; }

        /// <summary>Whether the service status lets sync run now.</summary>
        public bool IsSyncAvailable => ServiceStatus.IsSyncAvailable(out _);

        /// <summary>The attributes GetTreeAttributes read last.</summary>
        public MemberTreeAttributes LastTreeAttributes { get; private set; }

        #region Tree file and its sync state

        /// <summary>Takes the open tree file of that ID; loadOnDemand leaves reading its state to the first GetCurrentState.</summary>
        public void OpenDatabase(IFtmFileDatabase database, Guid ftmId, bool loadOnDemand)
        {
            _database = (SQLiteStorageProviderNext)database;
            API3MediaFilesUploader.Instance.MediaFailed -= OnMediaFailed;
            API3MediaFilesUploader.Instance.MediaFailed += OnMediaFailed;
            _ftmId = ftmId;
            _state = loadOnDemand ? null : ReadState();
        }

        public void CloseDatabase()
        {
            API3MediaFilesUploader.Instance.MediaFailed -= OnMediaFailed;
            _database = null;
            _state = null;
        }

        /// <summary>The open tree's sync state (null when not linked); refresh reads it from the file again.</summary>
        public FtmSyncState GetCurrentState(bool refresh = true)
        {
            if (refresh || _state == null)
                _state = ReadState() ?? _state;
            return _state;
        }

        /// <summary>Makes the state the open tree's; save writes it into the file and records the link with the online tree and in SyncProjects.</summary>
        public void SetSyncState(FtmSyncState state, bool save)
        {
            _state = state;
            if (!save)
                return;
            Execute("CREATE TABLE IF NOT EXISTS Sync_State (TreeName TEXT, TreeId INTEGER, State TEXT)");
            if (!HasColumn("Sync_State", "State"))
                Execute("ALTER TABLE Sync_State ADD COLUMN State TEXT");
            Execute("DELETE FROM Sync_State");
            Execute("INSERT INTO Sync_State (TreeName, TreeId, State) VALUES (@p0, @p1, @p2)", state.TreeName, state.TreeId, JsonConvert.SerializeObject(state));
            if (_database != null)
            {
                using (var connection = OpenMappings())
                using (var command = new SQLiteCommand("DELETE FROM State; INSERT INTO State (Value) VALUES (@v)", connection))
                {
                    command.Parameters.AddWithValue("@v", JsonConvert.SerializeObject(state));
                    command.ExecuteNonQuery();
                }
            }
            new SyncProjects().UpdateProject(state);
            if (state.TreeId > 0 && FTMSecurity.IsLoggedIn && OnlineTreeStore.GetTree(state.TreeId) != null)
            {
                IsCriticalPhase = true;
                try
                {
                    var record = new SyncAttributes { SyncId = state.SyncId, DateLastSync = state.LastSync, ClientFilename = state.FtmFilePath };
                    OnlineTreeStore.SetAttribute(state.TreeId, MachineKey, JsonConvert.SerializeObject(record));
                    SaveSyncBase(state.TreeId);
                }
                finally
                {
                    IsCriticalPhase = false;
                }
            }
        }

        /// <summary>The sync state kept in a tree file's mappings database (null when there is none); writable opens it for writing.</summary>
        public static FtmSyncState GetCurrentState(string mappingsDbFile, bool writable)
        {
            if (!File.Exists(mappingsDbFile))
                return null;
            using (var connection = ConnectionGenerator.Open(mappingsDbFile, !writable))
            {
                if (!connection.IsTableExist("State", false))
                    return null;
                using (var command = new SQLiteCommand("SELECT Value FROM State LIMIT 1", connection))
                {
                    var json = command.ExecuteScalar() as string;
                    return json == null ? null : JsonConvert.DeserializeObject<FtmSyncState>(json);
                }
            }
        }

        /// <summary>The sync settings of the open tree.</summary>
        public FtmSyncSetting GetSettings()
        {
            string json = Query<string>("Sync_Setting", "SELECT Value FROM Sync_Setting LIMIT 1");
            return json == null ? new FtmSyncSetting() : JsonConvert.DeserializeObject<FtmSyncSetting>(json);
        }

        public void SetSetting(FtmSyncSetting setting)
        {
            Execute("CREATE TABLE IF NOT EXISTS Sync_Setting (Value TEXT)");
            Execute("DELETE FROM Sync_Setting");
            Execute("INSERT INTO Sync_Setting (Value) VALUES (@p0)", JsonConvert.SerializeObject(setting));
        }

        /// <summary>Fills in what a new sync state lacks from the online tree it belongs to, and records it in SyncProjects.</summary>
        public void ValidateSyncState(MemberTreeAttributes tree, FtmSyncState state)
        {
            if (state == null || tree == null)
                return;
            if (state.SyncId == Guid.Empty)
                state.SyncId = Guid.NewGuid();
            state.TreeName = tree.Name;
            state.TreeModified = tree.DateModified;
            new SyncProjects().UpdateProject(state);
        }

        /// <summary>Tells the listeners that the link of a tree changed.</summary>
        public void OnTreeChanged(FtmSyncState state)
        {
            TreeChanged?.Invoke(this, new EventArgs<FtmSyncState>(state));
        }

        /// <summary>Drops the sync tables (Sync_*) of a tree file that is not open, unlinking it from its online copy.</summary>
        public static void RemoveSyncTables(string treeFile)
        {
            using (var connection = ConnectionGenerator.Open(treeFile, false))
                DropSyncTables(connection);
        }

        /// <summary>Deletes a downloaded tree file with its mappings database and the download of the state.</summary>
        public void DeleteDatabase(string ftmFile, FtmSyncState state)
        {
            if (_database != null && string.Equals(_database.FileName, ftmFile, StringComparison.OrdinalIgnoreCase))
                CloseDatabase();
            foreach (string file in new[] { ftmFile, ftmFile == null ? null : FileUtils.GetSyncMappingsDbFilePath(ftmFile), state?.DownloadFile })
            {
                if (!string.IsNullOrEmpty(file) && File.Exists(file))
                    File.Delete(file);
            }
        }

        #endregion

        #region Online trees

        /// <summary>Whether the user may sync now: signed in (an upload signs in after this) and the service answers (Error tells why not).</summary>
        public bool AuthorizeSync(SyncOperation operation)
        {
            Error = !FTMSecurity.IsLoggedIn && operation != SyncOperation.Add ? new API3ResponseException("Not signed in to the online tree service.")
                : !OnlineTreeStore.IsAvailable ? new RestServiceProviderException("The online tree service does not answer.") : null;
            return Error == null;
        }

        /// <summary>Starts listing the signed-in user's online trees, pageSize a page.</summary>
        public void StartGetCommonTreeInfoForTreeList(int pageSize)
        {
            _treeList = null;
            _treeListIndex = 0;
            _treeListPageSize = Math.Max(1, pageSize);
        }

        /// <summary>The next page of the user's online trees (none when signed out).</summary>
        public List<MemberTreeAttributes> GetCommonTreeInfoForTreeList()
        {
            if (_treeList == null)
            {
                var credentials = FTMSecurity.GetCredentials();
                _treeList = credentials == null ? new List<MemberTreeAttributes>()
                    : OnlineTreeStore.ListTrees(credentials.UserName.UserName).Select(t => ToAttributes(t, false)).ToList();
            }
            var page = _treeList.Skip(_treeListIndex).Take(_treeListPageSize).ToList();
            _treeListIndex += page.Count;
            return page;
        }

        public bool IsLastCommonTreeInfoForTreeList()
        {
            return _treeList != null && _treeListIndex >= _treeList.Count;
        }

        /// <summary>Replaces the listed tree by one with its invitees and root person; updated gets it too.</summary>
        public void UpdateTreeInfoWithInviteesAndRootGid(ref MemberTreeAttributes tree, Action<MemberTreeAttributes> updated = null)
        {
            UpdateTreeInfo(ref tree, updated);
        }

        /// <summary>Replaces the listed tree by one with its counts and home person; updated gets it too.</summary>
        public void UpdateTreeInfoForTreeListByTreeInfo(ref MemberTreeAttributes tree, Action<MemberTreeAttributes> updated)
        {
            UpdateTreeInfo(ref tree, updated);
        }

        /// <summary>
        /// The online tree's attributes: null when the service cannot be asked (signed out or
        /// offline), a record with TreeId 0 when there is no such tree.
        /// </summary>
        public MemberTreeAttributes GetTreeAttributes(long treeId, bool refresh)
        {
            if (!refresh && LastTreeAttributes?.TreeId == treeId)
                return LastTreeAttributes;
            if (!FTMSecurity.IsLoggedIn || !OnlineTreeStore.IsAvailable)
                return null;
            var tree = OnlineTreeStore.GetTree(treeId);
            LastTreeAttributes = tree == null ? new MemberTreeAttributes() : ToAttributes(tree, true);
            return LastTreeAttributes;
        }

        /// <summary>The attributes of an online tree that must exist (throws when it cannot be read).</summary>
        public MemberTreeAttributes GetSyncAttributes(long treeId, bool refresh = false)
        {
            var attributes = GetTreeAttributes(treeId, refresh);
            if (attributes == null || attributes.TreeId == 0)
                throw new API3ResponseException("Online tree " + treeId + " cannot be read.");
            return attributes;
        }

        /// <summary>This machine's record of its link to the tree; use2012Db falls back to the older local record.</summary>
        public SyncAttributes GetSyncRecordForMachine(MemberTreeAttributes tree, bool use2012Db = false, bool refresh = false)
        {
            var online = FTMSecurity.IsLoggedIn && OnlineTreeStore.IsAvailable ? OnlineTreeStore.GetTree(tree.TreeId) : null;
            string json;
            if (online != null && online.Attributes.TryGetValue(MachineKey, out json))
                return JsonConvert.DeserializeObject<SyncAttributes>(json);
            var old = use2012Db ? new SyncProjects(true, true).FindProject(tree.TreeId) : null;
            return old == null ? null : new SyncAttributes { SyncId = old.SyncId, DateLastSync = old.LastSync, ClientFilename = old.FtmFilePath };
        }

        /// <summary>Ends the link of that ID: drops this machine's record of it online and, when it is the open tree's, the open tree's state.</summary>
        public void RemoveSync(Guid syncId, long treeId)
        {
            var record = GetSyncRecordForMachine(new MemberTreeAttributes { TreeId = treeId }, false, true);
            if (record != null && record.SyncId == syncId)
                OnlineTreeStore.SetAttribute(treeId, MachineKey, null);
            if (_state != null && _state.SyncId == syncId)
            {
                Execute("DELETE FROM Sync_State");
                _state = null;
            }
        }

        /// <summary>
        /// Unlinks an online tree from this machine: drops this machine's record of it online and
        /// optionally the local record (SyncProjects and the open tree's state), the online tree
        /// itself, the linked file, or only the link inside that file. True when a link was found.
        /// </summary>
        public bool UnlinkTree(MemberTreeAttributes tree, bool removeLocalRecord, bool deleteOnlineTree, bool deleteLocalFile, bool unlinkLocalFile)
        {
            var record = GetSyncRecordForMachine(tree, true, true);
            var local = new SyncProjects(true).FindProject(tree.TreeId);
            if (record != null && OnlineTreeStore.GetTree(tree.TreeId) != null)
                OnlineTreeStore.SetAttribute(tree.TreeId, MachineKey, null);
            if (deleteOnlineTree)
                OnlineTreeStore.DeleteTree(tree.TreeId);
            if (removeLocalRecord)
            {
                foreach (var projects in new[] { new SyncProjects(), new SyncProjects(false, true) })
                {
                    var state = projects.FindProject(tree.TreeId);
                    if (state != null)
                    {
                        projects.RemoveProject(state);
                        projects.SaveChanges();
                    }
                }
                if (_state != null && _state.TreeId == tree.TreeId)
                {
                    Execute("DELETE FROM Sync_State");
                    _state = null;
                }
            }

            string file = record?.ClientFilename ?? local?.FtmFilePath;
            bool isOpen = _database != null && string.Equals(_database.FileName, file, StringComparison.OrdinalIgnoreCase);
            if (!string.IsNullOrEmpty(file) && File.Exists(file) && !isOpen && (deleteLocalFile || unlinkLocalFile))
            {
                if (deleteLocalFile)
                    File.Delete(file);
                else
                    RemoveSyncTables(file);
                File.Delete(FileUtils.GetSyncMappingsDbFilePath(file));
            }
            return record != null || local != null;
        }

        /// <summary>
        /// Downloads the online tree into a file (DownloadFile of the state) on a worker thread,
        /// raising SyncStarted, AmtRequestProcessingChanged, DownloadStarting, ProcessingChanged and
        /// DownloadComplete; Error tells of a failure.
        /// </summary>
        public void InitiateBulkDownload(string treeName, long treeId)
        {
            Task.Run(() =>
            {
                var state = new FtmSyncState
                {
                    TreeId = treeId, TreeName = treeName, SyncId = Guid.NewGuid(), SyncStart = DateTime.UtcNow,
                    TaskType = SyncType.TreeShare, IsSyncing = true,
                    DownloadFile = Path.Combine(FileUtils.GetNextTempDir(), treeId + ".json")
                };
                SyncStarted?.Invoke(this, new EventArgs<FtmSyncState>(state));
                AmtRequestProcessingChanged?.Invoke(this, new EventArgs<SyncStatus>(new SyncStatus { State = SyncState.Working, Progress = 100 }));
                DownloadStarting?.Invoke(this, new EventArgs<FtmSyncState>(state));
                var provider = _runningDownload = new DownloadFullTreeServiceProvider(treeId);
                var response = provider.SendRequest();
                Error = provider.DownloadException;
                if (response != null)
                {
                    string json = JsonConvert.SerializeObject(response);
                    File.WriteAllText(state.DownloadFile, json);
                    ProcessingChanged?.Invoke(this, new EventArgs<Tuple<long, long>>(Tuple.Create((long)json.Length, (long)json.Length)));
                }
                state.IsSyncing = false;
                state.SyncEnd = DateTime.UtcNow;
                state.Status = new SyncStatus { State = response != null ? SyncState.Downloaded : SyncState.Aborted, Progress = 100 };
                DownloadComplete?.Invoke(this, new EventArgs<FtmSyncProject>(new FtmSyncProject { State = state }));
            });
        }

        private static void UpdateTreeInfo(ref MemberTreeAttributes tree, Action<MemberTreeAttributes> updated)
        {
            var online = OnlineTreeStore.GetTree(tree.TreeId);
            if (online == null)
                return;
            tree = ToAttributes(online, true);
            updated?.Invoke(tree);
        }

        /// <summary>The list record of an online tree; full adds its counts, home person, invitees and root person.</summary>
        private static MemberTreeAttributes ToAttributes(OnlineTree tree, bool full)
        {
            var attributes = new MemberTreeAttributes
            {
                TreeId = tree.TreeId, Name = tree.Name, Owner = tree.Owner, DateCreated = tree.DateCreated,
                DateModified = tree.DateModified, IsPublic = tree.IsPublic, ShareCount = tree.Invitees.Count
            };
            if (!full)
                return attributes;
            var home = tree.Persons.FirstOrDefault(p => p.Gid == tree.RootPersonGid) ?? tree.Persons.FirstOrDefault();
            attributes.PeopleCount = tree.Persons.Count;
            attributes.MediaCount = tree.Media.Count;
            attributes.RootPersonGid = tree.RootPersonGid;
            attributes.Invitees = tree.Invitees.Select(i => new TreeInvitee
            {
                Nickname = i.UserName, Status = "accepted", RequestDate = tree.DateCreated,
                Role = (int)(i.Role == "Editor" ? TreeRights.Editor | TreeRights.Contribute | TreeRights.Read | TreeRights.Viewliving
                    : i.Role == "Contributor" ? TreeRights.Contribute | TreeRights.Read : TreeRights.Read)
            }).ToList();
            if (home != null)
            {
                attributes.HomePerson = (home.GivenName + " " + home.Surname).Trim();
                attributes.HomePersonSex = home.Sex == "M" ? SexType.Male : home.Sex == "F" ? SexType.Female : SexType.Unknown;
                var photo = tree.Media.FirstOrDefault(m => home.MediaGids.Contains(m.Gid));
                string path = photo == null ? null : Path.Combine(OnlineTreeStore.MediaFolder(tree.TreeId), photo.FileName);
                attributes.HomePersonThumbnailUri = path != null && File.Exists(path) ? new Uri(path) : null;
            }
            return attributes;
        }

        #endregion

        #region Mappings between local and online IDs

        /// <summary>Records that the open tree's record of that kind (person, fact, source...) and ID is the online one of that ID.</summary>
        public void ImportMapping(string kind, int ftmId, string amtId)
        {
            ImportMappingsBulk(new[] { Tuple.Create(kind, ftmId, amtId) });
        }

        /// <summary>Records many mappings (kind, local ID, online ID), telling the progress in MappingsImportProgress.</summary>
        public void ImportMappingsBulk(IList<Tuple<string, int, string>> mappings)
        {
            using (var connection = OpenMappings())
            using (var transaction = connection.BeginTransaction())
            {
                for (int i = 0; i < mappings.Count; i++)
                {
                    using (var command = new SQLiteCommand("INSERT OR REPLACE INTO Mapping (Kind, FtmId, AmtId) VALUES (@k, @f, @a)", connection))
                    {
                        command.Parameters.AddWithValue("@k", mappings[i].Item1);
                        command.Parameters.AddWithValue("@f", mappings[i].Item2);
                        command.Parameters.AddWithValue("@a", mappings[i].Item3);
                        command.ExecuteNonQuery();
                    }
                    if (mappings.Count > 1)
                        MappingsImportProgress?.Invoke(this, new EventArgs<int>((i + 1) * 100 / mappings.Count));
                }
                transaction.Commit();
            }
        }

        /// <summary>The local ID of the online record of that kind and ID (0: none).</summary>
        public int GetFtmId(string kind, string amtId)
        {
            using (var connection = OpenMappings())
            using (var command = new SQLiteCommand("SELECT FtmId FROM Mapping WHERE Kind = @k AND AmtId = @a", connection))
            {
                command.Parameters.AddWithValue("@k", kind);
                command.Parameters.AddWithValue("@a", amtId);
                object id = command.ExecuteScalar();
                return id == null ? 0 : Convert.ToInt32(id);
            }
        }

        /// <summary>The online ID of the local record of that kind and ID (null: none).</summary>
        public string GetAmtId(string kind, int ftmId)
        {
            using (var connection = OpenMappings())
            using (var command = new SQLiteCommand("SELECT AmtId FROM Mapping WHERE Kind = @k AND FtmId = @f", connection))
            {
                command.Parameters.AddWithValue("@k", kind);
                command.Parameters.AddWithValue("@f", ftmId);
                return command.ExecuteScalar() as string;
            }
        }

        /// <summary>Forgets all mappings of the open tree.</summary>
        public void ClearMappings()
        {
            if (_database == null)
                return;
            using (var connection = OpenMappings())
            using (var command = new SQLiteCommand("DELETE FROM Mapping", connection))
                command.ExecuteNonQuery();
        }

        private SQLiteConnection OpenMappings()
        {
            if (_database == null)
                throw new InvalidOperationException("No tree file is open for syncing.");
            var connection = ConnectionGenerator.Open(FileUtils.GetSyncMappingsDbFilePath(_database.FileName), false);
            using (var command = new SQLiteCommand("CREATE TABLE IF NOT EXISTS Mapping (Kind TEXT, FtmId INTEGER, AmtId TEXT, PRIMARY KEY (Kind, FtmId)); CREATE TABLE IF NOT EXISTS State (Value TEXT)", connection))
                command.ExecuteNonQuery();
            return connection;
        }

        #endregion

        #region The open tree file's Sync_* tables

        private FtmSyncState ReadState()
        {
            if (_database == null || !_database.IsOpen)
                return null;
            lock (_database.SyncRoot)
            {
                if (!_database.Connection.IsTableExist("Sync_State", false))
                    return null;
                using (var command = new SQLiteCommand("SELECT * FROM Sync_State LIMIT 1", _database.Connection))
                using (var reader = command.ExecuteReader())
                {
                    if (!reader.Read() || reader["TreeId"] is DBNull)
                        return null;
                    bool hasState = Enumerable.Range(0, reader.FieldCount).Any(i => reader.GetName(i) == "State") && !(reader["State"] is DBNull);
                    var state = hasState ? JsonConvert.DeserializeObject<FtmSyncState>((string)reader["State"]) : new FtmSyncState();
                    state.FtmId = _ftmId;
                    state.TreeId = Convert.ToInt64(reader["TreeId"]);
                    state.TreeName = reader["TreeName"] as string;
                    if (state.Status != null)
                        state.Status.TreeId = state.TreeId;
                    return state;
                }
            }
        }

        private bool HasColumn(string table, string column)
        {
            lock (_database.SyncRoot)
            using (var command = new SQLiteCommand("PRAGMA table_info(\"" + table + "\")", _database.Connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    if ((string)reader["name"] == column)
                        return true;
                }
                return false;
            }
        }

        private T Query<T>(string table, string sql) where T : class
        {
            if (_database == null)
                return null;
            lock (_database.SyncRoot)
            {
                if (!_database.Connection.IsTableExist(table, false))
                    return null;
                using (var command = new SQLiteCommand(sql, _database.Connection))
                    return command.ExecuteScalar() as T;
            }
        }

        /// <summary>Runs a statement on the open tree file (@p0, @p1... take the values); nothing when none is open.</summary>
        private void Execute(string sql, params object[] values)
        {
            if (_database == null)
                return;
            lock (_database.SyncRoot)
            {
                if (sql.StartsWith("DELETE") && !_database.Connection.IsTableExist(sql.Split(' ')[2], false))
                    return;
                using (var command = new SQLiteCommand(sql, _database.Connection))
                {
                    for (int i = 0; i < values.Length; i++)
                        command.Parameters.AddWithValue("@p" + i, values[i]);
                    command.ExecuteNonQuery();
                }
            }
        }

        #endregion
    }
}
