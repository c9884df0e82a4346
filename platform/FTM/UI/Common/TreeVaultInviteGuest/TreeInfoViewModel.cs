using System;

namespace FTM.UI.Common.TreeVaultInviteGuest
{
    /// <summary>The open tree's cloud backup as its guests see it.</summary>
    public class TreeInfoViewModel
    {
        public string Name { get; set; }

        /// <summary>In UTC; MinValue when the tree has no backup.</summary>
        public DateTime Created { get; set; }

        /// <summary>The last backup, in UTC.</summary>
        public DateTime Modified { get; set; }
    }
}
