// Stand-in for the cloud backup store's client (a server): a backed-up tree document as the store lists it.
namespace Sync.SMK.FTMCloud.Model
{
    public class DocumentGetResponse
    {
        /// <summary>Size of the tree's database in the store, in kilobytes.</summary>
        public long DBSize { get; set; }

        /// <summary>Size of the tree's media in the store, in kilobytes.</summary>
        public long MediaSize { get; set; }
    }
}
