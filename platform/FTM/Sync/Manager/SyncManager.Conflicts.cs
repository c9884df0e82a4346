using System;
using System.Collections.Generic;
using System.Linq;

namespace FTM.Sync.Manager
{
    /// <summary>The sync manager's part in pairing records new on both sides and in resolving conflicts: the mappings by kind.</summary>
    public partial class SyncManager
    {
        public string GetPersonAmtId(string ftmId) => GetAmtId("Person", Local(ftmId));

        /// <summary>The local media ID of an online one (null when it is not mapped).</summary>
        public string GetMediaFtmId(string amtId)
        {
            int id = string.IsNullOrEmpty(amtId) ? 0 : GetFtmId("Media", amtId);
            return id == 0 ? null : id.ToString();
        }

        /// <summary>Whether the local source of that ID is the online one of that ID.</summary>
        public bool IsSourceEqualById(string ftmId, string amtId) => !string.IsNullOrEmpty(amtId) && GetAmtId("Source", Local(ftmId)) == amtId;

        /// <summary>Maps paired repositories (local ID to online ID); the times are those of the pairing.</summary>
        public void ImportRepositoryMapping(Dictionary<string, string> map, DateTime created, DateTime modified) => Import("Repository", map);

        public void ImportSourceMapping(Dictionary<string, string> map, DateTime created, DateTime modified) => Import("Source", map);

        public void ImportPersonAndFactMapping(Dictionary<string, string> personMap, Dictionary<string, string> factMap, DateTime created, DateTime modified)
        {
            Import("Person", personMap);
            Import("Fact", factMap);
        }

        public void ImportCitationsMapping(Dictionary<string, string> personMap, Dictionary<string, string> citationMap, DateTime created, DateTime modified)
        {
            Import("Person", personMap);
            Import("Citation", citationMap);
        }

        private void Import(string kind, Dictionary<string, string> map)
        {
            if (map != null && map.Count > 0)
                ImportMappingsBulk(map.Where(m => Local(m.Key) != 0).Select(m => Tuple.Create(kind, Local(m.Key), m.Value)).ToList());
        }

        private static int Local(string id) => int.TryParse(id?.Split(':').Last(), out int local) ? local : 0;
    }
}
