using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Data.DB;
using FTM.Shared;

namespace FTM.UI.PlanModule.Views.BackupFileView
{
    public class MediaBackupHelper
    {
        /*
            In the case of media file consolidation, the backup procedure needs to be customized for media.
            To be complete we can then move the target file, update the media file references accordingly and
            then(!) finally copy the original file to the backup destination and restore the os-path references.
             
        */

        private string _origFileBackup;
        private readonly string _fileName;
        private FileAttributes _origFileAttrib;
        private bool _mainFileBackuped;
        private System.Collections.Generic.IEnumerable<string> _cleanupFileList;

        public MediaBackupHelper(string fileName)
        {
            _fileName = fileName;
        }

        public bool PrepareMedia(IMediaConsolidator mediaConsolidator)
        {
            // Read before clearing, so RestoreMedia can put the original attributes back.
            _origFileAttrib = File.GetAttributes(_fileName);
            _origFileBackup = GetFreeName();
            try
            {
                // Clearing read-only lets the consolidator and the later overwrite in RestoreMedia
                // write the file.
                File.SetAttributes(_fileName, FileAttributes.Normal);
                File.Copy(_fileName, _origFileBackup);
                // Set only once the copy exists, so RestoreMedia never copies a missing backup
                // over the tree file.
                _mainFileBackuped = true;
                try
                {
                    mediaConsolidator.ConsolidateMedia(_fileName);
                }
                finally
                {
                    // Taken even when consolidation throws, so files already moved still get
                    // deleted.
                    _cleanupFileList = mediaConsolidator.MovedFileNames;
                }
                return true;
            }
            catch (IOException)
            {
                MessageBox.Show(GlobalStrings.BackupRemovableMediaError, GlobalStrings.Backup, MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                RestoreMedia();
                return false;
            }
        }

        /// <summary>
        /// The flag is reset and the list emptied, so a second call does nothing. If copying back
        /// fails, the backup copy stays in the temp directory.
        /// </summary>
        public void RestoreMedia()
        {
            try
            {
                if (_mainFileBackuped)
                {
                    File.Copy(_origFileBackup, _fileName, true);
                    File.SetAttributes(_fileName, _origFileAttrib);
                    File.Delete(_origFileBackup);
                    _mainFileBackuped = false;
                }
                if (_cleanupFileList == null) return;
                foreach (var file in _cleanupFileList)
                    try {File.Delete(file);}catch(Exception) {/* nothing we can do here, temp files will be cleaned up eventually*/}
                _cleanupFileList = Enumerable.Empty<string>();
            }
            catch(Exception) { /* nothing we can do here, temp files will be cleaned up eventually*/ }            
        }

        private string GetFreeName()
        {
            // For family.ftm this tries family.ftm.bkup in the temp directory, then
            // family.ftm.bkup1, family.ftm.bkup2, until a name is free.
            var fileName = Path.Combine(FileUtils.TempDirectory, Path.GetFileName(_fileName + ".bkup"));
            var addon = "";
            var cnt = 0;
            while (File.Exists(fileName + addon))
                addon = (++cnt).ToString();
            var result = fileName + addon;
            return result;
        }
    }
}
