using System;
using System.Collections.Generic;

namespace FTM.Sync.Shared
{
    /// <summary>
    /// The text data that the sync keeps with a synced tree's project file. Only declared here, for the
    /// export dialog's debug sync formats: no sync opens one yet, so Instance stays null.
    /// </summary>
    public sealed class FtmDataZip
    {
        public static FtmDataZip Instance { get; private set; }

        public IDictionary<string, string> ExtraData { get; } = new Dictionary<string, string>();

        public static void Close()
        {
            Instance = null;
        }

        public void WriteZip(string projectId, IDictionary<string, string> extraData, Func<int, bool> progress)
        {
            throw new NotSupportedException("The sync's project data is not written by this build.");
        }
    }
}
