/*
 * Handles the file side of importing into a new tree: browsing for a source, choosing a
 * destination that does not clash and running the import through the presenter. Browsing does not
 * keep .ftm/.ftmm or .ftmb/.ftmd files for import; it has the presenter open or restore them and
 * tells the caller to clear its fields. Import builds the destination either from a cleaned
 * user-supplied name, confirming and deleting an existing file first, or from the source's name
 * via the next free file name. It then creates the folder, imports unlinked and reports errors in
 * message boxes.
 */
using System;
using System.IO;
using System.Windows;

using FTM.Shared;
using FTM.UI.Common;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.ImportFilePanel
{
    internal class ImportFilePanelController : IImportFilePanelController
    {
        private readonly IInternalPlanNewProjectPanel _presenter;
        private readonly IOpenFileDialog _browseDialog;
        private readonly IMessageBoxFactory _msgBoxFactory;

        public ImportFilePanelController(IInternalPlanNewProjectPanel presenter, IOpenFileDialog browseDialog, IMessageBoxFactory msgBoxFactory)
        {
            _presenter = presenter;
            _browseDialog = browseDialog;
            _msgBoxFactory = msgBoxFactory;
        }

        /// <summary>
        /// Expects a non-null path, since its length is read. Returns the chosen file (null if
        /// cancelled) and whether it was opened or restored rather than left for import. Extensions
        /// are lower-cased first, so "Tree.FTM" is opened.
        /// </summary>
        public (string newFileToImport, bool shouldClear) BrowseForFile(string path2ImportingFile)
        {
            // Only an existing file seeds the dialog's name and folder; otherwise the dialog keeps
            // whatever it held from its last use.
            if (path2ImportingFile.Length > 0 && File.Exists(path2ImportingFile))
            {
                FileInfo fi = new FileInfo(path2ImportingFile);
                _browseDialog.FileName = fi.Name;
                _browseDialog.InitialDirectory = fi.DirectoryName;
            }

            string newFileToImport = null;
            bool shouldClear = false;
            if (_browseDialog.ShowDialog())
            {
                newFileToImport = _browseDialog.FileName;
                string ext = Path.GetExtension(newFileToImport)?.ToLower();
                if (!string.IsNullOrEmpty(ext) && (ext == ".ftm" || ext == ".ftmm"))
                {
                    _presenter.DoOpenFtmFile(newFileToImport);
                    shouldClear = true;
                }
                else if (!string.IsNullOrEmpty(ext) && (ext == ".ftmb" || ext == ".ftmd"))
                {
                    _presenter.DoRestoreFtmBackupFile(newFileToImport);
                    shouldClear = true;
                }
            }

            return (newFileToImport, shouldClear);
        }

        /// <summary>
        /// Combines the source's base name, the project extension and "-" as separator, and lets
        /// Utils pick the next free name in the destination folder.
        /// </summary>
        public string GetDestinationPath(string path2ImportingFile, string destinationTreePath)
        {
            string fileName = Utils.FindNextAvailableFileName(destinationTreePath, Utils.FileNameWithoutExtension(path2ImportingFile),
                "." + Settings.Default.ProjectExtension, "-");
            return fileName;
        }

        /// <summary>
        /// Returns the destination path of the import. It returns null when an input is blank, the
        /// user declines to overwrite, the existing file is still present after deletion, or the
        /// presenter reports the import failed. A blank destination name falls back to
        /// GetDestinationPath.
        /// </summary>
        public string Import(bool useInMemoryDatabase, string path2ImportingFile, string destinationTreePath, string destTreeNameWithoutExtention)
        {
            // if either are empty then return
            if (string.IsNullOrWhiteSpace(path2ImportingFile) || string.IsNullOrWhiteSpace(destinationTreePath))
            {
                return null;
            }

            string destTreeFullPath = null;
            // only in the case where there is filename (such as when importing with user provided destination name) then need to create a full file path.
            if (!string.IsNullOrWhiteSpace(destTreeNameWithoutExtention))
            {
                // escape the file name
                string extraCleanReplacements;

                // replace the user supplied name with a nonmalicious one.
                string escapedUserFileNameWithoutExtension = Utils.CleanFileName2(destTreeNameWithoutExtention, 100, out extraCleanReplacements, true);
                // combine the path of destination and the file name that we found
                string nonclashingFilePath = Path.Combine(destinationTreePath, escapedUserFileNameWithoutExtension + "." + Settings.Default.ProjectExtension);
                // file already exists? then ask user if she wants to overwrite.
                if (File.Exists(nonclashingFilePath))
                {
                    // The warning quotes the name as typed, not the cleaned name actually used for
                    // the path.
                    if (_msgBoxFactory.Show(string.Format(GlobalStrings.PlanTreeExistsWarningFormat, destTreeNameWithoutExtention), GlobalStrings.PlanTreeExistsCaption,
                        MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK)
                    {

                        // The existence check below lets the path be used only if the file is gone
                        // when this call returns.
                        _presenter.DoDeleteFtmFile(nonclashingFilePath);
                        
                        if (!File.Exists(nonclashingFilePath))
                        {
                            destTreeFullPath = nonclashingFilePath;
                        }
                    }
                }
                else
                {
                    destTreeFullPath = nonclashingFilePath;
                }
            }
            else
            {
                destTreeFullPath = GetDestinationPath(path2ImportingFile, destinationTreePath);
            }
            
            // proceed if the destination tree file has got a path.
            if (!string.IsNullOrWhiteSpace(destTreeFullPath))
            {
                try
                {
                    // Creates the destination folder when missing. A DirectoryNotFoundException
                    // from here or from the import gets its own message.
                    Utils.CheckIfPathForFileExists(destTreeFullPath, createIfDirNotExists: true);
                    // The import is always unlinked, and a false result clears the returned path.
                    if (!_presenter.ImportFile(path2ImportingFile, destTreeFullPath, useInMemoryDatabase, LinkedUnlinkedAction.Unlinked,
                        null))
                    {
                        destTreeFullPath = null;
                    }
                }
                catch (DirectoryNotFoundException)
                {
                    _msgBoxFactory.Show(GlobalStrings.CannotAccessDefaultProjectDestination,
                        GlobalStrings.CannotCreateTree, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                catch (Exception ex)
                {
                    // IO and access errors show the file-exists message; any other exception shows
                    // its own text.
                    if (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        _msgBoxFactory.Show(GlobalStrings.PlanImportError_FileAreadyExist,
                            GlobalStrings.PlanImportError, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else
                    {
                        _msgBoxFactory.Show(ex.Message, GlobalStrings.PlanImportError,
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }

            return destTreeFullPath;
        }
    }
}
