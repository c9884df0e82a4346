namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.ImportFilePanel
{
    /// <summary>
    /// The controller to handle the importing of gedcom files to ftm
    /// </summary>
    interface IImportFilePanelController
    {
        /// <summary>
        /// Get the string of the path of the file to export
        /// </summary>
        /// <param name="path2ImportingFile">The path to the file being imported</param>
        /// <param name="destinationTreePath">What the default path should be</param>
        /// <returns>The path for the ftm file to be created from the imported file. If the current file has been saved with another file name, return saveFileDialog.FileName</returns>
        string GetDestinationPath(string path2ImportingFile, string destinationTreePath);
        /// <summary>
        /// Browse and get the path to a file which will be imported from
        /// </summary>
        /// <param name="path2ImportingFile">The path to the file being imported</param>
        /// <returns>The path of whatever the user chose. (If the user cancels - the path is empty string)</returns>
        (string newFileToImport, bool shouldClear) BrowseForFile(string path2ImportingFile);
        /// <summary>
        /// Import a gedcom file to ftm
        /// </summary>
        /// <param name="path2ImportingFile">The path to the file being imported</param>
        /// <param name="destinationTreePath">What the default path should be</param>
        string Import(bool useInMemoryDatabase, string path2ImportingFile, string destinationTreePath, string destinationTreeName);
    }
}
