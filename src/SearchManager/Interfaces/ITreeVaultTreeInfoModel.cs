/*
 * Extends the shared tree model with a document id, icon data and size, plus a settable last
 * machine and last file location.
 */
namespace FTM.UI.PlanModule.SearchManager.Interfaces
{
    /// <summary>
    /// Represents a tree from TreeVault
    /// </summary>
    public interface ITreeVaultTreeInfoModel : ITreeInfoModelBase
    {
        string DocumentId { get; }
        string IconBase64 { get; }
        long Size { get; }
        string LastMachine { get; set; }
        string LastFileLocationUri { get; set; }
    }
}
