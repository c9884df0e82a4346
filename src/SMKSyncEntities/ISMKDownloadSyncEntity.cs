/*
 * Declares a disposable download-side sync contract. It pairs step-progress reporting (a step
 * count, the current index, a description and two ProgressInfo events) with cancellable tasks that
 * lock, download and update a document.
 */
using Sync.SMK.Merge;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace FTM.UI.PlanModule.SMKSyncEntities
{
    public interface ISMKDownloadSyncEntity : IDisposable
    {
        #region Progress

        int StepsCount { get; }
        int CurrentStep { get; }
        string StepDescription { get; }

        event EventHandler<ProgressInfo> CurrentStepChanged;
        event EventHandler<ProgressInfo> ClarificationExecutionProgress;

        #endregion

        #region Sync methods and actions

        Task LockDocument(CancellationToken cancelToken = default);
        Task DownloadDocument(string pathToFile, CancellationToken cancelToken = default);
        /// <summary>
        /// Returns void, unlike its neighbours, so callers cannot await or cancel the work it
        /// starts.
        /// </summary>
        void InitiateDefferedMediaDownloading();
        Task SendChanges(List<Change> ancestryChanges, CancellationToken cancelToken = default);

        #endregion
    }
}
