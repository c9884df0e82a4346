using System;
using System.Windows;
using System.Windows.Input;
using System.IO;

using FTM.Shared;
using FTM.Shared.ViewModels;
using FTM.UI.Common;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.ImportFilePanel
{
    public class ImportFileViewModel : ViewModelBase
    {
        private readonly IInternalPlanNewProjectPanel _presenter;
        private readonly RelayCommand _browseForFile2ImportCommand;
        /// <summary>
        /// _doesUserChangeNewTreeName marks a name the user typed that differs from the source's,
        /// which stops automatic renaming. _useMemoryDatabase starts true and is set back to true
        /// at each import.
        /// </summary>
        private bool _doesUserChangeNewTreeName, _useMemoryDatabase = true;
        private readonly RelayCommand<KeyEventArgs> _newTreeNameTextKeyUpCommand, _newTreeNameTextKeDownCommand;
        /// <summary>
        /// Folder used to build DestinationFullPath. It starts at the project folder setting and
        /// then follows the source's folder, the browsed folder or the last import result.
        /// </summary>
        private string _destinationPath;
        private readonly IOpenFileDialog _openFileDialog;
        private readonly RelayCommand _browseForDestFolderCommand;
        private readonly IFolderBrowserDialog _folderBrowserDialog;
        private readonly ImportFilePanelController _importFilePanelController;
        private readonly RelayCommand _importFileCommand;
        private readonly IMessageBoxFactory _msgBoxFactory;


        public ImportFileViewModel(IInternalPlanNewProjectPanel presenter, IOpenFileDialog openFileDialog, IFolderBrowserDialog folderBrowserDialog, IMessageBoxFactory msgBoxFactory)
        {
            _presenter = presenter;
            _openFileDialog = openFileDialog;
            _openFileDialog.Filter = Properties.Resources.ImportFilesFilter;
            _openFileDialog.Title = Properties.Resources.ChooseFileToImportDialogTitle;
            _openFileDialog.RestoreDirectory = true;
            _folderBrowserDialog = folderBrowserDialog;

            _browseForFile2ImportCommand = new RelayCommand(BrowseForFile2Import);
            _newTreeNameTextKeyUpCommand = new RelayCommand<KeyEventArgs>(NewTreeNameTextKeyUp);
            _newTreeNameTextKeDownCommand = new RelayCommand<KeyEventArgs>(NewTreeNameTextKeyDown);

            _destinationPath = Settings.Default.ProjectFolder;
            _browseForDestFolderCommand = new RelayCommand(BrowseForDestinationFolder);
            // The controller gets this same open-file dialog instance, so its browsing uses the
            // filter and title set above.
            _importFilePanelController = new ImportFilePanelController(presenter, openFileDialog, msgBoxFactory);
            _msgBoxFactory = msgBoxFactory;
            _importFileCommand = new RelayCommand(ImportFile);
        }

        public string FullPath2FileToImport
        {
            get => Get<string>();
            set
            {
                Set(value);
                // IsSourceFileSelected is computed from this property, so its change is raised
                // here too.
                RaisePropertyChanged(nameof(IsSourceFileSelected));
            }
        }

        public ICommand BrowseForFile2ImportCommand => _browseForFile2ImportCommand;

        private void BrowseForFile2Import()
        {
            // Passes an empty string for a null path because the controller reads its length.
            var (newFileToImport, shouldClear) = _importFilePanelController.BrowseForFile(FullPath2FileToImport ?? "");
            if (newFileToImport != null)
            {
                SetSourceFileName(newFileToImport);
            }

            // After a file is opened or restored the panel is reset, which also replaces the
            // source just set with null.
            if (shouldClear)
            {
                ClearDisplayFields();
            }
        }

        /// <summary>
        /// Resets the edit flag and folder first, so setting a null source then clears both
        /// destination properties.
        /// </summary>
        public void ClearDisplayFields()
        {
            _doesUserChangeNewTreeName = false;
            _destinationPath = Settings.Default.ProjectFolder;
            SetSourceFileName(null);
        }

        private void SetSourceFileName(string fullPath2Source)
        {
            FullPath2FileToImport = fullPath2Source;
            // A path to a file that no longer exists is stored, but nothing is proposed or
            // cleared.
            if (!string.IsNullOrEmpty(fullPath2Source) && File.Exists(fullPath2Source))
            {
                // set destination name to source name && return if the user didn't change the destination name from the source name.
                if (!_doesUserChangeNewTreeName || string.IsNullOrEmpty(DestinationTreeName))
                {
                    string extraCleanReplacements;

                    // replace the user supplied name with a nonmalicious one.
                    string newTreeName = Utils.CleanFileName2(Utils.FileNameWithoutExtension(fullPath2Source), 100, out extraCleanReplacements, false);
                    // The proposal moves to the source's own folder, replacing any folder browsed
                    // earlier.
                    _destinationPath = Path.GetDirectoryName(fullPath2Source);

                    // and only then can we check to see if the project exists.
                    SetDestinationTreeNameAndFullPath(_destinationPath, newTreeName);
                }
            }
            else if (string.IsNullOrEmpty(fullPath2Source))
            {
                // clear name and full path
                DestinationTreeName = null;
                DestinationFullPath = null;
            }
        }

        /// <summary>
        /// Setting the name rebuilds DestinationFullPath from _destinationPath, and an empty name
        /// leaves just the folder. For example, folder C:\Trees and name Tree1 give C:\Trees\Tree1
        /// plus the project extension.
        /// </summary>
        public string DestinationTreeName
        {
            get => Get<string>();
            set
            {
                Set(value);
                if (!string.IsNullOrEmpty(value))
                {
                    DestinationFullPath = Path.Combine(_destinationPath, value + "." + Settings.Default.ProjectExtension);
                }
                else
                {
                    DestinationFullPath = _destinationPath;
                }
            }
        }

        /// <summary>
        /// Setting the name writes a provisional full path first; the next line then replaces it
        /// with the value Utils returned.
        /// </summary>
        private void SetDestinationTreeNameAndFullPath(string destinationPath, string newTreeName)
        {
            string nonClashingFileName = Utils.FindNextAvailableFileName(destinationPath,
                Utils.FileNameWithoutExtension(newTreeName),"." + Settings.Default.ProjectExtension, "-");
            DestinationTreeName = Utils.FileNameWithoutExtension(nonClashingFileName);
            DestinationFullPath = nonClashingFileName;
        }

        /// <summary>
        /// Marks the name as user-edited only on a key release without Alt, Ctrl or Shift, when the
        /// name is non-empty and differs from the source's base name, ignoring case. Only
        /// ClearDisplayFields or ImportFile clears the flag again.
        /// </summary>
        private void NewTreeNameTextKeyUp(KeyEventArgs arg)
        {
            if (!_doesUserChangeNewTreeName
                && !IsAltPressed(arg)
                && !IsCtrlPressed(arg)
                && !IsShiftPressed(arg)
                && !string.IsNullOrEmpty(DestinationTreeName)
                && !DestinationTreeName.Equals(Path.GetFileNameWithoutExtension(FullPath2FileToImport), StringComparison.OrdinalIgnoreCase))
            {
                _doesUserChangeNewTreeName = true;
            }
        }

        public string DestinationFullPath
        {
            get => Get<string>();
            set => Set(value);
        }

        public bool IsSourceFileSelected => !string.IsNullOrWhiteSpace(FullPath2FileToImport);

        public ICommand BrowseForDestFolderCommand => _browseForDestFolderCommand;
        /// <summary>
        /// Opens at the project folder only when the dialog has no earlier selection.
        /// </summary>
        private void BrowseForDestinationFolder()
        {
            if (string.IsNullOrEmpty(_folderBrowserDialog.SelectedPath))
            {
                _folderBrowserDialog.SelectedPath = Settings.Default.ProjectFolder;
            }

            // ask user until she selects a valid path
            while (_folderBrowserDialog.ShowDialog())
            {
                if (Utils.TestFileCreation(_folderBrowserDialog.SelectedPath))
                {
                    _destinationPath = _folderBrowserDialog.SelectedPath;
                    // An unedited or empty name is regenerated from the source file in the new
                    // folder; an edited name is kept and only the full path is rebuilt.
                    if (!_doesUserChangeNewTreeName || DestinationTreeName == string.Empty)
                    {
                        SetDestinationTreeNameAndFullPath(Utils.PathRemoveSeparator(_destinationPath), Utils.FileNameWithoutExtension(FullPath2FileToImport));
                    }
                    else
                    {
                        DestinationFullPath = Path.Combine(_destinationPath, $@"{DestinationTreeName}.{Settings.Default.ProjectExtension}");
                    }
                    break;
                }
                _folderBrowserDialog.SelectedPath = Settings.Default.ProjectFolder;
            }
        }

        public ICommand NewTreeNameTextKeyUpCommand => _newTreeNameTextKeyUpCommand;
        public ICommand ImportFileCommand => _importFileCommand;

        /// <summary>
        /// Does nothing without both a source and a destination. The destination's folder and base
        /// name are passed to the controller separately.
        /// </summary>
        private void ImportFile()
        {
            // if either are empty then return
            if (string.IsNullOrEmpty(FullPath2FileToImport) || string.IsNullOrEmpty(DestinationFullPath))
            {
                return;
            }

            string destTreeNameWithoutExtention = Path.GetFileNameWithoutExtension(DestinationFullPath);
            string destinationTreePath = Path.GetDirectoryName(DestinationFullPath);

            string resultFilePath = null;
            try
            {
                _doesUserChangeNewTreeName = false;
                Utils.CheckIfPathForFileExists(DestinationFullPath, createIfDirNotExists: true);

                bool useInMemoryDatabase = _useMemoryDatabase;
                _useMemoryDatabase = true;
                resultFilePath = _importFilePanelController.Import(useInMemoryDatabase, FullPath2FileToImport, destinationTreePath, destTreeNameWithoutExtention);

                if (resultFilePath != null)
                {
                    // On success the fields first point to the next free name beside the new tree;
                    // the finally block then clears the panel.
                    _destinationPath = Path.GetDirectoryName(resultFilePath);
                    // need this single method to do the renaming of the file to avoid conflicts with existing ones.
                    SetDestinationTreeNameAndFullPath(_destinationPath, Path.GetFileNameWithoutExtension(resultFilePath));
                }
            }
            catch (DirectoryNotFoundException)
            {
                _msgBoxFactory.Show(GlobalStrings.CannotAccessDefaultProjectDestination,
                    GlobalStrings.CannotCreateTree, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            catch (Exception ex)
            {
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
            finally
            {
                // Clears only when the controller returned a path, so a declined or failed import
                // keeps the user's entries.
                if (resultFilePath != null)
                {
                    ClearDisplayFields();
                }
            }
        }

        public ICommand NewTreeNameTextKeyDownCommand => _newTreeNameTextKeDownCommand;

        /// <summary>
        /// Once switched off, the flag stays off and further keys are ignored until ImportFile
        /// resets it, so the notice appears once per switch.
        /// </summary>
        private void NewTreeNameTextKeyDown(KeyEventArgs arg)
        {
            if (_useMemoryDatabase)
            {
                // don't change this method, because it is easier say that this is an exception
                _useMemoryDatabase = !(IsCtrlPressed(arg) && IsShiftPressed(arg) && arg.Key == Key.I);
                if (!_useMemoryDatabase)
                {
                    _msgBoxFactory.Show(GlobalStrings.LowMemoryImport,
                        GlobalStrings.LowMemoryImportTitle, MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Whether the modifier is held with the key (SystemKey names only a key pressed with Alt).
        /// </summary>
        private static bool IsCtrlPressed(KeyEventArgs arg)
        {
            return (arg.KeyboardDevice.Modifiers & ModifierKeys.Control) != 0;
        }

        private static bool IsShiftPressed(KeyEventArgs arg)
        {
            return (arg.KeyboardDevice.Modifiers & ModifierKeys.Shift) != 0;
        }

        private static bool IsAltPressed(KeyEventArgs arg)
        {
            return (arg.KeyboardDevice.Modifiers & ModifierKeys.Alt) != 0;
        }
    }
}
