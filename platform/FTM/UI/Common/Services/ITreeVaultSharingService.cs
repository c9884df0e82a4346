using System;

namespace FTM.UI.Common.Services
{
    /// <summary>The guests the open tree's cloud backup is shared with.</summary>
    public interface ITreeVaultSharingService
    {
        int GuestCount { get; }

        event EventHandler GuestCountChanged;
    }
}
