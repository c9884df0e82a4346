// Replaces: the online service's user profile client; src imports its namespace without using any of its types, this keeps the namespace present.
namespace WebServiceProxies.ServiceProfile
{
    internal static class ServiceProfileNamespace
    {
    }
}
