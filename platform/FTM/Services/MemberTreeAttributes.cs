using System;
using System.Collections.Generic;

namespace FTM.Services
{
    /// <summary>What the tree list shows of one of the user's online trees.</summary>
    public class MemberTreeAttributes
    {
        public long TreeId { get; set; }
        public string Name { get; set; }
        public string Owner { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateModified { get; set; }
        public bool IsPublic { get; set; }
        /// <summary>The number of users the tree is shared with.</summary>
        public int ShareCount { get; set; }
        public int PeopleCount { get; set; }
        public int MediaCount { get; set; }
        public string HomePerson { get; set; }
        public SexType HomePersonSex { get; set; }
        public Uri HomePersonThumbnailUri { get; set; }
        public string RootPersonGid { get; set; }
        /// <summary>The users the tree is shared with.</summary>
        public List<TreeInvitee> Invitees { get; set; }
    }
}
