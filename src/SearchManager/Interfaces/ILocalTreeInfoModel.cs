/*
 * Extends the shared tree model with read-only facts about the local file: its size, group, path,
 * file version, link and vault flags, icon data and an error list.
 */
using System.Collections.Generic;

namespace FTM.UI.PlanModule.SearchManager.Interfaces
{
    /// <summary>
    /// Base interface representing a tree locally
    /// </summary>
    public interface ILocalTreeInfoModel : ITreeInfoModelBase
    {
        long Length { get; }
        LocalTreeGroup Group { get; }
        string FilePath { get; }
        bool FamilySearchLinked { get; }
        bool AncestryInSync { get; }
        bool TreeVaultOn { get; }
        /// <summary>
        /// Uses FTMFileVersion, where None (-1) marks a file whose version could not be read and
        /// Unsupported (-2) an import-only format.
        /// </summary>
        FTMFileVersion FtmVersion { get; }
        IList<string> Errors { get; }
        string IconBase64 { get; }
        string AncestryTreeName { get; }
        int AncestryTreeId { get; }
        string TreeVaultSyncID { get; }
        string VersionMergedToTreeVault { get; }
        bool PasswordProtected { get; }
    }
}
