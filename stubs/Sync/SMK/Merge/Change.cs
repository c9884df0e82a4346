// Stand-in for the cloud backup store's client (a server): a change of the online tree that a merge with a cloud document sends on.
namespace Sync.SMK.Merge
{
    public class Change
    {
    }
}
