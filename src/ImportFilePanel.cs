/*
 * Lets the user pick a file to import, derives a project name and destination file from it, and
 * hands the import to ImportFilePanelController, which returns the created project path or null. A
 * file path reaches txtImportFile through BrowseForFile or SetFile, UpdateSaveButton fills the
 * name and location from it, and CheckProjectPath turns the chosen folder plus the file's base
 * name into a free project path in _filepath. The save click then uses either that path or the
 * user's typed name and folder, depending on _projectNameSetByUser. EnableButtons ties the name
 * box, location, folder button and save button to whether an import file is set.
 */
namespace FTM.UI.PlanModule {
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  using FTM.Shared;
  using FTM.Shared.Controls;
  using FTM.UI.Common;
  using FTM.UI.PlanModule.Views.PlanNewProjectPanel.ImportFilePanel;
  using InstallerLib;
  using ProgramSettingsInfoChanged = FTM.UI.Common.ProgramSettingsInfoChanged;

  using IO = System.IO;

  [ToolboxItem(false)]
  public partial class ImportFilePanel : UserControl, INewProjectPanel {
    private PlanNewProjectPanelPresenter _presenter;
    private string _filepath;
    /// <summary>
    /// Set by KeyUp once the typed name differs from _projectNameOrig; while true, save uses the
    /// typed name and the folder dialog's path instead of _filepath.
    /// </summary>
    private bool _projectNameSetByUser;
    /// <summary>
    /// Captured on focus entry so KeyUp can tell a real edit from an unchanged name.
    /// </summary>
    private string _projectNameOrig = string.Empty;
    /// <summary>
    /// True only while a save is running, which stops KeyUp from marking the name as user-set
    /// during it.
    /// </summary>
    private bool _projectCreated;
    private bool _useMemoryDatabase = true;
    private Rectangle _origBounds;
    private ImportFilePanelController _importFilePanelController;

    private ImportFilePanel() {

      this.SetDisplayColors();

      if(RegistryManager.IsStarterEdition) {
        this.listItemLabel6.Visible = Utils.CurrentLangIsEnglish("de");
      }
    }

    /// <summary>
    /// InitializeComponent must run before the controller is built, because browseDialog is passed
    /// into it.
    /// </summary>
    public ImportFilePanel(PlanNewProjectPanelPresenter presenter) {
      if(presenter == null) {
        throw new System.ArgumentNullException("presenter");
      }

      this._presenter = presenter;

      this.ParentChanged += this.Parent_Changed;

      this.InitializeComponent();


      _importFilePanelController = new ImportFilePanelController(_presenter, new Common.StandartWindows.WinFormOpenFileDialog(browseDialog, false), 
          new Common.StandartWindows.WinFormMessageBoxFactory());

      this._origBounds = this.Bounds;

      // CheckProjectPath uses this SelectedPath as the destination directory, so it starts at the
      // configured project folder.
      this.dialogFolderBrowse.SelectedPath = Settings.Default.ProjectFolder;
      this.SetDisplayColors();

      // Only in the starter edition is the sixth bullet's visibility changed here; otherwise it
      // keeps its designer setting.
      if(RegistryManager.IsStarterEdition) {
        this.listItemLabel6.Visible = Utils.CurrentLangIsEnglish("de");
      }
    }

    /// <summary>
    /// Re-reads the project folder; the path is recomputed only when a name is present, and colors
    /// only when the Colors flag is set.
    /// </summary>
    void INewProjectPanel.PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info) {
      this.dialogFolderBrowse.SelectedPath = Settings.Default.ProjectFolder;
      if(!string.IsNullOrEmpty(this.projectNameTextBox.Text)) {
        this.CheckProjectPath();
      }

      if((info & Common.ProgramSettingsInfoChanged.SettingsChanged.Colors) != 0) {
        this.SetDisplayColors();
      }
    }

    private void SetDisplayColors() {
      this.BackColor = Settings.Default.ControlLightColor;
      this.labelImportProjectDivider.BackColor = Settings.Default.ControlDarkColor;
    }

    public void ResizeControls() {
    }

    /// <summary>
    /// Example: folder C:\Projects, import file C:\data\family.ged and extension setting "ftm" give
    /// FindNextAvailableFileName(C:\Projects, "family", ".ftm"); the name box then receives that
    /// result's base name, replacing any typed name.
    /// </summary>
    private void CheckProjectPath() {
      this._filepath = Utils.FindNextAvailableFileName(this.dialogFolderBrowse.SelectedPath, Utils.FileNameWithoutExtension(this.txtImportFile.Text), "." + Settings.Default.ProjectExtension);
      this.projectLocationTextBox.Text = Utils.PathRemoveSeparator(this._filepath);
      this.projectNameTextBox.Text = Utils.FileNameWithoutExtension(this._filepath);
    }

    /// <summary>
    /// Leaves _filepath and _useMemoryDatabase as they are; only the user-set and created flags and
    /// the visible fields are reset.
    /// </summary>
    public void ClearDisplayFields() {
      this._projectCreated = false;
      this._projectNameOrig = string.Empty;
      this._projectNameSetByUser = false;
      this.txtImportFile.Text = "";
      this.projectNameTextBox.Text = "";
      this.projectLocationTextBox.Text = "";
      this.projectNameTextBox.Enabled = false;
      this.projectLocationTextBox.Enabled = false;
      this.btnSaveProject.Enabled = false;
      this.btnSelectPath.Enabled = false;
    }

    private void EnableButtons() {
      if(!string.IsNullOrEmpty(this.txtImportFile.Text)) {
        this.projectNameTextBox.Enabled = true;
        this.projectLocationTextBox.Enabled = true;
        this.btnSelectPath.Enabled = true;
        this.btnSaveProject.Enabled = true;
      } else {
        this.projectNameTextBox.Enabled = false;
        this.projectLocationTextBox.Enabled = false;
        this.btnSelectPath.Enabled = false;
        this.btnSaveProject.Enabled = false;
      }

      if(this.btnSaveProject.Enabled) {
        this.btnSaveProject.BackColor = Settings.Default.ButtonOrangeLightDark;
        this.btnSaveProject.Font = new Font(Font.FontFamily, Font.Size, Font.Style | FontStyle.Bold);
      } else {
        this.btnSaveProject.BackColor = System.Drawing.SystemColors.ControlLight;
        this.btnSaveProject.Image = null;
        this.btnSaveProject.Font = this.Font;
      }
    }

    /// <summary>
    /// An empty or default project name is shown as is; otherwise name and location come from
    /// fileToImport, and any non-empty name is then replaced by CheckProjectPath's free name.
    /// </summary>
    public void SetDisplayFields(string fileToImport, string projectName) {
      this.txtImportFile.Text = fileToImport;
      if(projectName == string.Empty || projectName == GlobalStrings.ProjectName) {
        this.projectNameTextBox.Text = projectName;
      } else if(!string.IsNullOrEmpty(fileToImport)) {
        this.projectLocationTextBox.Text = Utils.PathRemoveSeparator(fileToImport);
        this.projectNameTextBox.Text = Utils.FileNameWithoutExtension(fileToImport);
      }

      if(!string.IsNullOrEmpty(this.projectNameTextBox.Text)) {
        this.CheckProjectPath();
      }
      this.EnableButtons();
    }

    /// <summary>
    /// Save stays disabled while the dialog is open; a null file keeps the current path, and a true
    /// newProject clears every field, including a path just set, so UpdateSaveButton then finds an
    /// empty box and does nothing.
    /// </summary>
    public void BrowseForFile() {
      this.btnBrowseForFile.Focus();
      this.btnSaveProject.Enabled = false;
      (var fileToOpen, var newProject) = _importFilePanelController.BrowseForFile(this.txtImportFile.Text);
      if(fileToOpen != null)
        this.txtImportFile.Text = fileToOpen;

      if(newProject == true) {
            ClearDisplayFields();
      }
      UpdateSaveButton();
    }

    public void SetFile(string fileName) {
      this.txtImportFile.Text = fileName;
      UpdateSaveButton();
    }

    

    /// <summary>
    /// Acts only when the path names an existing file; the name is derived and cleaned to at most
    /// 100 characters unless the user already typed one.
    /// </summary>
    private void UpdateSaveButton() {
      if(this.txtImportFile.Text != string.Empty) {
        if(System.IO.File.Exists(this.txtImportFile.Text)) {
          if(!this._projectNameSetByUser || this.projectNameTextBox.Text == string.Empty) {
            this.projectLocationTextBox.Text = Utils.PathRemoveSeparator(this.txtImportFile.Text);
            string errorMsg = string.Empty;
            var projectName = Utils.FileNameWithoutExtension(this.txtImportFile.Text);
            this.projectNameTextBox.Text = Utils.CleanFileName2(projectName, 100, out errorMsg);
            this.CheckProjectPath();
          }
          this.EnableButtons();
          this.btnSaveProject.Focus();
        }
      }
    }

    private void btnBrowseForFile_Click(object sender, System.EventArgs e) {
      this.BrowseForFile();
    }

    /// <summary>
    /// Without an import file, a presenter, or a derived path when no name was typed, the click
    /// does nothing.
    /// </summary>
    private void btnSaveProject_Click(object sender, System.EventArgs e) {
      if(string.IsNullOrEmpty(this.txtImportFile.Text) || this._presenter == null || (string.IsNullOrEmpty(this._filepath) && !this._projectNameSetByUser)) {
        return;
      }

      // Example: _filepath C:\Projects\family.ftm and no typed name give name "family" and folder
      // C:\Projects.
      var projectName = this._projectNameSetByUser ? this.projectNameTextBox.Text : IO.Path.GetFileNameWithoutExtension(this._filepath);
      var projectPath = this._projectNameSetByUser ? this.dialogFolderBrowse.SelectedPath : IO.Path.GetDirectoryName(this._filepath);
      string retVal = null;
      var orgProjectNameSetByUser = this._projectNameSetByUser;

      try {
        // The user-set flag is cleared for the attempt and restored in finally if the import
        // returns no path.
        this._projectCreated = true;

        // new project name is created and used, so this._projectNameSetByUser can be set to false again
        this._projectNameSetByUser = false;

        Utils.CheckIfPathForFileExists(this._filepath, true);

        var orgMem = _useMemoryDatabase;
        _useMemoryDatabase = true;
        retVal = _importFilePanelController.Import(orgMem, this.txtImportFile.Text, projectPath, projectName);
        if(retVal != null)
          _filepath = retVal;
      } catch(IO.DirectoryNotFoundException) {
        // DirectoryNotFoundException derives from IOException, so it must be caught here before
        // the general handler, which would otherwise show the file-exists message.
        _ = System.Windows.Forms.MessageBox.Show(GlobalStrings.CannotAccessDefaultProjectDestination, GlobalStrings.CannotCreateTree,
          System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
      } catch(System.Exception ex) {
        if(ex is IO.IOException || ex is UnauthorizedAccessException) {
          _ = System.Windows.Forms.MessageBox.Show(GlobalStrings.PlanImportError_FileAreadyExist, GlobalStrings.PlanImportError,
            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
        } else {
          _ = System.Windows.Forms.MessageBox.Show(ex.Message, GlobalStrings.PlanImportError,
            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }
      } finally {
        // A non-null result means the import produced a project, so the panel is cleared for the
        // next one.
        if(retVal != null) {
          this.ClearDisplayFields();
        } else {
          this._projectCreated = false;
          this._projectNameSetByUser = orgProjectNameSetByUser; // if opening peb failed we want to restore values for UI
        }
      }
    }

    /// <summary>
    /// Reopens the folder dialog until a folder passes TestFileCreation or the user cancels; a
    /// failing folder resets the selection to the project folder before the dialog shows again.
    /// </summary>
    private void btnSelectPath_Click(object sender, System.EventArgs e) {
      if(!string.IsNullOrEmpty(this.txtImportFile.Text)) {
        if(this._presenter != null) {
          if(string.IsNullOrEmpty(dialogFolderBrowse.SelectedPath)) {
                dialogFolderBrowse.SelectedPath = Settings.Default.ProjectFolder;
          }
          while(this.dialogFolderBrowse.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
            if(Utils.TestFileCreation(dialogFolderBrowse.SelectedPath)) {
              // Without a typed name the path is derived again from the import file; with one,
              // location becomes folder plus name plus extension.
              if(!this._projectNameSetByUser || this.projectNameTextBox.Text == string.Empty) {
                this.projectLocationTextBox.Text = Utils.PathRemoveSeparator(this.txtImportFile.Text);
                this.projectNameTextBox.Text = Utils.FileNameWithoutExtension(this.txtImportFile.Text);
                this.CheckProjectPath();
              } else {
                this.projectLocationTextBox.Text = IO.Path.Combine(this.dialogFolderBrowse.SelectedPath, string.Format("{0}.{1}", this.projectNameTextBox.Text, Settings.Default.ProjectExtension));
              }
              break;
            } else {
              this.dialogFolderBrowse.SelectedPath = Settings.Default.ProjectFolder;
            }
          }
        }
      }
    }

    /// <summary>
    /// Only an untyped name is remembered, so once the user has typed, later focus changes keep the
    /// first value for comparison.
    /// </summary>
    private void txtProjectName_Enter(object sender, EventArgs e) {
      if(!this._projectNameSetByUser) {
        this._projectNameOrig = this.projectNameTextBox.Text;
      }
    }

    /// <summary>
    /// A blank or whitespace name is regenerated from the import file through CheckProjectPath.
    /// </summary>
    private void txtProjectName_Leave(object sender, EventArgs e) {
      if(string.IsNullOrEmpty(this.projectNameTextBox.Text.Trim())) {
        this.CheckProjectPath();
      } else {
        if(this._projectNameSetByUser) {
              this.projectLocationTextBox.Text = IO.Path.Combine(this.dialogFolderBrowse.SelectedPath, string.Format("{0}.{1}", this.projectNameTextBox.Text, Settings.Default.ProjectExtension));
        }
      }
    }

    /// <summary>
    /// Modifier keys are ignored; example: original "family" edited to "family2" sets the user-set
    /// flag, while retyping "family" does not.
    /// </summary>
    private void txtProjectName_KeyUp(object sender, KeyEventArgs e) {
      if(!this._projectCreated && !this._projectNameSetByUser && !e.Control && !e.Alt && !e.Shift) {
        if(this.projectNameTextBox.Text.Length > 0 && this.projectNameTextBox.Text != this._projectNameOrig)
          this._projectNameSetByUser = true;
      }
    }

    /// <summary>
    /// Each new parent gets a Resize subscription that calls ResizeControls.
    /// </summary>
    private void Parent_Changed(object sender, System.EventArgs e) {
      if(this.Parent != null) {
        this.Parent.Resize += this.Parent_Resize;
      }
    }

    private void Parent_Resize(object sender, System.EventArgs e) {
      this.ResizeControls();
    }

    /// <summary>
    /// The box is read-only, so any unmodified key or Ctrl+V opens the file browser instead of
    /// editing, and the keystroke itself is suppressed.
    /// </summary>
    private void txtImportFile_KeyDown(object sender, KeyEventArgs e) {
      if(!e.Control && !e.Alt && !e.Shift || e.Control && e.KeyCode == Keys.V) {
        e.SuppressKeyPress = true;
        this.BrowseForFile();
      }
    }

    private void projectLocationTextBox_KeyDown(object sender, KeyEventArgs e) {
      if(!e.Control && !e.Alt && !e.Shift || e.Control && e.KeyCode == Keys.V) {
        e.SuppressKeyPress = true;
        this.btnSelectPath_Click(null, null);
      }
    }

    /// <summary>
    /// Return in the name box first applies the typed name to the location, as leaving the box
    /// would, then runs the save.
    /// </summary>
    private void projectNameTextBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
      if(!e.Control && !e.Alt && !e.Shift && e.KeyCode == Keys.Return) {
        var orgSetByUser = _projectNameSetByUser;
        if(_projectNameSetByUser)
          txtProjectName_Leave(this, null);

        if(!orgSetByUser || (orgSetByUser == _projectNameSetByUser))
          btnSaveProject_Click(this.projectNameTextBox, null);
      }

    }

    /// <summary>
    /// Both boxes share this handler but only the name box is cleaned; Text is reassigned only when
    /// CleanFileName2 reports an error, and that assignment raises this handler again.
    /// </summary>
    private void textbox_TextChanged(object sender, EventArgs e) {
      var str = projectNameTextBox.Text;
      var clean = "";
      if(str.Length > 0) {
        string errorMsg = string.Empty;
        clean = Utils.CleanFileName2(str, 100, out errorMsg, true);
        if(!string.IsNullOrEmpty(errorMsg))
          this.projectNameTextBox.Text = clean;
      }
      this.EnableButtons();
    }

    private void projectNameTextBox_KeyDown(object sender, KeyEventArgs e) {

      if(_useMemoryDatabase) {
        _useMemoryDatabase = !(e.Control && e.Shift && e.KeyCode == Keys.I);
        if(!_useMemoryDatabase)
          MessageBox.Show(GlobalStrings.LowMemoryImport, GlobalStrings.LowMemoryImportTitle, MessageBoxButtons.OK);
      }
    }


  }
}
