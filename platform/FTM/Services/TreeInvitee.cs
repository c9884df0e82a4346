using System;

namespace FTM.Services
{
    /// <summary>What a user may do in an online tree (flags).</summary>
    [Flags]
    public enum TreeRights
    {
        None = 0,
        Read = 1,
        Contribute = 2,
        Editor = 4,
        Viewliving = 8,
        Owner = Read | Contribute | Editor | Viewliving
    }

    /// <summary>A user invited to an online tree.</summary>
    public class TreeInvitee
    {
        public string Email { get; set; }
        public string Nickname { get; set; }
        public DateTime RequestDate { get; set; }
        /// <summary>The invitee's TreeRights.</summary>
        public int Role { get; set; }
        /// <summary>"pending" until the invitation is accepted.</summary>
        public string Status { get; set; }
    }
}
