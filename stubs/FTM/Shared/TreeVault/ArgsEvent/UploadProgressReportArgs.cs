// Stand-in for the cloud backup store's client (a server): how far the upload of a tree is, as it reports it.
using System;

namespace FTM.Shared.TreeVault.ArgsEvent
{
    public enum ProgressState
    {
        Start,
        Counting,
        Verifying,
        Deleting,
        Uploading,
        LastStep
    }

    public enum ProgressAction
    {
        Upload,
        UploadingTree,
        UploadingFsId,
        UploadingMediaFile,
        DownloadingTree
    }

    public class UploadProgressReportArgs : EventArgs
    {
        public ProgressState State { get; set; }

        public ProgressAction UploadAction { get; set; }

        public int Percent { get; set; }
    }

    /// <summary>Tells the upload's progress.</summary>
    public interface IUploadProgressReporter
    {
        event EventHandler<UploadProgressReportArgs> ReportProgress;
    }
}
