/*
 * A modal Windows Forms dialog that collects a project name, builds a full file path from a
 * project folder, the name and the configured project extension, and validates that path before
 * closing with OK. The folder comes from settings unless a caller sets ProjectPath first. The name
 * is cleaned as the user types, and OK is enabled only while the box is nonempty. Pressing OK runs
 * the checks, and the first failing check shows a message box and keeps the dialog open. F1 and
 * the help button both open help for the form's own keyword.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.IO;

using FTM.Shared;

namespace FTM.UI.PlanModule
{
	/// <summary>
	/// Form used when renaming databases and adding new databases
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public class RenameDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Null until set or first read; the getter then caches the settings folder, so a later
		/// change to the setting does not affect this dialog instance.
		/// </summary>
		string _projectPath;
		public string ProjectPath 
		{
			get 
			{
				if( _projectPath == null )
				{
					_projectPath = Settings.Default.ProjectFolder;
				}
				return _projectPath;
			}
			set 
			{
				_projectPath = value;
			}
		}

		public string ProjectName
		{
			get
			{
				return txtProjectName.Text;
			}
			set
			{
				txtProjectName.Text = value;
				// Selecting all the text lets the user replace a suggested name just by typing.
				txtProjectName.SelectAll();
			}
		}

		public string FullProjectName
		{
			get 
			{
				// Uses the text as it stands, so surrounding blanks count until CheckProjectName
				// trims them.
				return GetFullProjectName( ProjectPath, txtProjectName.Text );
			}
		}

        public bool IsCurrentProject { get { return _isCurrentProject; } set { _isCurrentProject = value; } }
        private bool _isCurrentProject = true;

        #region WindowsFormCode

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Label labelNewProjectName;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private FTM.UI.Common.ProjectNameTextBox txtProjectName;
        private System.Windows.Forms.Button bthHelp;
        private HelpProvider helpProvider;

		public RenameDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            helpProvider.HelpNamespace = Utils.GetHelpFilePath();
        }

        //Hotkey for help
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The base runs first so normal shortcut handling still happens; F1 is then reported
            // as handled whatever the base returned.
            bool bRet = base.ProcessCmdKey(ref msg, keyData);
            if (keyData == Keys.F1)
            {
                // Passing nulls works because the help handler ignores its arguments.
                bthHelp_Click(null, null);
                bRet = true;
            }

            return bRet;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenameDialog));
            this.labelNewProjectName = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.txtProjectName = new FTM.UI.Common.ProjectNameTextBox();
            this.bthHelp = new System.Windows.Forms.Button();
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            this.SuspendLayout();
            // 
            // labelNewProjectName
            // 
            resources.ApplyResources(this.labelNewProjectName, "labelNewProjectName");
            this.helpProvider.SetHelpKeyword(this.labelNewProjectName, resources.GetString("labelNewProjectName.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.labelNewProjectName, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("labelNewProjectName.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.labelNewProjectName, resources.GetString("labelNewProjectName.HelpString"));
            this.labelNewProjectName.Name = "labelNewProjectName";
            this.helpProvider.SetShowHelp(this.labelNewProjectName, ((bool)(resources.GetObject("labelNewProjectName.ShowHelp"))));
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.helpProvider.SetHelpKeyword(this.btnOk, resources.GetString("btnOk.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.btnOk, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("btnOk.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.btnOk, resources.GetString("btnOk.HelpString"));
            this.btnOk.Name = "btnOk";
            this.helpProvider.SetShowHelp(this.btnOk, ((bool)(resources.GetObject("btnOk.ShowHelp"))));
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.helpProvider.SetHelpKeyword(this.btnCancel, resources.GetString("btnCancel.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.btnCancel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("btnCancel.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.btnCancel, resources.GetString("btnCancel.HelpString"));
            this.btnCancel.Name = "btnCancel";
            this.helpProvider.SetShowHelp(this.btnCancel, ((bool)(resources.GetObject("btnCancel.ShowHelp"))));
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // txtProjectName
            // 
            resources.ApplyResources(this.txtProjectName, "txtProjectName");
            this.helpProvider.SetHelpKeyword(this.txtProjectName, resources.GetString("txtProjectName.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.txtProjectName, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("txtProjectName.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.txtProjectName, resources.GetString("txtProjectName.HelpString"));
            this.txtProjectName.LeaveOnEnter = true;
            this.txtProjectName.Name = "txtProjectName";
            this.txtProjectName.ResetTextOnEscape = true;
            this.helpProvider.SetShowHelp(this.txtProjectName, ((bool)(resources.GetObject("txtProjectName.ShowHelp"))));
            this.txtProjectName.TextChanged += new System.EventHandler(this.txtProjectName_TextChanged);
            this.txtProjectName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtProjectName_KeyDown);
            // 
            // bthHelp
            // 
            resources.ApplyResources(this.bthHelp, "bthHelp");
            this.helpProvider.SetHelpKeyword(this.bthHelp, resources.GetString("bthHelp.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.bthHelp, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("bthHelp.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.bthHelp, resources.GetString("bthHelp.HelpString"));
            this.bthHelp.Name = "bthHelp";
            this.helpProvider.SetShowHelp(this.bthHelp, ((bool)(resources.GetObject("bthHelp.ShowHelp"))));
            this.bthHelp.UseVisualStyleBackColor = true;
            this.bthHelp.Click += new System.EventHandler(this.bthHelp_Click);
            // 
            // helpProvider
            // 
            resources.ApplyResources(this.helpProvider, "helpProvider");
            // 
            // RenameDialog
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.bthHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.txtProjectName);
            this.Controls.Add(this.labelNewProjectName);
            this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.helpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RenameDialog";
            this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
        #endregion

        private static string GetFullProjectName(string path, string name)
        {
            // Example: path D:\Plans and name Budget give D:\Plans\Budget. followed by
            // ProjectExtension; Path.Combine adds the separator when the path lacks one.
            return Path.Combine(path, string.Format("{0}.{1}", name, Settings.Default.ProjectExtension));
        }

		bool CheckProjectName()
		{
			//Remove blanks at the begin and at end
			txtProjectName.Text = txtProjectName.Text.Trim();

			// The checks run in order and stop at the first failure, so at most one message
			// appears per call.
			bool checkPassedSuccessfully = true;
			if( txtProjectName.Text.Length == 0 )
			{
				MessageBox.Show( string.Format( GlobalStrings.PlanRenameDB_NameEmpty, txtProjectName.Text),
							     GlobalStrings.PlanRenameDB,
							     MessageBoxButtons.OK,
							     MessageBoxIcon.Exclamation ); 
				checkPassedSuccessfully = false;
			}
			else if(260 < FullProjectName.Length || 248 < ProjectPath.Length)
			{
				// Reached when the full path is over 260 characters or the folder alone is over
				// 248; an empty name has already been rejected above.
				MessageBox.Show( string.Format( GlobalStrings.PlanRenameDB_TooLong, txtProjectName.Text),
		                         GlobalStrings.PlanRenameDB,
					             MessageBoxButtons.OK,
							     MessageBoxIcon.Exclamation ); 
				checkPassedSuccessfully = false;
			}
			else if( !Utils.IsFileNameValid(txtProjectName.Text) )
			{
				MessageBox.Show( string.Format( GlobalStrings.PlanRenameDB_InvalidCharacters, txtProjectName.Text),
							     GlobalStrings.PlanRenameDB,
							     MessageBoxButtons.OK,
							     MessageBoxIcon.Exclamation ); 
				checkPassedSuccessfully = false;
			}
			else if( File.Exists(FullProjectName) )
			{
				// Only an existing file blocks the name.
				MessageBox.Show( string.Format( GlobalStrings.PlanRenameDB_FileExist, txtProjectName.Text),
							     GlobalStrings.PlanRenameDB,
							     MessageBoxButtons.OK,
							     MessageBoxIcon.Exclamation ); 
				checkPassedSuccessfully = false;
			}
			return checkPassedSuccessfully;		
		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// On failure DialogResult stays unset, so the form remains open for correction.
			if( CheckProjectName())
			{
				DialogResult = DialogResult.OK;
			}
		}

		private void txtProjectName_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if( e.KeyCode == Keys.Return )
			{
				// The result is discarded here; only btnOk_Click closes the dialog.
				CheckProjectName();
			}
		}

        private void txtProjectName_TextChanged(object sender, System.EventArgs e)
        {
        	string file = txtProjectName.Text;
        	if (file.Length > 0)
        	{
    			string fixedFile = string.Empty;
    			// Assigning the cleaned text back re-enters this handler, which then runs on the
    			// cleaned text.
    			file = FTM.Shared.Utils.CleanFileName2(file, 100, out fixedFile, true);
    			if (!string.IsNullOrEmpty(fixedFile))
    			{
    				// Only assign back to txtProjectName if changes were made
    				txtProjectName.Text = file.Trim();
    			}
        	}

            // Runs after cleaning, so a name cleaned down to nothing disables OK.
            btnOk.Enabled = txtProjectName.Text.Length != 0;
        }

        private void bthHelp_Click(object sender, System.EventArgs e)
        {
            // Help opens with the navigator and keyword registered for the form itself, not the
            // focused control.
            HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));
        }
    }
}
