// Stand-in for the cloud backup store's client (a server): what changed a document of the store.
namespace Sync.SMK.CloudServices
{
    public enum CloudDocumentOperation
    {
        Upload,
        Delete
    }
}
