using FTM.UI.PlanModule.SearchManager.Interfaces;

namespace FTM.UI.PlanModule.SearchManager.Models
{
    /// <summary>
    /// Summary of a tree backed up in the cloud store, filled by BackupsSearchEngine.
    /// </summary>
    public class TreeVaultInfoModel : TreeInfoModelBase, ITreeVaultTreeInfoModel
    {
        public TreeVaultInfoModel()
            : base(TreeLocation.TreeVault)
        {
        }

        public string DocumentId { get; set; }
        public string IconBase64 { get; set; }
        public long Size { get; set; }
        public string LastMachine { get; set; }
        public string LastFileLocationUri { get; set; }
    }
}
