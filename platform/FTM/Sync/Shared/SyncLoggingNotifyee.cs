using System;
using FTM.Data.NextDB;

namespace FTM.Sync.Shared
{
    /// <summary>Writes the errors of the tree's background work to the sync log while a sync writes the tree.</summary>
    public class SyncLoggingNotifyee : IExceptionNotifyee
    {
        public void Notify(Exception exception)
        {
            SyncLog.AddLogEntry(exception, "Tree database error during sync");
        }
    }
}
