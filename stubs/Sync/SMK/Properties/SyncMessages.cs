// Stand-in for the cloud backup store's client (a server): the texts it reports its work with.
namespace Sync.SMK.Properties
{
    public static class SyncMessages
    {
        public static string SyncStarted => "Backing up your changes...";
    }
}
