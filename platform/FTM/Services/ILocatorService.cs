namespace FTM.Services
{
    /// <summary>Where the online services are (the addresses the program builds its links from).</summary>
    public interface ILocatorService
    {
    }
}
