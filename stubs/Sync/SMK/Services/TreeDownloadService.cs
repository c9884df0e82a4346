// Stand-in for the cloud backup store's client (a server): the download of a document into files on this
// machine, with progress and cancel (the program's side that keeps one a document is
// platform/Sync/SMK/Services/TreeDownloadAggregatorService.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Sync.SMK.FTMCloud;
using Sync.SMK.Services.Common;

namespace Sync.SMK.Services
{
    /// <summary>Told how far a download is: (done, total, what).</summary>
    public interface IDownloadProgress : IProgress<(long, long, string)>
    {
    }

    public interface ITreeDownloadService
    {
        bool IsDownloading { get; }

        int CurrentProgressStep { get; }

        /// <summary>Copies the document's tree file (and its media when asked) to the files given; throws OperationCanceledException when cancelled, leaving nothing behind.</summary>
        Task DownloadAsync(bool overwrite);

        void Cancel();

        /// <summary>Tells the watcher of this download's start, progress and end.</summary>
        void AttachDownloadEventHandlers(IProgressExtender handler);

        void DetachDownloadEventHandlers(IProgressExtender handler);
    }

    /// <summary>Downloads one document of the store into files on this machine.</summary>
    public class TreeDownloadService : ITreeDownloadService
    {
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private readonly string _documentId, _treeFile, _mediaFolder;
        private readonly IDownloadProgress _progress;
        private readonly bool _withMedias;
        private readonly List<IProgressExtender> _handlers = new List<IProgressExtender>();

        public TreeDownloadService(string documentId, string treeFile, string mediaFolder, IDownloadProgress progress, bool withMedias)
        {
            _documentId = documentId;
            _treeFile = treeFile;
            _mediaFolder = mediaFolder;
            _progress = progress;
            _withMedias = withMedias;
        }

        public bool IsDownloading { get; private set; }

        public int CurrentProgressStep { get; private set; }

        public void Cancel() => _cancel.Cancel();

        public void AttachDownloadEventHandlers(IProgressExtender handler)
        {
            lock (_handlers)
                _handlers.Add(handler);
        }

        public void DetachDownloadEventHandlers(IProgressExtender handler)
        {
            lock (_handlers)
                _handlers.Remove(handler);
        }

        private void Tell(Action<IProgressExtender> action)
        {
            IProgressExtender[] handlers;
            lock (_handlers)
                handlers = _handlers.ToArray();
            foreach (var handler in handlers)
                action(handler);
        }

        public Task DownloadAsync(bool overwrite)
        {
            IsDownloading = true;
            return Task.Run(() =>
            {
                var document = new CloudSyncService.CloudDocument(_documentId);
                var stored = document.Read() ?? throw new FileNotFoundException("The cloud store has no document " + _documentId);
                string media = Path.Combine(document.FilesFolder, "media");
                var files = new List<(string From, string To)> { (Path.Combine(document.FilesFolder, stored.TreeFileName), _treeFile) };
                if (_withMedias && Directory.Exists(media))
                    files.AddRange(Directory.GetFiles(media, "*", SearchOption.AllDirectories)
                        .Select(f => (f, Path.Combine(_mediaFolder, f.Substring(media.Length).TrimStart('\\', '/')))));
                var written = new List<string>();
                var success = false;
                (_progress as IProgressExtender)?.OnDownloadStarted(files.Count);
                Tell(h => h.DownloadService_DownloadStarted(this));
                try
                {
                    foreach (var file in files)
                    {
                        _cancel.Token.ThrowIfCancellationRequested();
                        Directory.CreateDirectory(Path.GetDirectoryName(file.To));
                        File.Copy(file.From, file.To, overwrite);
                        written.Add(file.To);
                        CurrentProgressStep++;
                        _progress?.Report((CurrentProgressStep, files.Count, Path.GetFileName(file.To)));
                        Tell(h => h.DownloadService_DownloadProgressChanged(this, CurrentProgressStep, files.Count, Path.GetFileName(file.To)));
                    }
                    success = true;
                }
                catch (OperationCanceledException)
                {
                    written.ForEach(File.Delete);
                    throw;
                }
                finally
                {
                    IsDownloading = false;
                    Tell(h => h.DownloadService_DownloadFinished(this, new TreeVaultDownloadArgs { IsSuccessfull = success }));
                }
            });
        }
    }
}
