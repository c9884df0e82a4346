namespace FTM.UI.Common.TreeVaultAccountManagerDialog
{
    /// <summary>The page the cloud account window opens on.</summary>
    public enum TreeVaultManagerView
    {
        Login,
        Register,
        ManageAccount,
        ManageSub,
        AccessEdit,
        GuestList,
        FtmConnect,
        FtmAWalk
    }
}
