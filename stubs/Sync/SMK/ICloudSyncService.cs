// Stand-in for the cloud backup store's client (a server): the account and the documents it keeps.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Sync.SMK.FTMCloud.Model;

namespace Sync.SMK
{
    public interface ICloudSyncService
    {
        /// <summary>Whether a user is signed in to the cloud store.</summary>
        bool IsLoggedIn { get; }

        IDocumentsCloudService Documents { get; }
    }

    public interface IDocumentsCloudService
    {
        /// <summary>The signed-in user's documents; a list read less than maxAge ago may be given again.</summary>
        Task<List<DocumentGetResponse>> GetListOfDocuments(TimeSpan maxAge, CancellationToken cancellationToken);
    }
}
