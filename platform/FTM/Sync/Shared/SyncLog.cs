using System;
using System.IO;
using FTM.Shared;

namespace FTM.Sync.Shared
{
    /// <summary>The log of the sync of one online tree: a text file under the user's local application data.</summary>
    public static class SyncLog
    {
        private static readonly object Lock = new object();
        private static StreamWriter _writer;

        /// <summary>Starts the log of the online tree of that ID (the entries go to Sync_{treeId}.log).</summary>
        public static void CreateSyncLog(long treeId)
        {
            Open("Sync_" + treeId + ".log");
        }

        /// <summary>Starts the log of a sync of the tree file of that ID (an upload: the file has no online tree yet), Sync_{projectId}.log.</summary>
        public static void CreateSyncLog(Guid projectId, DateTime started, SyncType type)
        {
            Open("Sync_" + projectId + ".log");
            AddLogEntry(type + " started " + started.ToString("u"));
        }

        private static void Open(string name)
        {
            lock (Lock)
            {
                Close();
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FTM", "Logs");
                Directory.CreateDirectory(folder);
                _writer = new StreamWriter(Path.Combine(folder, name), true) { AutoFlush = true };
            }
        }

        public static void AddLogEntry(string message, FtmSyncState state = null)
        {
            Write(message, state);
        }

        public static void AddLogEntry(Exception exception, string message = null, FtmSyncState state = null)
        {
            Write((message == null ? string.Empty : message + ": ") + exception, state);
        }

        public static void AddLogEntry(Exception exception, FtmSyncState state)
        {
            Write(exception?.ToString(), state);
        }

        public static void Close()
        {
            lock (Lock)
            {
                _writer?.Dispose();
                _writer = null;
            }
        }

        private static void Write(string text, FtmSyncState state)
        {
            lock (Lock)
            {
                _writer?.WriteLine("{0:u} {1}{2}", DateTime.UtcNow, text,
                    state == null ? string.Empty : string.Format(" [tree {0}, sync {1}, file {2}]", state.TreeId, state.SyncId, state.FtmFilePath));
            }
        }
    }
}
