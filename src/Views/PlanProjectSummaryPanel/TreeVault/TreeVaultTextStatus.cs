/*
 * Lists the status texts a vault panel can show; NotLoggedIn is 0 and thus the default. The other
 * members number upward in declaration order, so inserting a member shifts every later value.
 */
namespace FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.TreeVault
{
    public enum TreeVaultTextStatus
    {
        NotLoggedIn,
        NotCopied,
        Copying,
        InitialUploadWaiting,
        Updated,
        CopyingChanges,
        UploadingMedia,
        UploadingServiceData,
        Failure,
        IncrementalUpdateFailedFirstTime,
        IncrementalUpdateFailedSecondTime,
        NoConnection,
        ToBeUpdated,
        Autodetect,
        OriginalTreeNotFound,
        ConnectingToTreeVault,
        SubscriptionExpired,
        NoSubscription,
        ServerMaintenance,
        ClientOutOfDate,
        MediaToBeUpdated,
    }
}
