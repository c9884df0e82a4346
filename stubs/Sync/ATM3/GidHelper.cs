// Replaces: the online tree service's global IDs ("id:kind:tree"; a tree's "tree:kind:tree", so its group is the tree ID).
namespace Sync.ATM3
{
    public static class GidHelper
    {
        public const int PersonType = 1030;
        public const int CitationType = 1040;
        public const int SourceType = 1050;
        public const int RepositoryType = 1060;
        public const int MediaType = 1070;
        public const int FactType = 1080;
        public const int TreeType = 1090;

        /// <summary>The group part of a global ID (what comes before the first colon); null for none.</summary>
        public static string GetGroup(string gid)
        {
            if (string.IsNullOrEmpty(gid))
                return null;
            int colon = gid.IndexOf(':');
            return colon < 0 ? gid : gid.Substring(0, colon);
        }

        public static string GenerateTreeGID(long treeId) => treeId + ":" + TreeType + ":" + treeId;

        public static Model.Gid GenerateMemberTreeGID(string treeGid) => new Model.Gid(treeGid);

        public static Model.Gid Create(string id, int type, long treeId) => new Model.Gid(id + ":" + type + ":" + treeId);
    }
}
