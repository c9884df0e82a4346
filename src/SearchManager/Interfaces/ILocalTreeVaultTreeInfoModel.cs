/*
 * Declares read-only vault sync identifiers: a sync id, a merged version and a pending job id.
 */
namespace FTM.UI.PlanModule.SearchManager.Interfaces
{
    public interface ILocalTreeVaultTreeInfoModel
    {
        string SyncId { get; }
        string VersionMergedToTreeVault { get; }
        string PendingJobId { get; }
    }
}
