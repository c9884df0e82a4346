// Replaces: the online tree service's global IDs ("group:namespace[:...]", the group being the tree ID).
namespace Sync.ATM3
{
    public static class GidHelper
    {
        /// <summary>The group part of a global ID (what comes before the first colon); null for none.</summary>
        public static string GetGroup(string gid)
        {
            if (string.IsNullOrEmpty(gid))
                return null;
            int colon = gid.IndexOf(':');
            return colon < 0 ? gid : gid.Substring(0, colon);
        }
    }
}
