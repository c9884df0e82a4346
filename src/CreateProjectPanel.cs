/*
 * Collects the root person's name, sex, birth date and birth place and both parents' names, then
 * asks the presenter to create a new project file from them. Entering a non-empty root name
 * enables the project name, location and save controls and fills in a default project name, which
 * CheckProjectPath turns into a free file path in the folder held by dialogFolderBrowse. The
 * fields _filepath, _userTypedProjectName and _projectCreated carry state between the project-name
 * key handlers and the save click. Several handlers call _presenter without a null check, so
 * Presenter must be set before the user can edit names or dates. Family names that are entered
 * feed a shared fast-fill suggestion list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.UI.Common;
using MyFamily.Shared.Interfaces;
using FTM.Data.DB;
using FTM.Data.DF.DataObjectProvider;

namespace FTM.UI.PlanModule
{
    [ToolboxItem(false)]
    public partial class CreateProjectPanel : UserControl, INewProjectPanel 
    {
        private PlanNewProjectPanelPresenter _presenter;
        /// <summary>
        /// Full path of the file to create. CheckProjectPath sets it, and so does the save click
        /// when the name was typed. Save goes ahead only when it is non-empty.
        /// </summary>
        private string _filepath;
        /// <summary>
        /// Set just before CreateNewProject runs and reset on every failure path and by
        /// ClearDisplayFields. While it is true, KeyUp does not mark the project name as typed.
        /// </summary>
        private bool _projectCreated;
		/// <summary>
		/// When true, save builds the path straight from the typed name and may overwrite an
		/// existing file. When false, the path comes from CheckProjectPath, which picks a free file
		/// name.
		/// </summary>
		private bool _userTypedProjectName;

        /// <summary>
        /// Distinct family names taken from the root person's and father's names, in the order they
        /// were entered.
        /// </summary>
        private List<string> _nameData;
        /// <summary>
        /// Cached suggestions for the fill prefix that was current when the cache was built.
        /// AddToFastFillSource clears it, so the next fast-fill request rebuilds it from _nameData.
        /// </summary>
        private AutoCompleteStringCollection _fastFillData;
        
        //
        //Constructor
        //
        #region
        public CreateProjectPanel()
        {
			// Each time the panel gets a parent, Parent_Changed subscribes to that parent's Resize
			// event.
			this.ParentChanged += Parent_Changed;
            InitializeComponent();

            this.infoPicture.BackgroundImage = GlobalResources.infoIcon_sm;
            SetToolTip();

            // These override the designer's false values for all three name boxes.
            txtYouName.AllowEmptyName = true;
            txtFatherName.AllowEmptyName = true;
            txtMotherName.AllowEmptyName = true;

			txtYouName.IgnorePromptMeSettings = true;
			txtFatherName.IgnorePromptMeSettings = true;
			txtMotherName.IgnorePromptMeSettings = true;
			_nameData = new List<string>();
			_fastFillData= new AutoCompleteStringCollection();
			// All three name boxes share one handler and one suggestion collection.
			txtYouName.FastFillBox.ReadyForFastFill += FastFillPersonName;
			txtMotherName.FastFillBox.ReadyForFastFill += FastFillPersonName;
			txtFatherName.FastFillBox.ReadyForFastFill += FastFillPersonName;
			txtYouName.NameChanged += YouNameChanged;
            txtFatherName.NameChanged += txtFatherName_NameChanged;
            txtMotherName.NameChanged += txtMotherName_NameChanged;
			this.txtYouBirthDate.ErrorStatusUpdated += new EventHandler<FTM.Shared.EventArgs<MyFamily.Shared.DateParseError>>(this.txtYouBirthDate_ErrorStatusUpdated);
            

            // Order matters: btnSaveProject_Click maps index 0 to Male and 1 to Female. Any other
            // index, including Unknown at 2 or no selection (-1), saves as Unknown.
            comboYouSex.Items.Clear();
            comboYouSex.Items.Add(MyFamily.Shared.SexFormatInfo.Format(Sex.Male));
            comboYouSex.Items.Add(MyFamily.Shared.SexFormatInfo.Format(Sex.Female));
            comboYouSex.Items.Add(MyFamily.Shared.SexFormatInfo.Format(Sex.Unknown));

            // SelectedPath doubles as the current target folder for CheckProjectPath,
            // txtProjectName_TextChanged and the save click.
            dialogFolderBrowse.SelectedPath = Settings.Default.ProjectFolder;
    
            SetDisplayColors();
        }
        #endregion
        //
        //Properties
        //
        #region
        /// <summary>
        /// Gets or Sets the presenter of this panel
        /// </summary>
        public PlanNewProjectPanelPresenter Presenter
        {
            get
            {
                return _presenter;
            }
            set
            {
                _presenter = value;
            }
        }
        #endregion

        private void txtYouBirthDate_ErrorStatusUpdated(object sender, FTM.Shared.EventArgs<MyFamily.Shared.DateParseError> e)
        {
           // Forwards the parse error together with the current root name and the date control
           // that raised it.
           _presenter.BirthDateParseError(txtYouName.PersonName, e.Data, sender as Control);
        }

        //
        //Methods
        //
        #region
        void INewProjectPanel.PreferencesChanged(FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged info)
        {
            // Resetting to the settings folder drops any folder the user picked. If a project name
            // exists, its path is worked out again in the new folder.
            dialogFolderBrowse.SelectedPath = Settings.Default.ProjectFolder;
			if (!string.IsNullOrEmpty(txtProjectName.Text))
			{
				CheckProjectPath();
			}

            // info is a flag set, so only the DisplayColorsChanged bit decides whether colors are
            // reapplied.
            if ((info & FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged.DisplayColorsChanged) != 0)
            {
                SetDisplayColors();
            }
        }

        private void SetDisplayColors()
        {
            this.BackColor = FTM.Shared.Settings.Default.ControlLightColor;
            labelNewProjectDivider.BackColor = FTM.Shared.Settings.Default.ControlDarkColor;
        }

        private void SetToolTip()
        {
            // RemoveAll drops the tooltips the designer put on every control, leaving only the
            // info icon's tip. infoPicture_MouseLeave runs this again.
            this.infoTip.RemoveAll();
            this.infoTip.SetToolTip(this.infoPicture, FTM.Shared.GlobalStrings.PlanCreateInfoTip);
        }

        public void ResizeControls()
        {
        }
        
        /// <summary>
        /// Returns the panel to its starting state: all fields empty, project controls disabled and
        /// both flags false. A successful save calls it.
        /// </summary>
        public void ClearDisplayFields()
        {
            txtYouName.Clear();
            txtYouBirthDate.Clear();
            txtYouBirthPlace.Clear();

            txtFatherName.Clear();
            txtMotherName.Clear();

            // -1 leaves no sex selected, which saves as Unknown.
            comboYouSex.SelectedIndex = -1;

            txtProjectLocation.Text = "";
            txtProjectName.Text = "";
			txtProjectLocation.Enabled = false;
			txtProjectName.Enabled = false;
			btnSaveProject.Enabled = false;
			btnSaveProject.BackColor = SystemColors.ControlLight;
            btnSaveProject.Image = null;
            btnSaveProject.Font = this.Font;
			btnSelectPath.Enabled = false;
            _projectCreated = false;
            _userTypedProjectName = false;
		}

		private void CheckProjectPath()
		{
			// Asks Utils for an available file name in the selected folder, built from the project
			// name, the extension from settings and "-" as separator.
			_filepath = Utils.FindNextAvailableFileName(dialogFolderBrowse.SelectedPath, txtProjectName.Text, "." + Settings.Default.ProjectExtension, "-");
			txtProjectLocation.Text = Utils.PathRemoveSeparator(_filepath);
			// The project name box is rewritten from the chosen path, so it shows whatever name
			// was picked. This fires TextChanged, which refreshes the location label.
			txtProjectName.Text = Utils.FileNameWithoutExtension(_filepath);
		}

		private void YouNameChanged(object sender, EventArgs e)
        {
			AddToFastFillSource(txtYouName.PersonName);
			// A non-empty root name enables the project controls; a null or empty name disables
			// them again.
			if (txtYouName.PersonName != null && txtYouName.PersonName.ToString().Length > 0)
			{
				txtProjectLocation.Enabled = true;
				txtProjectName.Enabled = true;
				btnSaveProject.Enabled = true;
				btnSaveProject.BackColor = Settings.Default.ButtonOrangeLightDark;
                btnSaveProject.Font = new Font(this.Font.FontFamily, this.Font.Size, this.Font.Style | FontStyle.Bold);
				btnSelectPath.Enabled = true;

				// A default only replaces empty or placeholder text, so a name already in the box
				// survives later edits to the root name. For example, with no family name and
				// given name "Anne", the project name becomes the cleaned "Anne", at most 100
				// characters.
				if (txtProjectName.Text == string.Empty || txtProjectName.Text == GlobalStrings.ProjectName)
				{
					_userTypedProjectName = false;
					string discarded = string.Empty;
					string defaultProjectName = !string.IsNullOrEmpty(txtYouName.PersonName.FamilyName) ? txtYouName.PersonName.FamilyName  : txtYouName.PersonName.GivenName;
					txtProjectName.Text = Utils.CleanFileName2(defaultProjectName, 100, out discarded);
					CheckProjectPath();
				}
  				// The improbable-name check runs on every change that leaves a non-empty root
  				// name.
  				_presenter.CheckForImprobableName(txtYouName);
			}
			else
			{
				txtProjectLocation.Enabled = false;
				txtProjectName.Enabled = false;
				btnSaveProject.Enabled = false;
				btnSaveProject.BackColor = SystemColors.ControlLight;
                btnSaveProject.Image = null;
                btnSaveProject.Font = this.Font;
                btnSelectPath.Enabled = false;
            }

        }

        private void Parent_Changed(object sender, EventArgs e)
        {
            if (this.Parent != null)
            {
                this.Parent.Resize += Parent_Resize;
            }
        }

        private void Parent_Resize(object sender, EventArgs e)
        {
            ResizeControls();
        }

        private void btnSaveProject_Click(object sender, EventArgs e)
        {
			// The presenter can veto creation before anything else is checked.
			if (_presenter.CanNewProjectBeCreatedNow() == false)
			{
				return;
			}
            // A typed name skips FindNextAvailableFileName. With folder F, name "Smith" and
            // extension ftm, the path is F\Smith.ftm, and if that file exists the user must
            // confirm overwriting it.
            if (_userTypedProjectName)
                {
                    string discarded;
				    string userFilename = Utils.CleanFileName2(
					    this.txtProjectName.Text, 100, out discarded, true);
				    string selectedfilenamewithText = String.Format(@"{0}\{1}.{2}", dialogFolderBrowse.SelectedPath, userFilename, Settings.Default.ProjectExtension);
				    if (File.Exists(selectedfilenamewithText))
				    {
					    if (MessageBox.Show(String.Format(FTM.Shared.GlobalStrings.PlanTreeExistsWarningFormat, this.txtProjectName.Text), FTM.Shared.GlobalStrings.PlanTreeExistsCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
					    {
						    _presenter.DoDeleteFtmFile(selectedfilenamewithText);
						    // If the file is still there after the delete request, the save stops
						    // rather than overwrite it.
						    if (File.Exists(selectedfilenamewithText))
						    {
							    return;
						    }
						    _filepath = selectedfilenamewithText;
					    }
					    else
					    {
						    return;
					    }
                    }
				    else
				    {
					    _filepath = selectedfilenamewithText;
				    }
			    }

            // When the name was not typed, _filepath holds the last CheckProjectPath result. It
            // stays empty if that never ran, and then nothing is created.
            if (txtYouName.PersonName != null && _presenter != null && !string.IsNullOrEmpty(_filepath))
            {
                Sex youSex = Sex.Unknown;
                if (comboYouSex.SelectedIndex == 0)
                {
                    youSex = Sex.Male;
                }
                else if (comboYouSex.SelectedIndex == 1)
                {
                    youSex = Sex.Female;
                }

                // Every failure branch below sets this back to false.
                _projectCreated = true;

                Utils.CheckIfPathForFileExists(_filepath, true);

                try
                {
                     if (_presenter.CreateNewProject( _filepath, true, txtYouName.PersonName, youSex,
                                        txtYouBirthDate.Date,
                                        txtYouBirthPlace.PlaceNameString, txtYouBirthPlace.PlaceName,
                                        txtFatherName.PersonName, txtMotherName.PersonName,
                                        txtYouName.FixesToMake, txtFatherName.FixesToMake, txtMotherName.FixesToMake ))
                    {
                

                         // ClearDisplayFields also disables the project controls and resets both
                         // flags.
                         ClearDisplayFields();
                     }
                    else
                    {
                        _projectCreated = false;
                    }
                                        
                }
                catch (UnauthorizedAccessException )
                {
                    // Each failure shows a message and leaves the entered fields in place, so the
                    // user can change them and save again.
                    MessageBox.Show(String.Format(GlobalStrings.CannotCreateAFileInBecauseYouDoNotHaveRightsInThatDirectory, Path.GetDirectoryName(_filepath)), GlobalStrings.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    _projectCreated = false; 
                }
				catch (FtmDbException)
				{
					MessageBox.Show(string.Format(GlobalStrings.CannotCreateFileInvalidCharacters, _filepath), GlobalStrings.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					_projectCreated = false; 
				}
                catch (DirectoryNotFoundException )
                {
                    MessageBox.Show(GlobalStrings.CannotAccessDefaultProjectDestination, GlobalStrings.CannotCreateTree, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    _projectCreated = false;
                           
                }
                catch (DataIsNotAvailableException)
                {
					MessageBox.Show(GlobalStrings.CannotAccessDefaultProjectDestination, GlobalStrings.CannotCreateTree, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					_projectCreated = false;
				}
            }
            if (_projectCreated)
            {
                txtProjectLocation.Enabled = false;
                txtProjectName.Enabled = false;
                btnSaveProject.Enabled = false;
                btnSaveProject.BackColor = SystemColors.ControlLight;
                btnSaveProject.Image = null;
                btnSaveProject.Font = this.Font;
                btnSelectPath.Enabled = false;
            }
        }

        /// <summary>
        /// Keeps showing the folder dialog until the user cancels or picks a folder where
        /// Utils.TestFileCreation succeeds. After a failed test the selection goes back to the
        /// settings folder before the dialog reopens.
        /// </summary>
        private void btnSelectPath_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.txtYouName.PersonName != null && _presenter != null)
                {
                    if (string.IsNullOrEmpty(dialogFolderBrowse.SelectedPath))
                    {
                        dialogFolderBrowse.SelectedPath = Settings.Default.ProjectFolder;
                    }

                    while (dialogFolderBrowse.ShowDialog() == DialogResult.OK)
                    {
                        if (Utils.TestFileCreation(dialogFolderBrowse.SelectedPath))
                        {
                            CheckProjectPath();
                            break;
                        }
                        else
                        {
                            dialogFolderBrowse.SelectedPath = Settings.Default.ProjectFolder;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void txtMotherName_NameChanged(object sender, EventArgs e)
        {
            _presenter.CheckForImprobableName(this.txtMotherName);
        }

        private void txtFatherName_NameChanged(object sender, EventArgs e)
        {
            _presenter.CheckForImprobableName(this.txtFatherName);
            // The father's family name joins the suggestions; mother name changes only run the
            // improbable-name check.
            AddToFastFillSource(this.txtFatherName.PersonName);
        }

		private void AddToFastFillSource(IPersonName name)
		{
			if (name != null)
			{
				// Duplicates are ignored. Adding a new name clears the cached suggestions so they
				// are rebuilt on the next request.
				if (!_nameData.Contains(name.FamilyName))
				{
					_nameData.Add(name.FamilyName);
					_fastFillData.Clear();
				}
			}
		}

		private void FastFillPersonName(object sender, EventArgs<FastFillInfo> e)
		{
			FastFillTextBox textBox = sender as FastFillTextBox;
			if (textBox == null)
			{
				return;
			}

			// The cache is rebuilt only when it is empty, using the prefix of that request, and it
			// is reused for later prefixes until a name is added. For example, with "Smith" and
			// "Smythe" stored, the prefix "sm" matches both, case-insensitively. FindAll is used
			// only for its side effect.
			if (_nameData.Count > 0 && _fastFillData.Count == 0)
			{
				_fastFillData.Clear();
				_nameData.FindAll((s => 
				{ 
					if (s.StartsWith(e.Data.FillPart, StringComparison.OrdinalIgnoreCase)) 
					{
						_fastFillData.Add(e.Data.CreateFillSuggestion(s)); 
						return true; 
					} 
					return false;
				} ));
			}
			// A text box only receives the collection when it holds at least one suggestion.
			if (_fastFillData.Count > 0)
			{
				textBox.AutoCompleteCustomSource =_fastFillData;
			}
		}
		
        #endregion

		private void comboYouSex_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter is swallowed and sent on as Tab, moving focus to the next control.
			if (e.KeyChar == '\r')
			{ 
				e.Handled = true;
				SendKeys.Send("{TAB}");
			}
		}

		/// <summary>
		/// Event occurs when the user leaves (Tabs out of) the project name text box
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void txtProjectName_Leave(object sender, EventArgs e) 
		{
			if ((this.txtYouName.PersonName != null) && (_presenter != null))
			{
				// An empty or placeholder name is replaced by the default from the root person.
				// Any other name that the user did not type is run through CheckProjectPath again
				// for the current folder.
				if (this.txtProjectName.Text.Trim() == string.Empty || this.txtProjectName.Text == GlobalStrings.ProjectName)
				{
					_userTypedProjectName = false;
					string discarded = string.Empty;
					string defaultProjectName = string.IsNullOrEmpty(this.txtYouName.PersonName.FamilyName) ? this.txtYouName.PersonName.GivenName : this.txtYouName.PersonName.FamilyName;
					this.txtProjectName.Text = Utils.CleanFileName2(defaultProjectName, 100, out discarded);
					CheckProjectPath();
				}
				else
				{
					if (!_userTypedProjectName)
                    {
                       CheckProjectPath();
                    }
				}
			}
		}
		
		/// <summary>
		/// Event occurs when user activates project folder selection controls
		/// via the directory path text box
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void txtProjectLocation_KeyDown(object sender, KeyEventArgs e) 
		{
			// Any unmodified key, or Ctrl+V, is suppressed and opens the folder picker instead of
			// editing the path.
			if ( (e.Control == false && e.Alt == false && e.Shift == false) || (e.Control == true && e.KeyCode == Keys.V)) 
			{
				e.SuppressKeyPress = true;
				this.btnSelectPath_Click(null, null);
			}
		}

		/// <summary>
		/// Event occurs when any key is pressed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void txtProjectName_KeyUp(object sender, KeyEventArgs e) 
		{
			// The first unmodified key release before creation marks the name as typed; keys
			// pressed with Ctrl, Alt or Shift do not.
			if (!_projectCreated && !_userTypedProjectName && e.Control == false && e.Alt == false && e.Shift == false)
			{
				_userTypedProjectName = true;
			}
		}

		/// <summary>
		/// Event occurs when the user presses the return key in the project name text box
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void txtProjectName_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) 
		{
			if (e.Control == false && e.Alt == false && e.Shift == false && e.KeyCode == Keys.Return)
			{
				// This keeps the flag's value from before the Leave logic, which may reset it.
				bool _userTypedProjectSetByFunctionAtStart = _userTypedProjectName;
				if (_userTypedProjectName)
				{
					txtProjectName_Leave(this, null);
				}

				// Saves when the name was not typed, or when it is still marked typed after the
				// Leave logic. If Leave replaced an empty typed name with the default, the save is
				// skipped so the user sees that name first.
				if ((_userTypedProjectSetByFunctionAtStart == false) || (_userTypedProjectSetByFunctionAtStart == _userTypedProjectName))
				{
					btnSaveProject_Click(this.txtProjectName, null);
				}

			}
		}

        private void infoPicture_MouseLeave(object sender, EventArgs e)
        {
            SetToolTip();
        }

        private void txtYouBirthPlace_SizeChanged(object sender, EventArgs e)
        {
        }

        private void txtProjectName_TextChanged(object sender, EventArgs e)
        {
            string filename = txtProjectName.Text;
            string cleanName = string.Empty;

            if (!string.IsNullOrEmpty(filename))
            {
                string discarded = string.Empty;

                // If cleaning removed any characters, the text is rewritten, which runs this
                // handler once more with the clean name.
                cleanName = Utils.CleanFileName2(filename, 100, out discarded, true);
                if (!string.IsNullOrEmpty(discarded))
                {
                    txtProjectName.Text = cleanName;
                }
            }

            string path = dialogFolderBrowse.SelectedPath;
            try
            {
                if (!string.IsNullOrEmpty(cleanName))
                {
                    // With folder F, clean name "Smith" and extension ftm, the label shows
                    // F\Smith.ftm. An empty name shows only the folder.
                    path = Path.Combine(dialogFolderBrowse.SelectedPath, cleanName + "." + Settings.Default.ProjectExtension);
                }
                txtProjectLocation.Text = Utils.PathRemoveSeparator(path);
            }
            catch (Exception)
            {
                // If combining the path throws, the label falls back to the folder alone.
                txtProjectLocation.Text = Utils.PathRemoveSeparator(path);
            }
        }

	}
}
