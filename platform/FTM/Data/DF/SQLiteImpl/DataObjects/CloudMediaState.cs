namespace FTM.Data.DF.SQLiteImpl.DataObjects
{
    /// <summary>Which of the tree's media a cloud media question is about.</summary>
    public enum CloudMediaType
    {
        AllMedia,
        /// <summary>Media files on this computer (not links to web pages).</summary>
        LocalMedia
    }

    /// <summary>Where a media file stands with the tree's cloud backup.</summary>
    public enum CloudMediaState
    {
        Uploaded,
        /// <summary>Not in the backup as it is now (new or changed since).</summary>
        Modified,
        /// <summary>The store refused it (too large for the account).</summary>
        Error
    }
}
