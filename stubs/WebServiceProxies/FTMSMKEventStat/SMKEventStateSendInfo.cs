// Replaces: the sync telemetry sender (a server). It records nothing anywhere.
namespace WebServiceProxies.FTMSMKEventStat
{
    /// <summary>Reports sync outcomes; this stand-in drops them.</summary>
    public static class SMKEventStateSendInfo
    {
        public enum ErrorType
        {
            NoError,
            NetworkProblemOnCriticalStep,
            NetworkProblemOnNonCriticalStep,
            OtherSyncError
        }

        public enum SyncOperation
        {
            Download
        }

        public static void SendInfoAboutSync(string version, string localization, ErrorType error, string details, SyncOperation operation, string ftmTreeId, string ancestryTreeId)
        {
        }
    }
}
