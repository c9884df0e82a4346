// Replaces: the online service's DNA requests (a server). The DNA tests of the signed-in user
// (FTMSecurity) are the records of "dna-<user>.json" in the online tree store's folder
// (OnlineTreeStore.Folder): [{ "Guid", "TreeId", "PersonId" }], each test linked to a person of an online tree.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WebServiceProxies.AncestryWebSite.Response;

namespace WebServiceProxies.SearchAsyncService.AncestryWeb
{
    public interface IAsyncServiceProxy
    {
        /// <summary>The signed-in user's DNA tests; null when signed out.</summary>
        Task<GetDnaKitsResponse> GetDnaKitsAsync(int timeout, CancellationToken token);

        /// <summary>The tree person the DNA test is linked to (empty IDs: none).</summary>
        Task<GetTreeLinkDetailsResponse> GetTreeLinkDetailsAsync(int timeout, string testGuid, CancellationToken token);
    }

    public class AsyncServiceProxy : IAsyncServiceProxy
    {
        public Task<GetDnaKitsResponse> GetDnaKitsAsync(int timeout, CancellationToken token)
        {
            return Task.Run(() =>
            {
                var kits = ReadKits();
                return kits == null ? null : new GetDnaKitsResponse { Data = new DnaKits { CompleteTests = kits.Select(k => new DnaTest { Guid = k.Guid }).ToList() } };
            }, token);
        }

        public Task<GetTreeLinkDetailsResponse> GetTreeLinkDetailsAsync(int timeout, string testGuid, CancellationToken token)
        {
            return Task.Run(() =>
            {
                var kit = ReadKits()?.FirstOrDefault(k => k.Guid == testGuid);
                return new GetTreeLinkDetailsResponse { TreeId = kit?.TreeId ?? string.Empty, PersonId = kit?.PersonId ?? string.Empty };
            }, token);
        }

        private static List<DnaKitRecord> ReadKits()
        {
            var credentials = FTMSecurity.GetCredentials();
            if (credentials == null)
                return null;
            string file = Path.Combine(OnlineTreeStore.Folder, "dna-" + credentials.UserName.UserName + ".json");
            return File.Exists(file) ? JsonConvert.DeserializeObject<List<DnaKitRecord>>(File.ReadAllText(file)) : new List<DnaKitRecord>();
        }

        private class DnaKitRecord
        {
            public string Guid { get; set; }
            public string TreeId { get; set; }
            public string PersonId { get; set; }
        }
    }

    public class GetDnaKitsResponse
    {
        public DnaKits Data { get; set; }
    }

    public class DnaKits
    {
        public List<DnaTest> CompleteTests { get; set; }
    }

    public class DnaTest
    {
        public string Guid { get; set; }
    }
}
