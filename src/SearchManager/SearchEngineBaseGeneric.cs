using System.Collections.Generic;
using System.Threading;
using FTM.UI.PlanModule.SearchManager.Interfaces;

namespace FTM.UI.PlanModule.SearchManager
{
    /// <summary>
    /// A source of trees (online trees, cloud backups): lists them, names each, and turns each into
    /// the summary model the tree lists show.
    /// </summary>
    abstract class SearchEngineBaseGeneric<T>
    {
        protected abstract IEnumerable<T> GetTrees(CancellationToken cancellationToken);

        protected abstract string GetTreeName(T treeInfo);

        protected abstract ITreeInfoModelBase MakeDtoModel(T treeInfo, CancellationToken cancellationToken);
    }
}
