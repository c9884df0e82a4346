// Stand-in for the cloud backup store's client (a server): the account, the documents it keeps and the subscription.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Sync.SMK.CloudServices;
using Sync.SMK.FTMCloud.Model;

namespace Sync.SMK
{
    public interface ICloudSyncService
    {
        /// <summary>Whether a user is signed in to the cloud store.</summary>
        bool IsLoggedIn { get; }

        /// <summary>Signs the account's user in (true when signed in).</summary>
        bool Login();

        void Logout();

        IDocumentsCloudService Documents { get; }

        IAlbumWalkGalleryCloudService AlbumWalkGallery { get; }

        /// <summary>Signed in or out (the flag and the user's name).</summary>
        event EventHandler<Tuple<bool, string>> LoginStateChanged;

        /// <summary>A document was uploaded or deleted.</summary>
        event EventHandler<(string DocumentId, CloudDocumentOperation Operation)> DocumentsChanged;

        /// <summary>The signed-in user's subscription; null when nobody is signed in.</summary>
        IUserProfileService GetUserProfileService();

        /// <summary>The store could not be reached on the last request.</summary>
        bool HasConnectionError { get; }

        event EventHandler<bool> HasConnectionErrorChanged;

        /// <summary>A request to the store ended (whether it succeeded, and the service it went to).</summary>
        event EventHandler<(bool Success, FtmServiceId Id)> ServiceRequestCompleted;

        event EventHandler<(bool Success, FtmServiceId Id)> CloudServiceRequestCompleted;

        /// <summary>The store refused a request.</summary>
        event EventHandler<(Services.GeneralClient.HttpApiException Exception, FtmServiceId Id)> HttpApiException;

        /// <summary>The store ended the session.</summary>
        event EventHandler LogoutedByCloud;
    }

    public interface IDocumentsCloudService
    {
        /// <summary>The signed-in user's documents; a list read less than maxAge ago may be given again.</summary>
        Task<List<DocumentGetResponse>> GetListOfDocuments(TimeSpan maxAge, CancellationToken cancellationToken);

        IDocumentCloudService GetDocument(string documentId);

        /// <summary>Stores a tree file and its media folder (null: none) as a document described by model; a model with the SyncId of a stored document replaces it.</summary>
        Task<DocumentGetResponse> UploadDocument(DocumentGetResponse model, string treeFile, string mediaFolder, CancellationToken cancellationToken);

        Task DeleteDocument(string documentId);

        event EventHandler DocumentDeleted;
    }

    /// <summary>One document of the store.</summary>
    public interface IDocumentCloudService
    {
        string DocumentId { get; }

        Task<DocumentGetResponse> GetModel(TimeSpan maxAge = default(TimeSpan));

        Task<DocumentStatusResponse> GetDocumentStatus(TimeSpan maxAge, CancellationToken cancellationToken = default(CancellationToken));

        Task<SyncStatusResponse> GetSyncStatus(TimeSpan maxAge, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>Keeps other clients off the document until the result is disposed; throws IOException when another holds it.</summary>
        Task<IDisposable> LockDocument(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>The users the document is shared with.</summary>
        Task<List<string>> GetGuests();

        event EventHandler SharingOperationExecuted;

        event EventHandler<TreeSharingOperationCompletedEventArgs> SharingOperationCompleted;
    }

    /// <summary>The signed-in user's subscription (billing).</summary>
    public interface IUserProfileService
    {
        bool? IsGuestAccount { get; }

        /// <summary>Whether the plan lets media be backed up.</summary>
        bool? IsMediaAllowed { get; }

        event EventHandler<bool?> IsMediaAllowedChanged;

        event EventHandler<bool?> IsExpiredChanged;

        bool? IsExpired { get; }

        bool? IsTrialAccount { get; }

        /// <summary>The store no longer serves this version of the program; the page that says why.</summary>
        bool? IsClientOutOfDate { get; }

        string ClientOutOfDateDetailsUrl { get; }

        /// <summary>The paid plan's name; null on the free plan.</summary>
        string UserSubscriptionTitle { get; }

        SubscriptionService SubscriptionService { get; }

        /// <summary>Asks the store again whether the subscription has expired.</summary>
        Task UpdateIsExpired(CancellationToken cancellationToken);

        /// <summary>The storage used and allowed, in kilobytes.</summary>
        Task<UserSizeResponse> GetUserSizeAsync(TimeSpan maxAge, CancellationToken cancellationToken);
    }

    /// <summary>The plans the store sells.</summary>
    public class SubscriptionService
    {
        /// <summary>The price of the basic plan as shown to the user; null when the store has not told it.</summary>
        public string BasicPlanPrice { get; set; }
    }

    /// <summary>Keeps the open tree's file in step with its document in the store.</summary>
    public interface IFileSyncSmkCloudService
    {
        /// <summary>A sync of the tree with this sync id finished.</summary>
        event Action<Guid> SyncFinished;

        bool HasConnectionError { get; set; }

        /// <summary>No sync starts until ResumeSync.</summary>
        void SuspendSync();

        void ResumeSync();

        /// <summary>Stops the sync that runs.</summary>
        Task Cancel();

        event EventHandler<bool> HasConnectionErrorChanged;

        /// <summary>Changes are sent to the store as they are made.</summary>
        bool AutoSyncEnabled { get; set; }

        event Action<bool> AutoSyncEnabledChanged;

        /// <summary>Works out again whether changes may be sent as they are made (signed in, connected, backed up).</summary>
        void UpdateAutoSyncEnabled();

        bool IsSyncing { get; }

        bool IsInitialServiceDataSyncing { get; }

        bool IsServiceDataSyncing { get; }

        bool IsMediaSyncing { get; }

        /// <summary>The tree file as the store records where it is.</summary>
        Uri LocalFileLocationURI { get; }

        /// <summary>Sends the tree's changes now (force: even when none are known).</summary>
        Task SyncNow(bool force);

        /// <summary>Stops retrying after a failed sync.</summary>
        void StopErrorTimer();

        event Action SyncStarted;

        /// <summary>Items done and items in all.</summary>
        event Action<(int, int)> SyncProgress;

        event Action<Exception> SyncFailed;

        /// <summary>The media no longer fit; true when no plan can give more room.</summary>
        event Action<bool?> SyncMediaSizeLimitChanged;

        event Action DocumentNotFound;

        /// <summary>The tree is to be uploaded again (true: its document is gone).</summary>
        event Action<bool> KeepCloudDialogShowing;
    }
}
