// Replaces: the online service's answer to "which tree person is this DNA test linked to" (a server).
namespace WebServiceProxies.AncestryWebSite.Response
{
    public class GetTreeLinkDetailsResponse
    {
        /// <summary>The online tree's ID, as text.</summary>
        public string TreeId { get; set; }

        /// <summary>The online person's global ID.</summary>
        public string PersonId { get; set; }
    }
}
