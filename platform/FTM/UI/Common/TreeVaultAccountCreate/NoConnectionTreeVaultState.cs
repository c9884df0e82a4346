namespace FTM.UI.Common.TreeVaultAccountCreate
{
    /// <summary>Why the cloud backup store cannot be reached.</summary>
    public enum NoConnectionTreeVaultState
    {
        NoConnection,
        ServerUnavailable
    }
}
