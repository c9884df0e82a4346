namespace FTM.Services.Contracts
{
    // The service contracts' namespace; the module's files import it before any of its types are written.
    internal static class ServiceContracts
    {
    }
}
