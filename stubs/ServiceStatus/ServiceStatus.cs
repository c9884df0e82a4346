// Stand-in for the online service's status page ("weather"), which tells whether sync may run now.
// Here the status is a text file on this machine: absent or empty, the service is up; otherwise its
// first line is the message that tells why sync is not available.
using System;
using System.IO;

namespace WebServiceProxies.ServiceStatus
{
    /// <summary>Reads the service status that the status file holds.</summary>
    public static class ServiceStatus
    {
        /// <summary>The status file: FTM_SERVICE_STATUS names it, else ServiceStatus.txt in the local application data folder.</summary>
        public static string StatusFile { get; set; } = Environment.GetEnvironmentVariable("FTM_SERVICE_STATUS")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FTM", "ServiceStatus.txt");

        public static Uri StatusUri => new Uri(Path.GetFullPath(StatusFile));

        /// <summary>True when sync may run; otherwise message says why.</summary>
        public static bool IsSyncAvailable(out string message)
        {
            message = File.Exists(StatusFile) ? File.ReadAllText(StatusFile).Trim() : string.Empty;
            if (message.Length == 0)
            {
                return true;
            }

            message = message.Split('\n')[0].Trim();
            return false;
        }
    }
}
