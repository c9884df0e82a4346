/*
 * Declares file actions on a tree path: open, restore a backup, delete and import.
 */
using System.Diagnostics.CodeAnalysis;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel
{
    public interface IInternalPlanNewProjectPanel
    {
        void DoOpenFtmFile(string filePath);
        void DoRestoreFtmBackupFile(string filePath);
        void DoDeleteFtmFile(string filePath);
        /// <summary>
        /// The optional arguments default to no in-memory database, an Unlinked action and a null
        /// sync state.
        /// </summary>
        bool ImportFile(string fileToImport, string fileToSave, bool useMemoryDatabase = false, LinkedUnlinkedAction linkAction = LinkedUnlinkedAction.Unlinked, FTM.Shared.FtmSyncState syncState = null);
    }
}
