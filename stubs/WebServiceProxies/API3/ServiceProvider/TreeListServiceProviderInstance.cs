// Replaces: the online tree service's tree list request (a server). It lists the signed-in user's trees
// from the stand-in store (OnlineTreeStore).
using System;
using System.Collections.Generic;
using System.Linq;
using Sync.ATM3.JSON;

namespace WebServiceProxies.API3.ServiceProvider
{
    public class TreeListServiceProviderInstance
    {
        public static TreeListServiceProviderInstance Instance { get; } = new TreeListServiceProviderInstance();

        /// <summary>
        /// Up to maxCount trees of the signed-in user (with those shared with the user when
        /// includeShared), the newest first when sortBy is "Date", else by name; null when signed out
        /// or the service is unavailable.
        /// </summary>
        public TreeListResponse GetListTreeResponse(bool includeShared, string sortBy, int maxCount)
        {
            var credentials = FTMSecurity.GetCredentials();
            if (credentials == null || !OnlineTreeStore.IsAvailable)
                return null;
            string user = credentials.UserName.UserName;
            IEnumerable<OnlineTree> trees = OnlineTreeStore.ListTrees(user)
                .Where(t => includeShared || string.Equals(t.Owner, user, StringComparison.OrdinalIgnoreCase));
            trees = sortBy == "Date" ? trees.OrderByDescending(t => t.DateModified) : trees.OrderBy(t => t.Name);
            return new TreeListResponse
            {
                Container = new TreeListContainer
                {
                    Trees = trees.Take(maxCount).Select(t => new TreeListItem { Gid = t.TreeId + ":1030", Name = t.Name }).ToList()
                }
            };
        }
    }

    public class TreeListResponse
    {
        public TreeListContainer Container { get; set; }
    }

    public class TreeListContainer
    {
        public List<TreeListItem> Trees { get; set; }
    }

    /// <summary>A tree of the list: its global ID ("tree ID:namespace") and name.</summary>
    public class TreeListItem
    {
        public string Gid { get; set; }

        public string Name { get; set; }
    }
}
