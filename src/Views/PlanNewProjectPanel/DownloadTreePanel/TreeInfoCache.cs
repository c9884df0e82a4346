/*
 * Caches tree attribute objects by TreeId, shared through a lazily created Instance. A cached
 * object is handed back only while its DateModified equals the caller's. Otherwise the entry is
 * evicted and null is returned, so the caller has to get fresh data and store it with AddTreeInfo.
 */
using System;
using System.Collections.Concurrent;
using FTM.Services;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel
{
    /// <summary>
    /// Хранит информацию о деревьях.
    /// </summary>
    public sealed class TreeInfoCache
    {
        #region Singleton Implementation

        /// <summary>
        /// Конструктор
        /// </summary>
        public TreeInfoCache()
        {
        }

        /// <summary>
        /// The instance
        /// </summary>
        private static readonly Lazy<TreeInfoCache> _instance = new Lazy<TreeInfoCache>(() => new TreeInfoCache(), true);

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static TreeInfoCache Instance => _instance.Value;

        #endregion

        /// <summary>
        /// Keyed by TreeId. It is a concurrent dictionary, so lookups and updates can come from
        /// several threads.
        /// </summary>
        private readonly ConcurrentDictionary<long, MemberTreeAttributes> _cache = new ConcurrentDictionary<long, MemberTreeAttributes>();

        /// <summary>
        /// Example: tree 7 is cached with modification date D. A call for tree 7 with date D
        /// returns the cached object. A call with a later date removes the entry and returns null.
        /// The result is also null when the id was never cached.
        /// </summary>
        public MemberTreeAttributes GetTreeInfo(MemberTreeAttributes tree)
        {
            MemberTreeAttributes res = null;
            _cache.TryGetValue(tree.TreeId, out res);

            if (res!=null && res.DateModified == tree.DateModified)
                return res;
            else
            {
                _cache.TryRemove(tree.TreeId, out res);
                return null;
            }
        }

        /// <summary>
        /// Removes before adding, so the new object replaces an earlier one for the same id.
        /// </summary>
        public void AddTreeInfo(MemberTreeAttributes tree)
        {
            MemberTreeAttributes res = null;
            _cache.TryRemove(tree.TreeId, out res);
            _cache.TryAdd(tree.TreeId, tree);
        }
    }
}
