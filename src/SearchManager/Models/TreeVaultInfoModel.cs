using System;
using System.Windows.Media;
using FTM.Services;
using FTM.UI.PlanModule.SearchManager.Interfaces;

namespace FTM.UI.PlanModule.SearchManager.Models
{
    /// <summary>
    /// Summary of a tree backed up in the cloud store, filled by BackupsSearchEngine.
    /// </summary>
    public class TreeVaultInfoModel : ITreeVaultTreeInfoModel
    {
        public DateTime DateModification { get; set; }
        public DateTime DateCreation { get; set; }
        public uint MediaCount { get; set; }
        public uint PeopleCount { get; set; }
        public string PersonHome { get; set; }
        public SexType HomePersonSex { get; set; }
        public string TreeName { get; set; }
        public TreeLocation TreeLocation { get; set; } = TreeLocation.TreeVault;
        public bool IsIconLoaded { get; set; }
        public ImageSource Icon { get; set; }

        public string DocumentId { get; set; }
        public string IconBase64 { get; set; }
        public long Size { get; set; }
        public string LastMachine { get; set; }
        public string LastFileLocationUri { get; set; }
    }
}
