using System;
using System.Collections.Generic;
using FTM.Sync.Data;
using FTM.Sync.Manager;

namespace FTM.Export
{
    /// <summary>
    /// The export of the tree to the online tree service's sync model. Only declared here, for the
    /// export dialog's debug sync formats (which its format list does not offer): the online sync
    /// writes it.
    /// </summary>
    public class VeldaniaSyncExportProvider : ExportProvider
    {
        /// <summary>The tree in the sync model, made by the last export.</summary>
        public Project Project { get; protected set; }

        protected override string EntryExtension => "xml";

        protected override bool Write(string file, List<KeyValuePair<string, string>> extras)
        {
            throw new NotSupportedException("The sync export is not part of this build.");
        }
    }

    /// <summary>The sync export that writes its project to a file (bulk, or the changes since the last sync).</summary>
    public class VeldaniaSyncExportGenerator : VeldaniaSyncExportProvider
    {
        /// <summary>The sync of the open tree; an incremental export needs it.</summary>
        public SyncManager SyncManager { get; set; }

        /// <summary>The project file written.</summary>
        public string ProjectDataFile { get; protected set; }

        public void ConfigForBulkExportTest()
        {
            throw new NotSupportedException("The sync export is not part of this build.");
        }
    }
}
