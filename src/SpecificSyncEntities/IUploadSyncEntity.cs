using System;
using FTM.Shared;
using FTM.Sync.Data;
using FTM.Sync.Manager.SpecificSyncEntities;

namespace FTM.UI.PlanModule.SpecificSyncEntities
{
    /// <summary>
    /// Interface used by an object which performs the process of an upload synchronization of a certain project.
    /// </summary>
    public interface IUploadSyncEntity : ISpecificSyncEntity
    {
        /// <summary>
        /// Contract for the first upload of a local project to a new online tree.
        /// </summary>
        string AcomTreeName { get; }
        Project  Project { get; }

        event EventHandler<Tuple<int, int, string, bool>> ClarificationExecutionProgress;
        /// <summary>
        /// Three events report step text, reset and progress value, so the UI can show one progress
        /// bar per step.
        /// </summary>
        event EventHandler<ProcessEventArgs> ChangeStepText;
        event EventHandler<ProcessEventArgs> ResetStepProgress;
        event EventHandler<ProcessEventArgs> NotifyStepValueChanged;
    }

    /// <summary>
    /// The different steps of the validate
    /// </summary>
    public enum IncrementalValidateState
    {
        Begin = 0,
        AddMediaToUpload,
        AddMediaToDownload,
        DeleteFtmMappings,
        ImportFtmChangesMappings,
        DeleteAmtMappings,
        ImportAmtChangesMappings,
        CompactDatabase,
        PullHints,
        PushHints,
        /// <summary>
        /// The final state, reached only after the hint pull and push stages.
        /// </summary>
        CompletedSuccess,
    }

}
