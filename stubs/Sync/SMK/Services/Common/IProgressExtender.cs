// Stand-in for the cloud backup store's client (a server): what a download tells its watchers beyond a plain progress.
namespace Sync.SMK.Services.Common
{
    /// <summary>A download's watcher: its start with the step count, and the events of the download it is attached to.</summary>
    public interface IProgressExtender
    {
        void OnDownloadStarted(long totalSteps);

        void DownloadService_DownloadStarted(ITreeDownloadService sender);

        void DownloadService_DownloadProgressChanged(ITreeDownloadService sender, long current, long total, string description);

        void DownloadService_DownloadFinished(ITreeDownloadService sender, TreeVaultDownloadArgs args);
    }
}
