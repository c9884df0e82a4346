/*
 * Keeps one download service per document id, each made through CreateDownloadService. It turns
 * each service's start and finish into DownloadStarted and DownloadFinished events that carry the
 * document id. A later download of the same document replaces the earlier entry, so lookups give
 * the newest. Every read or write of the dictionary happens under a lock on it, so queries and
 * cancels may come from different threads. Entries stay until DropAllDownloads clears them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Shared;
using Sync.SMK.Services.Common;

namespace Sync.SMK.Services
{
    /// <summary>The downloads of cloud documents, one a document, that the program's views follow.</summary>
    public interface ITreeDownloadAggregatorService
    {
        /// <summary>A download of the document (its id) started or finished.</summary>
        event EventHandler<EventArgs<string>> DownloadStarted;

        event EventHandler<EventArgs<string>> DownloadFinished;

        /// <summary>
        /// True while any remembered download still runs; finished downloads that are still
        /// remembered do not count.
        /// </summary>
        bool HasAnyDownloads { get; }

        ITreeDownloadService CreateDownloadService(IDocumentCloudService document, string treeFile, string mediaFolder, IDownloadProgress progress, bool withMedias);

        /// <summary>The last download of the document; null when there was none.</summary>
        ITreeDownloadService GetDownloadingDocument(string documentId);

        /// <summary>
        /// True only when the document's last download exists and is still running; a finished one
        /// gives false.
        /// </summary>
        bool IsDownloadingDocument(string documentId);

        /// <summary>Cancels the downloads that run.</summary>
        void CancelAllDownloads();

        /// <summary>Cancels the downloads and forgets them.</summary>
        void DropAllDownloads();
    }

    public class TreeDownloadAggregatorService : ITreeDownloadAggregatorService
    {
        /// <summary>
        /// Maps each document id to its newest download service, and is also the lock object for
        /// every access.
        /// </summary>
        private readonly Dictionary<string, ITreeDownloadService> _downloads = new Dictionary<string, ITreeDownloadService>();

        public event EventHandler<EventArgs<string>> DownloadStarted;

        public event EventHandler<EventArgs<string>> DownloadFinished;

        public bool HasAnyDownloads
        {
            get
            {
                lock (_downloads)
                    return _downloads.Values.Any(d => d.IsDownloading);
            }
        }

        public ITreeDownloadService CreateDownloadService(IDocumentCloudService document, string treeFile, string mediaFolder, IDownloadProgress progress, bool withMedias)
        {
            var service = new TreeDownloadService(document.DocumentId, treeFile, mediaFolder, progress, withMedias);
            // Each service gets its own watcher bound to the document id, so the raised events
            // name the document without asking the sender.
            service.AttachDownloadEventHandlers(new Watcher(this, document.DocumentId));
            lock (_downloads)
                _downloads[document.DocumentId] = service;
            return service;
        }

        public ITreeDownloadService GetDownloadingDocument(string documentId)
        {
            lock (_downloads)
                return documentId != null && _downloads.TryGetValue(documentId, out var service) ? service : null;
        }

        public bool IsDownloadingDocument(string documentId) => GetDownloadingDocument(documentId)?.IsDownloading == true;

        public void CancelAllDownloads()
        {
            lock (_downloads)
                foreach (var service in _downloads.Values)
                    service.Cancel();
        }

        public void DropAllDownloads()
        {
            // Cancels first, so the dropped services do not keep running after they leave the
            // dictionary.
            CancelAllDownloads();
            lock (_downloads)
                _downloads.Clear();
        }

        /// <summary>Tells the aggregator's listeners when a download starts and ends.</summary>
        private class Watcher : IProgressExtender
        {
            private readonly TreeDownloadAggregatorService _owner;
            private readonly string _documentId;

            public Watcher(TreeDownloadAggregatorService owner, string documentId)
            {
                _owner = owner;
                _documentId = documentId;
            }

            /// <summary>
            /// Progress callbacks are ignored; only the start and the finish are passed on.
            /// </summary>
            public void OnDownloadStarted(long totalSteps)
            {
            }

            public void DownloadService_DownloadStarted(ITreeDownloadService sender)
            {
                // Raised synchronously on whichever thread the service reports from, with the
                // aggregator as the sender.
                _owner.DownloadStarted?.Invoke(_owner, new EventArgs<string>(_documentId));
            }

            public void DownloadService_DownloadProgressChanged(ITreeDownloadService sender, long current, long total, string description)
            {
            }

            public void DownloadService_DownloadFinished(ITreeDownloadService sender, TreeVaultDownloadArgs args)
            {
                // The finish args are not looked at: listeners get only the document id.
                _owner.DownloadFinished?.Invoke(_owner, new EventArgs<string>(_documentId));
            }
        }
    }
}
