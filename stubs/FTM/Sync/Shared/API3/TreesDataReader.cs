// Replaces: the online tree service client's tree readers (a server's client); they read from the stand-in store.
using System.Collections.Generic;
using Sync.ATM3.JSON;
using WebServiceProxies.API3.ServiceProvider;

namespace FTM.Sync.Shared.API3
{
    /// <summary>Reads an online tree whole.</summary>
    public interface ITreesDataReader
    {
        /// <summary>The tree, or null when it cannot be read.</summary>
        API3DownloadTreeResponse Read();
    }

    /// <summary>Picks the reader for an online tree.</summary>
    public static class DataReaderCreator
    {
        public static ITreesDataReader Create(long treeId)
        {
            return new AP3TreesDataReader(treeId);
        }
    }

    /// <summary>Reads an online tree through the whole-tree download, noting the links to missing citations, sources and repositories.</summary>
    public class AP3TreesDataReader : ITreesDataReader
    {
        private readonly long _treeId;
        private List<string> _failedCitations;
        private List<string> _failedSources;
        private List<string> _failedRepositories;

        public AP3TreesDataReader(long treeId)
        {
            _treeId = treeId;
        }

        /// <summary>The lists the failed links go to (null: not noted).</summary>
        public void SetFailedItems(List<string> failedCitations, List<string> failedSources, List<string> failedRepositories)
        {
            _failedCitations = failedCitations;
            _failedSources = failedSources;
            _failedRepositories = failedRepositories;
        }

        public API3DownloadTreeResponse Read()
        {
            var provider = new DownloadFullTreeServiceProvider(_treeId);
            var response = provider.SendRequest();
            _failedCitations?.AddRange(provider.FailedCitationsLinks);
            _failedSources?.AddRange(provider.FailedSourcesLinks);
            _failedRepositories?.AddRange(provider.FailedRepositoryLinks);
            return response;
        }
    }
}
