// Stand-in for the cloud backup store's client (a server): a backed-up tree document as the store lists it.
using System;
using FTM.Sync.Model.SMK;

namespace Sync.SMK.FTMCloud.Model
{
    public class DocumentGetResponse
    {
        /// <summary>The document's id in the store.</summary>
        public string SyncId { get; set; }

        /// <summary>The tree's name.</summary>
        public string DocName { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModifyDate { get; set; }

        public int PersonsCount { get; set; }

        public int MediaCount { get; set; }

        public string HomePerson { get; set; }

        public Gender HomePersonSex { get; set; }

        /// <summary>The home person's picture, as base64.</summary>
        public string HomePersonPicture { get; set; }

        /// <summary>The machine and the folder the tree was last backed up from.</summary>
        public string LastMachine { get; set; }

        public string LastFileLocationURI { get; set; }

        /// <summary>Whether the tree file itself is in the store (not only its record).</summary>
        public bool DatabaseAlreadyUploaded { get; set; }

        /// <summary>Size of the tree's database in the store, in kilobytes.</summary>
        public long DBSize { get; set; }

        /// <summary>Size of the tree's media in the store, in kilobytes.</summary>
        public long MediaSize { get; set; }
    }
}
