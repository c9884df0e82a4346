namespace FTM.Shared.Interfaces
{
    /// <summary>The online hints (possible records) for the people of a linked tree.</summary>
    public interface IHintService
    {
    }
}
