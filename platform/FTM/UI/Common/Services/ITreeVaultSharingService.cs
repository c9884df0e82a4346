using System;

namespace FTM.UI.Common.Services
{
    /// <summary>The guests the open tree's cloud backup is shared with.</summary>
    public interface ITreeVaultSharingService
    {
        int GuestCount { get; }

        event EventHandler GuestCountChanged;

        /// <summary>The open tree's cloud backup (null when it has none).</summary>
        TreeVaultInviteGuest.TreeInfoViewModel TreeInfo { get; }

        /// <summary>Starts an e-mail that invites a guest to the open tree's backup.</summary>
        void SendInvitationEmail();

        /// <summary>Shows who the open tree's backup is shared with.</summary>
        void ShowInvitedPersonDetailsDlg();
    }
}
