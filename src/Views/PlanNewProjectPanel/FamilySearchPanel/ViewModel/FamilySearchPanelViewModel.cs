/*
 * Backs a form that creates a new project by downloading a family tree from FamilySearch. It holds
 * the project name and location, the choice of root person (the logged-in user's own ID or a typed
 * ID) and the generation counts, and at save time packs them into a TreeDownloaderArgs for the
 * panel service. The constructor gets or creates the IFamilySearchPanelService from the WorkItem
 * and subscribes to its events, and those subscriptions are removed when the WorkItem is disposed.
 * Login and connectivity events refresh the login flags, and once logged in the tree name and
 * person ID are fetched, which enables the UI. A typed root ID goes through regex validation,
 * reported through INotifyDataErrorInfo, and an async name lookup, while changes to the project
 * name or folder recompute the location and a unique file name.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FTM.UI.Common.ProgramSettingsInfoChanged;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Connectivity;
using FTM.Shared.ViewModels;
using FTM.UI.PlanModule.Properties;
using WebServiceProxies.FamilySearch;
using System.Windows.Input;
using Microsoft.Practices.CompositeUI;
using System.IO;
using FTM.Communication;
using Settings = FTM.Shared.Settings;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.FamilySearchPanel.ViewModel
{
    /// <summary>
    /// This is the View Model for the FamilySearch Panel view
    /// </summary>
    internal class FamilySearchPanelViewModel : ViewModelBase, INotifyDataErrorInfo
    {
        #region Fields

        private readonly RelayCommand _loginToFamilySearchCommand;

        private readonly RelayCommand _openFolderBrowserCommand;

        /// <summary>
        /// Window handle handed to the download arguments as their Parent.
        /// </summary>
        private readonly IWin32Window _parent;

        /// <summary>
        /// Pairs SaveProjectExecute with SaveProjectCanExecute, so the save command is disabled
        /// until the form is complete.
        /// </summary>
        private readonly RelayCommandEx _saveProjectCommand;

        /// <summary>
        /// Every FamilySearch call, dialog and event in this class goes through this service.
        /// </summary>
        private readonly IFamilySearchPanelService _service;

        /// <summary>
        /// Error lists keyed by property name; only ValidateRootIdText adds entries, under
        /// "RootIdText", and each list it stores holds one message.
        /// </summary>
        private readonly Dictionary<string, ICollection<string>> _validationErrors = new Dictionary<string, ICollection<string>>();

        /// <summary>
        /// Folder the project file goes into; it is seeded from Settings.Default.ProjectFolder.
        /// </summary>
        private string _folderBrowseSelectedPath;

        private bool _includeAncestorsDescendants;

        private bool _isCompleteFamilies;

        /// <summary>
        /// The ShowLoginButton getter combines this with _showLoginButton.
        /// </summary>
        private bool _isConnected;

        private bool _isLoggedIn;

        private bool _isUiEnabled;

        /// <summary>
        /// Person ID of the logged-in user, set by UpdateFamilySearchTreeName and used as the root
        /// when StartWithMe is on.
        /// </summary>
        private string _meIdText;

        /// <summary>
        /// Backs GenerationsOfDescendantsToInclude; the download receives 0 instead while
        /// IncludeAncestorsDescendants is off.
        /// </summary>
        private int _nenerationsOfDescendantsToInclude;

        private int _numberOfAncestorGenerations;

        private int _numberOfDescendantGenerations;

        private string _projectLocationText;

        private string _projectNameText;

        private string _rootIdText;

        /// <summary>
        /// Text shown beside a typed root ID: a looked-up name, the not-found text, the
        /// enter-correctly hint, or empty.
        /// </summary>
        private string _rootIdPersonNameText;
        /// <summary>
        /// True while GetFSPersonNameAsync is waiting on the service.
        /// </summary>
        private bool _IsRootIdPersonNameBusy;
        private bool _showLoginButton;
        private bool _startWithMe;
        /// <summary>
        /// These three flags are only written through their public setters and are read together by
        /// IsValidNumberOfAncestorsDescendants.
        /// </summary>
        private bool _isValidDescendantGenerations;
        private bool _isValidAncestorGenerations;
        private bool _isValidAncestorsDescendants;

        /// <summary>
        /// Person name from the tree-name lookup; MeCaption joins it with MeIdText.
        /// </summary>
        private string _meCaption;

        /// <summary>
        /// Total length of a root ID: four characters, a dash and then 8 - 5 = 3 more.
        /// </summary>
        private const Int32 kRootIdTextMaxLength = 8;
        /// <summary>
        /// Built once and shared by all instances.
        /// </summary>
        private static readonly Regex _rootIdTextValidationRegex = CreateRootIdTextValidationRegex();

        #endregion

        #region Constructors

        /// <summary>
        /// The service has to exist before UpdateFamilySearchModel reads its connection state and
        /// before its events are subscribed.
        /// </summary>
        public FamilySearchPanelViewModel(WorkItem workItem, IWin32Window parent)
        {
            // get or add service for FamilyTree Panel
            _service = workItem.Services.Get<IFamilySearchPanelService>() ??
                       workItem.Services.AddNew<FamilySearchPanelService, IFamilySearchPanelService>();

            UpdateFamilySearchModel();

            _service.LoginStateChanged += LoginStateChanged;
            _service.ConnectivityChanged += ConnectionStateChanged;
            _service.ProgramSettingsChanged += PreferencesChanged;
            _service.ClearForms += ClearForms;
            _service.OpenFtmFile += RaiseOpenFtmFile;
            _service.FtmDatabaseOpened += FtmDatabaseOpened;
            // Disposal of the WorkItem is the only point where the service subscriptions are
            // removed.
            workItem.Disposed += WorkItem_Disposed;
      _parent = parent;

            // initialize Commands
            _saveProjectCommand = new RelayCommandEx(SaveProjectExecute, SaveProjectCanExecute);
            _openFolderBrowserCommand = new RelayCommand(OpenFolderBrowserExecute);
            _loginToFamilySearchCommand = new RelayCommand(LoginToFamilySearchExecute);

            // The backing field starts false, so this passes the change check and runs
            // ClearRootIdTextValidation, which finds nothing to remove.
            StartWithMe = true;

            // Stays false until UpdateFamilySearchTreeName succeeds.
            IsUiEnabled = false;

            NumberOfAncestorGenerations = 1;
            NumberOfDescendantGenerations = 1;
            GenerationsOfDescendantsToInclude = 1;

            // The name field is set to empty first because the folder setter calls
            // ProjectNameLocationChanged, which trims ProjectNameText and would throw on null.
            if (string.IsNullOrEmpty(FolderBrowseSelectedPath))
            {
                _projectNameText = string.Empty;
                FolderBrowseSelectedPath = Settings.Default.ProjectFolder;
            }
            // On a successful login the tree name is fetched without awaiting; otherwise the login
            // button is requested, though the ShowLoginButton getter still hides it while
            // disconnected.
            if (_service.LoginToFamilySearch())
            {
              UpdateFamilySearchTreeName();
              ShowLoginButton = false;
            }
            else
              ShowLoginButton = true;

            // Setup Set default project name Command
            SetDefaultProjectNameCommand = new RelayCommandEx(ExecuteSetDefaultProjectNameCommand, null);
        }

        #endregion
        /// <summary>
        /// Raises a notification on every set, even when the value is unchanged.
        /// </summary>
        public bool IsValidDescendantGenerations
        {
            get { return _isValidDescendantGenerations; }
            set
            {
                _isValidDescendantGenerations = value;
                RaisePropertyChanged("IsValidDescendantGenerations");
            }
        }

        public bool IsValidAncestorGenerations
        {
            get { return _isValidAncestorGenerations; }
            set
            {
                _isValidAncestorGenerations = value;
                RaisePropertyChanged("IsValidAncestorGenerations");
            }
        }

        public bool IsValidAncestorsDescendants
        {
            get { return _isValidAncestorsDescendants; }
            set
            {
                _isValidAncestorsDescendants = value;
                RaisePropertyChanged("IsValidAncestorsDescendants");
            }
        }

        /// <summary>
        /// Also notifies ShowLoginButton, because that getter depends on the connection state.
        /// </summary>
        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                _isConnected = value;
                RaisePropertyChanged("IsConnected");
                RaisePropertyChanged("ShowLoginButton");
            }
        }

        public bool IsLoggedIn
        {
            get { return _isLoggedIn; }
            set
            {
                _isLoggedIn = value;
                RaisePropertyChanged("IsLoggedIn");
            }
        }

        /// <summary>
        /// Reads false while disconnected, whatever the stored flag: a stored true with
        /// _isConnected false shows no button.
        /// </summary>
        public bool ShowLoginButton
        {
            get { return _showLoginButton && _isConnected; }
            set
            {
                _showLoginButton = value;
                RaisePropertyChanged("ShowLoginButton");
            }
        }

        /// <summary>
        /// Switching to a typed root ID validates the current RootIdText at once; switching back
        /// removes its error, so the ID error only shows while that option is chosen.
        /// </summary>
        public bool StartWithMe
        {
            get { return _startWithMe; }
            set
            {
                if (_startWithMe != value)
                {
                    _startWithMe = value;
                    if (_startWithMe)
                    {
                        ClearRootIdTextValidation();
                    }
                    else
                    {
                        ValidateRootIdText(RootIdText);
                    }

                    RaisePropertyChanged("StartWithMe");
                }
            }
        }

        /// <summary>
        /// With no name yet it returns only the Me resource text; with _meCaption "X" and MeIdText
        /// "ABCD-123" it returns that text followed by " (X ABCD-123)".
        /// </summary>
        public string MeCaption
        {
            get
            {
                if (string.IsNullOrEmpty(_meCaption))
                {
                    return PlanModule.Properties.Resources.Me;
                }
                else
                {
                    return PlanModule.Properties.Resources.Me + " (" + _meCaption + " " + MeIdText + ")";
                }
            }
            set
            {
                _meCaption = value;
                RaisePropertyChanged("MeCaption");
            }
        }

        private bool IsCompleteFamilies
        {
            get { return _isCompleteFamilies; }
            set
            {
                _isCompleteFamilies = value;
                RaisePropertyChanged("IsCompleteFamilies");
            }
        }

        public bool IncludeAncestorsDescendants
        {
            get { return _includeAncestorsDescendants; }
            set
            {
                _includeAncestorsDescendants = value;
                RaisePropertyChanged("IncludeAncestorsDescendants");
            }
        }

        /// <summary>
        /// Written by ProjectNameLocationChanged, UpdateProjectLocation and the save dialog loop;
        /// the view can only read it.
        /// </summary>
        public string ProjectLocationText
        {
            get { return _projectLocationText; }
            private set
            {
                if (_projectLocationText != value)
                {
                    _projectLocationText = value;
                    RaisePropertyChanged("ProjectLocationText");
                }
            }
        }

        private string DefaultProjectName
        {
            get { return GlobalStrings.FamilySearchTree; }
        }

        /// <summary>
        /// A non-blank new name recomputes the location before the change is announced; a blank
        /// name leaves the location as it was. ProjectNameLocationChanged may assign a cleaned or
        /// unique name back here, and that nested set is skipped when the value does not change.
        /// </summary>
        public string ProjectNameText
        {
            get { return _projectNameText; }

            set
            {
                if (_projectNameText != value)
                {
                    _projectNameText = value;

                    if (!string.IsNullOrWhiteSpace(_projectNameText))
                    {
                        ProjectNameLocationChanged();
                    }

                    RaisePropertyChanged("ProjectNameText");
                }
            }
        }

        public ICommand SetDefaultProjectNameCommand { get; }

        /// <summary>
        /// Going through the property runs the same location update as typing the name.
        /// </summary>
        private void ExecuteSetDefaultProjectNameCommand()
        {
            ProjectNameText = DefaultProjectName;
        }

        /// <summary>
        /// Exposes kRootIdTextMaxLength for binding.
        /// </summary>
        public int RootIdTextMaxLength
        {
            get { return kRootIdTextMaxLength; }
        }

        /// <summary>
        /// Only while a typed ID is chosen does a change have effects: a valid ID starts a name
        /// lookup, an invalid non-empty one shows the hint, and an empty one clears the name. With
        /// StartWithMe on, the text is stored without validation.
        /// </summary>
        public string RootIdText
        {
            get { return _rootIdText; }
            set
            {
                if (_rootIdText != value)
                {
                    _rootIdText = value;
                    if (!StartWithMe)
                    {
                        if (ValidateRootIdText(_rootIdText))
                        {
                            GetFSPersonNameAsync(_rootIdText);
                        }
                        else if (!string.IsNullOrEmpty(_rootIdText))
                        {
                            RootIdPersonNameText = GlobalStrings.EnterIDCorrectly;
                        }
                        else
                        {
                            RootIdPersonNameText = string.Empty;
                        }

                    }
                    RaisePropertyChanged("RootIdText");
                }
            }
        }

        public string RootIdPersonNameText
        {
            get { return _rootIdPersonNameText; }
            set
            {
                if (_rootIdPersonNameText != value)
                {
                    _rootIdPersonNameText = value;
                    RaisePropertyChanged("RootIdPersonNameText");
                }
            }
        }

        public bool IsRootIdPersonNameBusy
        {
            get { return _IsRootIdPersonNameBusy; }
            set
            {
                _IsRootIdPersonNameBusy = value;
                RaisePropertyChanged("IsRootIdPersonNameBusy");
            }
        }


        /// <summary>
        /// Started without awaiting from the RootIdText setter. Any exception from the lookup is
        /// swallowed, and the not-found text is shown in its place; each call writes its own result
        /// when it finishes.
        /// </summary>
        private async void GetFSPersonNameAsync(string rootIdText)
        {
            // This value stays in place if the lookup throws.
            var fsPersonName = GlobalStrings.NoResultsFound;

            try
            {
                IsRootIdPersonNameBusy = true;
                fsPersonName = await _service.GetFSPersonName(rootIdText);
            }
            catch
            {
            }
            finally
            {
                IsRootIdPersonNameBusy = false;
                RootIdPersonNameText = fsPersonName;
            }
        }

        /// <summary>
        /// Produces ^([A-Z0-9]{4}-[A-Z0-9]{3})$, case-insensitive, so "abcd-12z" matches while
        /// "ABCD123" and "ABCD-1234" do not.
        /// </summary>
        private static Regex CreateRootIdTextValidationRegex()
        {
            return
                new Regex(
                    $"^({@"[A-Z0-9]"}{{4}}-{@"[A-Z0-9]"}{{{kRootIdTextMaxLength - 5}}})$",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>
        /// Raises ErrorsChanged only when an entry was actually removed, so repeated calls raise
        /// nothing.
        /// </summary>
        private void ClearRootIdTextValidation()
        {
            const string key = "RootIdText";
            if (_validationErrors.ContainsKey(key))
            {
                _validationErrors.Remove(key);
                RaiseErrorsChanged(key);
            }
        }

        /// <summary>
        /// Checks if state of <paramref name="value"/> is valid.
        /// Adds validation errors if the state is invalid
        /// </summary>
        /// <param name="value">the value to validate</param>
        /// <returns> State of <paramref name="value"/> </returns>
        private bool ValidateRootIdText(string value)
        {
            // Null, empty or non-matching input fails, and any earlier message is replaced by the
            // single invalid-ID message.
            if (value == null || !_rootIdTextValidationRegex.IsMatch(value))
            {
                const string key = "RootIdText";
                // Creates and stores the list on the first failure and reuses it after that.
                var validationErrorsList = !_validationErrors.ContainsKey(key) ? (_validationErrors[key] = new List<string>()) : _validationErrors[key];
                validationErrorsList.Clear();
                validationErrorsList.Add(Resources.InvalidPersonID);
                RaiseErrorsChanged(key);

                return false;
            }
            else
            {
                ClearRootIdTextValidation();
                return true;
            }
        }

        private string MeIdText
        {
            get { return _meIdText; }
            set
            {
                _meIdText = value;
                RaisePropertyChanged("MeIdText");
            }
        }

        public ICommand SaveProjectCommand
        {
            get { return _saveProjectCommand; }
        }

        public ICommand OpenFolderBrowserCommand
        {
            get { return _openFolderBrowserCommand; }
        }

        public ICommand LoginToFamilySearchCommand
        {
            get { return _loginToFamilySearchCommand; }
        }

        /// <summary>
        /// No range check is done here; validity is carried by the IsValid flags.
        /// </summary>
        public int NumberOfAncestorGenerations
        {
            get { return _numberOfAncestorGenerations; }
            set
            {
                _numberOfAncestorGenerations = value;
                RaisePropertyChanged("NumberOfAncestorGenerations");
            }
        }

        public int NumberOfDescendantGenerations
        {
            get { return _numberOfDescendantGenerations; }
            set
            {
                _numberOfDescendantGenerations = value;
                RaisePropertyChanged("NumberOfDescendantGenerations");
            }
        }

        /// <summary>
        /// Only sent to the download while IncludeAncestorsDescendants is on.
        /// </summary>
        public int GenerationsOfDescendantsToInclude
        {
            get { return _nenerationsOfDescendantsToInclude; }
            set
            {
                _nenerationsOfDescendantsToInclude = value;
                RaisePropertyChanged("GenerationsOfDescendantsToInclude");
            }
        }

        /// <summary>
        /// Read by SaveProjectCanExecute; only a successful UpdateFamilySearchTreeName sets it to
        /// true.
        /// </summary>
        public bool IsUiEnabled
        {
            get { return _isUiEnabled; }
            set
            {
                _isUiEnabled = value;
                RaisePropertyChanged("IsUiEnabled");
            }
        }

        /// <summary>
        /// Any change recomputes the project location and the unique name from the current
        /// ProjectNameText.
        /// </summary>
        private string FolderBrowseSelectedPath
        {
            get { return _folderBrowseSelectedPath; }
            set
            {
                if (_folderBrowseSelectedPath != value)
                {
                    _folderBrowseSelectedPath = value;

                    ProjectNameLocationChanged();

                    RaisePropertyChanged("FolderBrowseSelectedPath");
                }
            }
        }

        private void FtmDatabaseOpened(object sender, EventArgs<string> e)
        {
        }

        /// <summary>
        /// OpenFtmFile command is identical to open command but without error message
        /// </summary>
        public event EventHandler<EventArgs<Tuple<string, bool>>> OpenFtmFile;

        #region Implementation of IDisposable

        /// <summary>
        /// Removes each of the six handlers the constructor attached to the service.
        /// </summary>
        private void WorkItem_Disposed(object sender, EventArgs e)
        {
            if (_service == null)
            {
                return;
            }
            // unregister from events
            _service.LoginStateChanged -= LoginStateChanged;
            _service.ConnectivityChanged -= ConnectionStateChanged;
            _service.ProgramSettingsChanged -= PreferencesChanged;
            _service.ClearForms -= ClearForms;
            _service.OpenFtmFile -= RaiseOpenFtmFile;
            _service.FtmDatabaseOpened -= FtmDatabaseOpened;
        }

        #endregion

        /// <summary>
        /// Update the ViewModel from the FamilySearch model
        /// </summary>
        private void UpdateFamilySearchModel()
        {
            // update login status
            IsConnected = _service.IsConnected;
            // When disconnected the user counts as logged out and no button is shown; when
            // connected the button shows only if not logged in.
            if (IsConnected)
            {
                // Get FamilySearch login state
                IsLoggedIn = FamilySearchSecurity.IsLoggedIn;

                ShowLoginButton = !IsLoggedIn;
            }
            else
            {
                IsLoggedIn = false;
                ShowLoginButton = false;
            }
        }

        /// <summary>
        /// Ignored while the name is empty. Otherwise the location is rebuilt in the settings
        /// folder, which may change the name to the next free file name, while
        /// FolderBrowseSelectedPath keeps its old value.
        /// </summary>
        private void PreferencesChanged(object sender, EventArgs<FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged> e)
        {
            if (string.IsNullOrEmpty(ProjectNameText)) return;
            UpdateProjectLocation(Settings.Default.ProjectFolder);
        }

        private void ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs args)
        {
            UpdateFamilySearchModel();
        }

        /// <summary>
        /// Called when the login state is changed.
        /// </summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The LoginSucceeded flag</param>
        private void LoginStateChanged(object sender, EventArgs<bool> e)
        {
            // The flags are refreshed first so the check below sees the new connection state.
            UpdateFamilySearchModel();
            if (IsConnected && FamilySearchSecurity.IsLoggedIn)
            {
                UpdateFamilySearchTreeName();
            }
        }

        /// <summary>
        /// An empty name skips the location update in its setter; an empty root ID clears the
        /// looked-up name only when a typed ID is chosen.
        /// </summary>
        private void ClearForms(object sender, System.EventArgs e)
        {
            ProjectNameText = string.Empty;
            RootIdText = string.Empty;
        }

        private void RaiseOpenFtmFile(object sender, EventArgs<Tuple<string, bool>> e)
        {
            OpenFtmFile?.Invoke(sender, e);
        }

        /// <summary>
        /// Called without awaiting. On failure nothing changes and the UI stays as it was; on
        /// success it also resets the project name to the default.
        /// </summary>
        public async void UpdateFamilySearchTreeName()
        {
            var (result, personId, name, error) = await _service.GetFamilySearchTreeName();
            if (!result) return;
            // MeIdText is set before MeCaption because the MeCaption getter reads it and only the
            // MeCaption set raises that notification.
            MeIdText = personId;
            MeCaption = name;
            ProjectNameText = DefaultProjectName;
            IsUiEnabled = true;
            // Makes WPF re-query CanExecute now that IsUiEnabled is true, so the save command can
            // enable.
            CommandManager.InvalidateRequerySuggested();
        }

        private void LoginToFamilySearchExecute()
        {
            _service.LoginToFamilySearch();
        }

        /// <summary>
        /// The folder is seeded from settings when empty, and a null dialog result keeps the
        /// current folder.
        /// </summary>
        private void OpenFolderBrowserExecute()
        {
            if (string.IsNullOrEmpty(FolderBrowseSelectedPath))
            {
                FolderBrowseSelectedPath = Settings.Default.ProjectFolder;
            }

            var selectedPath = _service.OpenFileBrowserDialog();
            if (selectedPath != null)
            {
                // The folder setter rebuilds the location and name whenever the path differs.
                FolderBrowseSelectedPath = selectedPath;

                if (ProjectNameText == null)
                {
                    UpdateProjectLocation(FolderBrowseSelectedPath);
                }
            }
        }

        /// <summary>
        /// Asks Utils.FindNextAvailableFileName for a file name in path based on ProjectNameText,
        /// with the project extension and "-", then splits the result into a location without a
        /// trailing separator and a bare name. Setting the name runs ProjectNameLocationChanged
        /// again, and that uses FolderBrowseSelectedPath, not path.
        /// </summary>
        public void UpdateProjectLocation(string path)
        {
			string filePath = Utils.FindNextAvailableFileName(path, ProjectNameText, "." + Settings.Default.ProjectExtension, "-", null, false, null);

            ProjectLocationText = Utils.PathRemoveSeparator(filePath);

            ProjectNameText = Utils.FileNameWithoutExtension(filePath);
        }

        /// <summary>
        /// Requires an enabled UI, valid generation flags, a non-blank location and name, and the
        /// chosen root: MeIdText for your own ID, a non-empty RootIdText otherwise. Both texts must
        /// be non-null because Trim is called on them. The ID format is checked later by
        /// HandleValidationErrors.
        /// </summary>
        private bool SaveProjectCanExecute()
        {
	        bool res = IsUiEnabled && IsValidNumberOfAncestorsDescendants() &&
	               !string.IsNullOrWhiteSpace(ProjectLocationText.Trim()) &&
	               !string.IsNullOrWhiteSpace(ProjectNameText.Trim()) &&
	               ((StartWithMe && !string.IsNullOrWhiteSpace(MeIdText)) || (!StartWithMe && !string.IsNullOrEmpty(RootIdText)));
	        return res;
        }

        /// <summary>
        /// The combined flag only counts while descendants of ancestors are included: with
        /// IncludeAncestorsDescendants false this passes even if IsValidAncestorsDescendants is
        /// false.
        /// </summary>
        private bool IsValidNumberOfAncestorsDescendants()
        {
            return IsValidAncestorGenerations &&
                   IsValidDescendantGenerations &&
                   (IsValidAncestorsDescendants || !IncludeAncestorsDescendants);
        }

        /// <summary>
        /// process validation errors
        /// </summary>
        /// <returns>true if there are errors</returns>
        private bool HandleValidationErrors()
        {
            const string validationErrorsPropertyName = "RootIdText";
            // Only the RootIdText entry is checked, and only while a typed ID is chosen.
            if (!StartWithMe && _validationErrors.ContainsKey(validationErrorsPropertyName))
            {
                var errorList = _validationErrors[validationErrorsPropertyName];
                // Count is the number of property keys: with just RootIdText present the messages
                // are joined as they are, otherwise each one gets a "- " prefix.
                var errorsText = string.Join(Environment.NewLine, _validationErrors.Count != 1 ? errorList.Select(err => "- " + err) : errorList);
                _service.ShowOkMessageBox(errorsText, GlobalStrings.IncorrectPersonIDCaption);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs in order: a validation error stops the save, a fresh login is required, an existing
        /// file needs confirmed deletion, the folder must pass a creation test (looping through a
        /// save dialog until it does or the user cancels), and then the download starts.
        /// </summary>
        private void SaveProjectExecute()
        {
            if (HandleValidationErrors()) return;

            // A failed login brings the login button back instead of saving.
            var success = _service.LoginToFamilySearch();
            if (success)
            {
            	// Check to see if the file already exists.
            	if (File.Exists(ProjectLocationText))
            	{
		            if (_service.ShowOkCancelMessageBox(string.Format(GlobalStrings.PlanTreeExistsWarningFormat, ProjectNameText), GlobalStrings.PlanTreeExistsCaption))
		            {
			            // If the file still exists after deletion, the save is abandoned without a
			            // message.
			            _service.DoDeleteFtmFile(ProjectLocationText);
			            if (File.Exists(ProjectLocationText))
			            {
				            return;
			            }
		            }
		            else
		            {
			            // User hit Cancel, so return.
			            return;
		            }
            	}

	            // Loops until the chosen folder passes the test; only Cancel exits, and any other
	            // dialog result just asks again.
	            while (!Utils.TestFileCreation(Path.GetDirectoryName(ProjectLocationText)))
	            {
					// If we couldn't create the file, explain it and let user pick a different location and name.
		            _service.ShowOkMessageBox(
			            string.Format(GlobalStrings.CannotCreateTreeInFolderDesc, Path.GetDirectoryName(ProjectLocationText)),
			            GlobalStrings.CannotCreateTree);
		            var openFileDialog = new SaveFileDialog
		            {
			            Filter = GlobalStrings.SaveFileDialogImportExportTree,
			            InitialDirectory = Path.GetDirectoryName(ProjectLocationText),
			            AutoUpgradeEnabled = true,
			            CheckPathExists = true,
			            DefaultExt = GlobalStrings.FTMProjectExtension,
			            FileName = Path.GetFileName(ProjectLocationText),
			            OverwritePrompt = true,
			            RestoreDirectory = true,
		            };

		            var result = openFileDialog.ShowDialog();
		            if (result == DialogResult.OK)
		            {
			            // Only the location changes here; ProjectNameText keeps the earlier name.
			            ProjectLocationText = openFileDialog.FileName;
		            }
		            else if (result == DialogResult.Cancel)
		            {
			            return;
		            }
	            }

	            // StartWithMe true sends MeIdText; false with RootIdText "ABCD-123" sends that ID,
	            // and an empty RootIdText falls back to MeIdText.
	            var descriptor = new TreeDownloaderArgs
	            {
		            RootId = StartWithMe || string.IsNullOrEmpty(RootIdText) ? MeIdText : RootIdText, NumberOfDescendantGenerations = NumberOfDescendantGenerations,
		            NumberOfAncestorGenerations = NumberOfAncestorGenerations, 
		            GenerationsOfDescendantsToInclude = IncludeAncestorsDescendants ? GenerationsOfDescendantsToInclude : 0,
		            ProjectLocationText = ProjectLocationText,
		            Parent = _parent
	            };

                _service.DownloadTree(descriptor);

                // Refreshing also resets ProjectNameText to the default name, which recomputes a
                // unique location for the next project.
                UpdateFamilySearchTreeName();

				// With 3 ancestor generations and IsCompleteFamilies false, the event text is
				// "FamilySearchDownloadTree.3_False".
				Utils.InstrumentationTracer.TraceEvent(TraceEventType.Information, 1,
		            $@"FamilySearchDownloadTree.{NumberOfAncestorGenerations}_{IsCompleteFamilies}");
				
            }
            else
            {
                ShowLoginButton = true;
            }
        }

        /// <summary>
        /// Cleans the trimmed name with Utils.CleanFileName2 and writes it back when that reports a
        /// change, then builds the location from the folder, the name and the settings extension.
        /// Finally it replaces the name with a unique file name in the folder, with
        /// DefaultProjectName as the fallback. Each name assignment re-enters here through the
        /// ProjectNameText setter when the value changes.
        /// </summary>
        private void ProjectNameLocationChanged()
        {
            // ProjectNameText must not be null here, since Trim is called on it.
            var unCleanedProjectNameText = ProjectNameText.Trim();
            var projectNameText = string.Empty;

            if (!string.IsNullOrEmpty(unCleanedProjectNameText))
            {
                string wasChanged;
                projectNameText = Utils.CleanFileName2(unCleanedProjectNameText, 100, out wasChanged);
                // A non-empty wasChanged means the cleaner altered the name.
                if (!string.IsNullOrEmpty(wasChanged))
                {
                    ProjectNameText = projectNameText;
                }
            }
            var projectPath = FolderBrowseSelectedPath;
            try
            {
                if (!string.IsNullOrEmpty(projectNameText))
                {
                    projectPath = Path.Combine(FolderBrowseSelectedPath,
                        projectNameText + "." + Settings.Default.ProjectExtension);
                }
                ProjectLocationText = Utils.PathRemoveSeparator(projectPath);
            }
            catch (Exception)
            {
                ProjectLocationText = Utils.PathRemoveSeparator(projectPath);
            }
            // Uses the current ProjectNameText, which may already have been replaced above, and
            // the lowercased GlobalStrings extension instead of the settings one.
            var fixedProjectNameText =
                Path.GetFileNameWithoutExtension(
                    Utils.GetUniqueFilename(Path.Combine(FolderBrowseSelectedPath, ProjectNameText + GlobalStrings.FTMProjectExtension.ToLower()), () => DefaultProjectName));
            ProjectNameText = fixedProjectNameText;
        }

        #region INotifyDataErrorInfo
        /// <summary>
        /// True while any key is present; when errors clear the key is removed rather than left
        /// empty.
        /// </summary>
        public bool HasErrors
        {
            get { return _validationErrors.Any(); }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Each call in this class passes "RootIdText" explicitly instead of relying on
        /// CallerMemberName.
        /// </summary>
        private void RaiseErrorsChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
			ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns null instead of an empty list for a property that has no entry.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            return _validationErrors.ContainsKey(propertyName) ? _validationErrors[propertyName] : null;
        }
        #endregion INotifyDataErrorInfo
    }
}
