// Stand-in for the cloud backup store's client (a server): the service that uploads the open tree to the store.
using System;

namespace Sync.SMK
{
    public interface ISmkCloudTreeUploadService
    {
        /// <summary>An upload of the open tree runs now.</summary>
        bool IsUploading { get; }

        /// <summary>An upload is asked for and waits for its turn (the tree is busy).</summary>
        bool IsWaitingForUploading { get; }

        int CurrentProgressStep { get; }

        int CurrentProgressStepCount { get; }

        string CurrentProgressMessage { get; }

        event Action UploadStarted;

        event Action UploadStartWaitingChanged;

        /// <summary>Step done, steps, what is done now.</summary>
        event Action<int, int, string> UploadProgressChanged;

        /// <summary>The upload ended; true when the tree is in the store.</summary>
        event Action<bool> UploadFinished;

        event Action<Exception> UploadFailed;

        /// <summary>Stops the upload that runs; the store keeps the tree as it was before it.</summary>
        void CancelUploading();

        /// <summary>Stops the upload that runs, for the reason given.</summary>
        System.Threading.Tasks.Task Cancel(CancellationReason reason = CancellationReason.None);

        FTM.Shared.TreeVault.ArgsEvent.IUploadProgressReporter ProgressUpload { get; }
    }
}
