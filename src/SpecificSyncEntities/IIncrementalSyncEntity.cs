/*
 * Declares an incremental sync contract on top of ISpecificSyncEntity. It adds progress events for
 * total and current steps, error events and a last-error getter, and pre- and post-sync hooks. It
 * also has cancel and abort calls and read-only outcome flags and results to read after a run.
 */
using System;
using System.Collections.Generic;
using FTM.Export;
using FTM.Shared;
using FTM.Sync.Data;
using FTM.Sync.Manager.SpecificSyncEntities;

namespace FTM.UI.PlanModule.SpecificSyncEntities
{
    public interface IIncrementalSyncEntity : ISpecificSyncEntity
    {
        /// <summary>
        /// The tuple fields are unnamed, so implementations and handlers must agree on the order of
        /// the two ints, the string and the bool.
        /// </summary>
        event EventHandler<Tuple<int, int, string, bool>> ClarificationExecutionProgress;
        
        event EventHandler<Exception> OnAuthorizeError;
        event EventHandler OnIncrementTotalProgress;
        event EventHandler<string> OnSetupCurrentProgressText;
        event EventHandler<Tuple<int, string>> OnIncrementCurrentProgress;
        event EventHandler OnSyncErrorOccured;

        Exception GetLasySyncManagerError();
        void SetPreAndPostSyncActions(Action beforeSync, Action afterSync);
        int TotalStepCount { get; }
        SyncErrorLevel ErrorLevel { get; set; }
        void AddInformationToSyncLogEntry(string message);
        void CancelImmediately();
        bool Success { get; }
        bool WasRestored { get; }
        bool ContainsAmtPeopleChanges { get; }
        bool SyncInformationMisMatch { get; }
        bool MappingsImportFailed { get; }
        bool MissingDataEncountered { get; }
        bool OnlineChangesHasBeenApplied { get; }
        Dictionary<int, FileProblem> MediaFilesErrors { get; }
        FtmSyncState SyncState { get; }
        string FtmFilePath { get; }
        Project OnlineChanges { get; }
        bool PastPointOfNoReturn { get; }
        void AbortSync();
    }
}
