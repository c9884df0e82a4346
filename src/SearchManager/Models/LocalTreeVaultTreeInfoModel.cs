using FTM.UI.PlanModule.SearchManager.Interfaces;

namespace FTM.UI.PlanModule.SearchManager.Models
{
    /// <summary>
    /// Backup link state read from a local tree's Versions table.
    /// </summary>
    public class LocalTreeVaultTreeInfoModel : ILocalTreeVaultTreeInfoModel
    {
        public string SyncId { get; set; }
        public string VersionMergedToTreeVault { get; set; }
        public string PendingJobId { get; set; }
    }
}
