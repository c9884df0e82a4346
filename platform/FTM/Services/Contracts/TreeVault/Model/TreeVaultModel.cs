namespace FTM.Services.Contracts.TreeVault.Model
{
    // The cloud backup contracts' namespace; the module's files import it before any of its types are written.
    internal static class TreeVaultModel
    {
    }
}
