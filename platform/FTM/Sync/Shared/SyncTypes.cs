using System;
using System.Collections.Generic;
using FTM.Shared;

namespace FTM.Sync.Shared
{
    /// <summary>This machine's record of its link to an online tree, kept with the online tree.</summary>
    public class SyncAttributes
    {
        public Guid SyncId { get; set; }
        public DateTime DateLastSync { get; set; } = FtmSyncState.Epoch;
        public string ClientFilename { get; set; }
    }

    /// <summary>The sync settings of a linked tree file.</summary>
    public class FtmSyncSetting
    {
        public bool AutoUpdate { get; set; }
        public string SyncErrorLogID { get; set; }

        /// <summary>The ID of the last upload, sent with each change it makes.</summary>
        public string FTMSyncID { get; set; }

        /// <summary>The media the online service does not take (by media ID); they are not sent again.</summary>
        public List<int> IgnoredMediaIds { get; set; } = new List<int>();
    }

    /// <summary>A finished download: its state and the file it wrote.</summary>
    public class FtmSyncProject
    {
        public FtmSyncState State { get; set; }
    }

    /// <summary>A media file of an online tree to fetch into the tree's media folder.</summary>
    public class MediaDownloadInfo
    {
        public long TreeId { get; set; }
        public string MediaGid { get; set; }
        /// <summary>The file's name in the online tree.</summary>
        public string FileName { get; set; }
        /// <summary>Where the file goes on this machine.</summary>
        public string TargetPath { get; set; }
    }

    public enum SyncOperation
    {
        Download,
        Add
    }

    public enum ServiceType
    {
        All
    }

    /// <summary>The sync service cannot be used.</summary>
    public class SyncException : Exception
    {
        public SyncException(ServiceType service, string message) : base(message)
        {
            Service = service;
        }

        public ServiceType Service { get; }
    }

    /// <summary>The online tree has no people to download.</summary>
    public class EmptyTreeException : Exception
    {
        public EmptyTreeException() : base("The online tree is empty.")
        {
        }
    }
}
