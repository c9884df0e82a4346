namespace MyFamily.Shared.Interfaces
{
    /// <summary>A record with web links (their name and address).</summary>
    public interface IWebLinkContainer
    {
        IObjectManager<int, IWebLink> WebLinks { get; }
    }

    public interface IWebLink
    {
        string Name { get; }

        string Url { get; }
    }
}
