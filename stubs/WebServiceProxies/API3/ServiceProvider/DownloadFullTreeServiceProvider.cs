// Replaces: the online tree service's whole-tree download request (a server). It reads the tree
// from the stand-in store (OnlineTreeStore) and reports each part as it is read.
using System;
using System.Collections.Generic;
using System.Linq;
using Sync.ATM3.JSON;
using WebServiceProxies.API3.Exception;

namespace WebServiceProxies.API3.ServiceProvider
{
    /// <summary>Downloads one online tree whole.</summary>
    public class DownloadFullTreeServiceProvider
    {
        private readonly long _treeId;
        private volatile bool _cancelled;

        public DownloadFullTreeServiceProvider(long treeId)
        {
            _treeId = treeId;
        }

        /// <summary>The number of steps the download takes (one a kind of record).</summary>
        public event Action<int> OnChangeMaxStepsCount;
        public event Action<int> OnPersonsDonwload;
        public event Action<int> OnCitationsDownload;
        public event Action<int> OnSourcesDownload;
        public event Action<int> OnRepositoriesDownload;
        public event Action<int> OnMediaDownload;

        public bool HasErrors => DownloadException != null;
        public System.Exception DownloadException { get; private set; }

        /// <summary>Gids of citations, sources and repositories that are linked to but missing in the tree.</summary>
        public List<string> FailedCitationsLinks { get; } = new List<string>();
        public List<string> FailedSourcesLinks { get; } = new List<string>();
        public List<string> FailedRepositoryLinks { get; } = new List<string>();

        public void Cancel()
        {
            _cancelled = true;
        }

        public void InitializeResponseObjectsPool()
        {
        }

        public void ReleaseResponseObjectsPool()
        {
        }

        /// <summary>Reads the tree; null when cancelled or failed (DownloadException tells why).</summary>
        public API3DownloadTreeResponse SendRequest()
        {
            try
            {
                if (!FTMSecurity.IsLoggedIn)
                    throw new API3ResponseException("Not signed in to the online tree service.");
                var tree = OnlineTreeStore.GetTree(_treeId);
                if (tree == null)
                    throw new API3ResponseException("Tree " + _treeId + " not found.");

                OnChangeMaxStepsCount?.Invoke(5);
                var response = new API3DownloadTreeResponse
                {
                    TreeId = tree.TreeId,
                    TreeName = tree.Name,
                    RootPersonGid = tree.RootPersonGid,
                    FamiliesCollection = tree.Families,
                    MediaFolder = OnlineTreeStore.MediaFolder(tree.TreeId)
                };
                var steps = new (Action, Action<int>, Func<int>)[]
                {
                    (() => response.PersonsCollection = tree.Persons, OnPersonsDonwload, () => tree.Persons.Count),
                    (() => response.RepositoriesCollection = tree.Repositories, OnRepositoriesDownload, () => tree.Repositories.Count),
                    (() => response.SourcesCollection = tree.Sources, OnSourcesDownload, () => tree.Sources.Count),
                    (() => response.CitationsCollection = tree.Citations, OnCitationsDownload, () => tree.Citations.Count),
                    (() => response.MediaCollection = tree.Media, OnMediaDownload, () => tree.Media.Count)
                };
                foreach (var (read, report, count) in steps)
                {
                    if (_cancelled)
                        return null;
                    read();
                    report?.Invoke(count());
                }

                var repositories = new HashSet<string>(tree.Repositories.Select(r => r.Gid));
                var sources = new HashSet<string>(tree.Sources.Select(s => s.Gid));
                var citations = new HashSet<string>(tree.Citations.Select(c => c.Gid));
                FailedRepositoryLinks.AddRange(tree.Sources.Where(s => s.RepositoryGid != null && !repositories.Contains(s.RepositoryGid)).Select(s => s.RepositoryGid));
                FailedSourcesLinks.AddRange(tree.Citations.Where(c => !sources.Contains(c.SourceGid)).Select(c => c.SourceGid));
                FailedCitationsLinks.AddRange(tree.Persons.SelectMany(p => p.Facts).Concat(tree.Families.SelectMany(f => f.Facts))
                    .SelectMany(f => f.CitationGids).Where(g => !citations.Contains(g)));
                return response;
            }
            catch (System.Exception ex)
            {
                DownloadException = ex;
                return null;
            }
        }
    }
}
