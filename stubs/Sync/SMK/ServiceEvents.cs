// Stand-in for the cloud backup store's client (a server): what its services tell about their requests, cancels and sharing.
using System;

namespace Sync.SMK
{
    /// <summary>The store's services a request went to.</summary>
    public enum FtmServiceId
    {
        Documents,
        UserProfile,
        GeneralDataSync
    }

    public enum CancellationReason
    {
        None,
        ConnectionChange
    }

    /// <summary>Why the last upload of a tree's changes failed.</summary>
    public enum IncrementalUploadErrorType
    {
        None,
        ConnectionFailed,
        MediaLimitExceeded,
        SequelizeError,
        ServerError
    }

    public class TreeSharingOperationCompletedEventArgs : EventArgs
    {
    }

    /// <summary>The store's administration of the account's documents.</summary>
    public interface ICloudSyncManagementService
    {
    }
}
