/*
 * Declares the upload-side counterpart, with the same step-progress members and events. Its
 * cancellable tasks create a database backup, create an empty cloud database, and upload the
 * backup while syncing tables for a given tree id.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace FTM.UI.PlanModule.SMKSyncEntities
{
    public interface ISMKUploadSyncEntity : IDisposable
    {
        #region Progress

        int StepsCount { get; }
        int CurrentStep { get; }
        string StepDescription { get; }

        event EventHandler<ProgressInfo> CurrentStepChanged;
        event EventHandler<ProgressInfo> ClarificationExecutionProgress;

        #endregion

        #region Sync methods and actions

        Task CreateDatabaseBackup(CancellationToken cancelToken = default);
        Task CreateEmptyDbOnCloud(CancellationToken cancelToken = default);
        Task UploadBackupAndSyncTables(long ancestryTreeId, CancellationToken cancelToken = default);

        #endregion
    }
}
