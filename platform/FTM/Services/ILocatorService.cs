using System;

namespace FTM.Services
{
    /// <summary>Where the online services are (the addresses the program builds its links from).</summary>
    public interface ILocatorService
    {
        /// <summary>The address of the place; data (a tree ID as BitConverter bytes) names the tree where the place is one tree's.</summary>
        Endpoint GetEndpoint(Location location, byte[] data = null);

        /// <summary>Looks the address up off the caller's thread, then calls done with whether it was found and the address.</summary>
        void GetEndpoint(Location location, byte[] data, Action<bool, string> done);
    }

    /// <summary>The places of the online service the program links to.</summary>
    public enum Location
    {
        TreeService,
        Tree,
        TreeForPrint,
        TreeInvite,
        TreePrivacy,
        LearnMoreSync,
        AncestryDashboard
    }

    /// <summary>An address of the online service.</summary>
    public class Endpoint
    {
        public Endpoint(string location)
        {
            Location = location;
        }

        public string Location { get; }
    }

    /// <summary>
    /// Builds the online service's addresses from its base address, which the FTM_ONLINE_URL
    /// environment variable names (this machine when unset).
    /// </summary>
    public class LocatorService : ILocatorService
    {
        public static string BaseAddress
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("FTM_ONLINE_URL");
                return (string.IsNullOrEmpty(url) ? "http://localhost:8080/" : url).TrimEnd('/') + "/";
            }
        }

        public Endpoint GetEndpoint(Location location, byte[] data = null)
        {
            string tree = data != null && data.Length >= 8 ? BitConverter.ToInt64(data, 0).ToString() : null;
            switch (location)
            {
                case Location.TreeService:
                    return new Endpoint(BaseAddress + "api/trees");
                case Location.Tree:
                    return new Endpoint(BaseAddress + "tree/" + tree);
                case Location.TreeForPrint:
                    return new Endpoint(BaseAddress + "tree/" + tree + "/print");
                case Location.TreeInvite:
                    return new Endpoint(BaseAddress + "tree/" + tree + "/invite");
                case Location.TreePrivacy:
                    return new Endpoint(BaseAddress + "tree/" + tree + "/privacy");
                case Location.LearnMoreSync:
                    return new Endpoint(BaseAddress + "help/sync");
                case Location.AncestryDashboard:
                    return new Endpoint(WebServiceProxies.DashboardPage.Url + (data == null ? string.Empty : System.Text.Encoding.UTF8.GetString(data)));
                default:
                    return new Endpoint(BaseAddress + "dashboard");
            }
        }

        public void GetEndpoint(Location location, byte[] data, Action<bool, string> done)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                string address = null;
                try
                {
                    address = GetEndpoint(location, data).Location;
                }
                catch (Exception)
                {
                }
                done(address != null, address);
            });
        }
    }
}
