// Stand-in for the cloud backup store's client (a server): the service that uploads the open tree to the store.
namespace Sync.SMK
{
    public interface ISmkCloudTreeUploadService
    {
        /// <summary>An upload of the open tree runs now.</summary>
        bool IsUploading { get; }

        /// <summary>Stops the upload that runs; the store keeps the tree as it was before it.</summary>
        void CancelUploading();
    }
}
