// Stand-in for the online tree service's client: the namespace of its helpers, which the module imports
// (AncestrySearchEngine) before any of them is called.
namespace WebServiceProxies.Utils
{
    internal static class WebServiceProxiesUtils
    {
    }
}
