using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FTM.UI.PlanModule.SearchManager.Interfaces;
using MyFamily.Shared.Extensions;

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

        /// <summary>
        /// The models of the trees that FindTrees finds, closest first.
        /// </summary>
        internal IEnumerable<ITreeInfoModelBase> Search(string text, CancellationToken cancellationToken)
        {
            return FindTrees(text, cancellationToken).Select(tree => MakeDtoModel(tree, cancellationToken));
        }

        /// <summary>
        /// The trees whose name holds the text, or is within a third of its length in edits of it
        /// (the whole name or one of its words), closest first; case is ignored.
        /// </summary>
        internal IEnumerable<T> FindTrees(string text, CancellationToken cancellationToken)
        {
            text = (text ?? string.Empty).Trim().ToLowerInvariant();
            var maxDistance = Math.Max(1, text.Length / 3);
            var hits = new List<Tuple<int, T>>();
            foreach (var tree in GetTrees(cancellationToken))
            {
                var name = (GetTreeName(tree) ?? string.Empty).ToLowerInvariant();
                var distance = name.Contains(text) ? 0 : name.Split(' ').Concat(new[] { name })
                    .Min(word => text.EditDistanceLevenshtein(word));
                if (distance <= maxDistance)
                {
                    hits.Add(Tuple.Create(distance, tree));
                }
            }

            return hits.OrderBy(hit => hit.Item1).Select(hit => hit.Item2);
        }
    }
}
