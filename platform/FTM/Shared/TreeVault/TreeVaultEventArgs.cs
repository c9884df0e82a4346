using System;

namespace FTM.Shared.TreeVault
{
    /// <summary>Asks the cloud backup of the open tree to run (UpdateTreeVaultSync).</summary>
    public class TreeVaultEventArgs : EventArgs
    {
        /// <summary>The tree is to be uploaded as a whole (a first backup).</summary>
        public bool HasToBeUploaded { get; set; }
    }
}
