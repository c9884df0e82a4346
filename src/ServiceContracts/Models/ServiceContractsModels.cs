namespace FTM.UI.PlanModule.ServiceContracts.Models
{
    // The module's service contract models' namespace; its files import it before any of its types are written.
    internal static class ServiceContractsModels
    {
    }
}
