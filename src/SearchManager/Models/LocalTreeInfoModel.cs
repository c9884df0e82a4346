/*
 * Holds the summary of a tree file on this machine: its size, path, group, version, link and
 * backup state, and any errors. The constructor sets the location to TreeLocation.Local. Every
 * property is a plain settable value with no checks between them.
 */
using System.Collections.Generic;
using FTM.UI.PlanModule.SearchManager.Interfaces;

namespace FTM.UI.PlanModule.SearchManager.Models
{
    /// <summary>
    /// Summary of a tree file on this machine, filled by ProviderDB.
    /// </summary>
    public class LocalTreeInfoModel : TreeInfoModelBase, ILocalTreeInfoModel
    {
        public LocalTreeInfoModel()
            : base(TreeLocation.Local)
        {
        }

        public long Length { get; set; }
        public LocalTreeGroup Group { get; set; }
        public string FilePath { get; set; }
        public bool FamilySearchLinked { get; set; }
        public bool AncestryInSync { get; set; }
        public bool TreeVaultOn { get; set; }
        public FTMFileVersion FtmVersion { get; set; }
        /// <summary>
        /// Has no initial value, so it stays null until a caller assigns a list.
        /// </summary>
        public IList<string> Errors { get; set; }
        public string IconBase64 { get; set; }
        public string AncestryTreeName { get; set; }
        /// <summary>
        /// This is an int, while AncestryTreeInfoModel.TreeId is a long, so comparing the two needs
        /// a conversion.
        /// </summary>
        public int AncestryTreeId { get; set; }
        public string TreeVaultSyncID { get; set; }
        public string VersionMergedToTreeVault { get; set; }
        public bool PasswordProtected { get; set; }
    }
}
