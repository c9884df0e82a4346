/*
 * Collects export options in a modal Windows Forms dialog and runs a database export on a
 * background thread behind a progress dialog. The format combo sets _selectedFormat, which decides
 * which option checkboxes are enabled, the save extension, the suggested file name and later which
 * export provider RunExport builds. Clicking OK validates the optional password, settles GEDCOM
 * options, asks for a save path in a retry loop, rejects CD-ROM targets, then calls RunExport and
 * closes. RunExport configures the provider, chooses whole file, picked people or a saved list as
 * the person scope, and wires provider events that feed counts and progress into the progress
 * dialog until the worker thread sets its result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Text;
using MyFamily.Shared;
using MyFamily.Shared.Controls.Mapping;
using MyFamily.Shared.Files;
using MyFamily.Shared.Interfaces;

using FTM.Data;
using FTM.Data.NextDB;
using FTM.Data.NextDB.Converters;
using FTM.Import;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.UI.Common;
using FTM.UI.Common.PeopleCollection;
using FTM.UI.Common.PeopleCollection.Views;
using FTM.Export;
using FTM.Shared.Controls;
using FTM.UI.Common.PeopleCollection.ViewModels;
using FTM.UI.PlanModule.Properties;
using InstallerLib;
using Newtonsoft.Json;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;
using FTM.UI.Common.PeopleCollection.Utils;
using FTM.Data.DB;

namespace FTM.UI.PlanModule
{
	/// <summary>
	/// Hidden from the designer toolbox. The dialog is passed to SavedListsVM as its
	/// IPeopleFilterSupport host; of that interface only ShowPeopleFilterDialog does real work.
	/// </summary>
	[ToolboxItem(false)]
	public class ExportDialog : Form, IPeopleFilterSupport
	{
		/// <summary>
		/// Throttle step for count updates, recomputed by SetProgressRange as min(100, range /
		/// 100); zero means every update is shown.
		/// </summary>
		private int updateDivisor;
		/// <summary>
		/// Extension handed to the exporter as FileExt, kept in step with dlgSavePath.DefaultExt by
		/// SetDefaultFileExt and btnOK_Click, except that password ZIP output changes only the
		/// dialog extension while this stays ged, gedz or ftmb.
		/// </summary>
		private string _fileExt = "ftmb";

		#region Private Fields

		/// <summary>
		/// Open database; RunExport casts it to DataManager and the person dialogs cast its People
		/// to FtmPersonManager.
		/// </summary>
		private IDataService _db;
		/// <summary>
		/// Built fresh by each RunExport call for the chosen format; the progress handlers and
		/// CancelExport act on it while the worker thread runs.
		/// </summary>
		private ExportProvider _exporter;
		private GedcomDest _gedcomDest;
		/// <summary>
		/// Initial value only: comboExportFormat_SelectedIndexChanged overwrites it as soon as
		/// SetupFormatDropdown selects an item.
		/// </summary>
		private ExportFormats _selectedFormat = ExportFormats.FTM2012;
		/// <summary>
		/// Together with _gedcomDest, set in btnOK_Click before RunExport hands both to the GEDCOM
		/// provider.
		/// </summary>
		private GedcomCharSet _gedcomCharSet = GedcomCharSet.UTF8;
		/// <summary>
		/// Lazily created people picker, reused across openings so its FilterList survives;
		/// disposed in Dispose.
		/// </summary>
		private PeopleFilterDialog _pfd;
		/// <summary>
		/// People currently shown in listSelected, rebuilt by PopulatePersonList; RunExport exports
		/// this list in SelectedPersons mode.
		/// </summary>
		private List<IPerson> _filterList;
		/// <summary>
		/// People last picked in the filter dialog; unlike _filterList it is not replaced when a
		/// saved list is displayed, so switching back to the selected-people radio can restore it.
		/// </summary>
		private List<IPerson> _selectedPersons;
		/// <summary>
		/// Created per export by InitializeProgressDialog and null before the first export, which
		/// is why every progress handler checks it.
		/// </summary>
		private ProgressDialog progressDlg;
		/// <summary>
		/// Started and stopped around the provider run in ExportThread.
		/// </summary>
		internal Stopwatch _stopwatch;
		/// <summary>
		/// Chosen per format in RunExport and passed to InitExport.
		/// </summary>
		private bool _createZip;
		private SavedListsVM _savedListsVm;
		/// <summary>
		/// Latest running totals from the provider's increment events, written into the progress
		/// rows again when saving starts.
		/// </summary>
		private int _numInd = 0;
		private int _numFam = 0;
		private int _numSources = 0;
		private int _numMedia = 0;
		/// <summary>
		/// True while the constructor runs so the radio handlers ignore the Checked changes made
		/// there.
		/// </summary>
		private bool isInitializing = false;
		/// <summary>
		/// Maps every format, including the debug-only ones, to its display text; the combo shows
		/// only some of them, and comboExportFormat_SelectedIndexChanged maps the chosen text back
		/// to a format.
		/// </summary>
		private Dictionary<ExportFormats, string> exportFormatStrings;
		/// <summary>
		/// Set by SetChkOnlySelectedItems while it writes the checkbox, so the change handler does
		/// not record that write as the user's choice.
		/// </summary>
		private bool _chkOnlySelectedItemsWorking;
		/// <summary>
		/// Set when the saved-filter radio is left for the selected-people radio; OpenSelectPeople
		/// uses it to return to saved-filter mode if the person list stays empty.
		/// </summary>
		private bool savedFilterPreviouslySelected;
		/// <summary>
		/// Not a WinForms ErrorProvider: maps each password box to its current validation message,
		/// null when valid. chkEnablePassword_CheckedChanged adds both keys, which
		/// IsPasswordInputValid relies on because the dictionary indexer throws for a missing key.
		/// </summary>
		private Dictionary<TextBox, string> errorProvider = new Dictionary<TextBox, string>(2);

		#endregion

		#region Designer Fields

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.SaveFileDialog dlgSavePath;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnSelect;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListBox listSelected;
		private System.Windows.Forms.RadioButton radioSelected;
		private System.Windows.Forms.RadioButton radioAll;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox comboExportFormat;
		private System.Windows.Forms.CheckBox chkIncludePrivateFacts;
		private System.Windows.Forms.CheckBox chkIncludePrivateNotes;
		private System.Windows.Forms.CheckBox chkIncludeMediaFiles;
		private System.Windows.Forms.CheckBox chkIncludeTasks;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.CheckBox chkPrivatizeLivingPeople;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.HelpProvider helpProvider;
		private System.Windows.Forms.CheckBox chkOnlySelectedItems;
		private System.Windows.Forms.CheckBox chkIncludePublications;
		private System.Windows.Forms.CheckBox chkIncludePrivateMedia;
		private System.Windows.Forms.CheckBox chkEnablePassword;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.TextBox txtConfirmPassword;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Panel panelPasswordEntering;
		private System.Windows.Forms.Panel panelPassworAndConfirm;
		private System.Windows.Forms.Label labelPasswordInvalid;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton radioSavedFilter;
		/// <summary>
		/// Hosts the WPF SavedListsCombobox built in the constructor; enabled only while the
		/// saved-filter radio is checked.
		/// </summary>
		private System.Windows.Forms.Integration.ElementHost elementHost;
		/// <summary>
		/// Hidden by the constructor, yet RunExport still passes its Checked state to the exporter.
		/// </summary>
		private System.Windows.Forms.CheckBox chkApplyWatermark;
		private System.Windows.Forms.Label labelApplyWatermark;
		private System.Windows.Forms.CheckBox chkIncludeStickyNotes;

		#endregion

		/// <summary>
		/// Order matters: InitializeComponent must create the controls before SetupFormatDropdown
		/// selects a format, and that selection raises comboExportFormat_SelectedIndexChanged,
		/// which already uses _db and dlgSavePath. isInitializing stays true through the saved-list
		/// setup so radio changes made by SetToThesePersons run no handler logic.
		/// </summary>
		public ExportDialog(IDataService db, WorkItem wi, IList<IPerson> selectedPersons)
		{
			isInitializing = true;

			_db = db;
			WorkItem = wi;

			InitializeComponent();
			SetupFormatDropdown();
			// Replaces the name suggested by the combo handler with a fresh date-stamped one built
			// from the database file name.
			SetExportFileName(true);

			// Starter edition forces living people to be privatized and hides publications; the
			// format combo has already defaulted to GEDCOM for it.
			if (RegistryManager.IsStarterEdition)
			{
				this.chkPrivatizeLivingPeople.Checked = true;
				chkIncludePublications.Checked = false;
				chkIncludePublications.Visible = false;
			}

			helpProvider.HelpNamespace = FTM.Shared.Utils.GetHelpFilePath();

			// Preselected people switch the dialog to selected-people mode; the radio handler does
			// nothing here because isInitializing is set.
			if (null != selectedPersons)
			{
				SetToThesePersons(selectedPersons);
			}

			// Saved-lists view model with this dialog as its filter host; its selection changes
			// refresh listSelected through SavedListsVm_SelectedItemChanged.
			this._savedListsVm = new SavedListsVM(this._db, this, false);
			this._savedListsVm.Privatized = db.IsReadOnly;
			this._savedListsVm.SelectedItemChanged += this.SavedListsVm_SelectedItemChanged;

			var w = new SavedListsCombobox
				{
					EnableWinFormStyle = true, EnableFirstItemButton = false, DataContext = this._savedListsVm
				};

			this.elementHost.Child = w;
			// The saved-list combo starts disabled; radioSavedFilter_CheckedChanged enables it.
			this.elementHost.Enabled = false;

			this.radioSavedFilter.Enabled = this._savedListsVm.HasFilters;

			// With no saved filters a placeholder item carrying the 'no saved filters' text is
			// inserted and selected so the combo is not blank; IsStubFilterItem lets RunExport and
			// the list handler treat it as no selection.
			if (!this._savedListsVm.HasFilters)
			{
				this.StubFilterItem = new FilterItem { FilterTitle = FTM.UI.PlanModule.Properties.Resources.ExportDialogNoSavedFilters };
				this._savedListsVm.Filters.Insert(0, this.StubFilterItem);
				this._savedListsVm.SelectedFilter = this.StubFilterItem;
			}
			else
			{
				// Otherwise the first real saved filter is preselected.
				this._savedListsVm.SelectedFilter = this._savedListsVm.RealDataFilter.First();
			}

			// radioAll is checked by default in the designer, so the list stays disabled unless
			// preselected people switched the radio.
			this.listSelected.Enabled = !this.radioAll.Checked;

			isInitializing = false;

			// The watermark option is hidden, leaving it at its unchecked default.
			chkApplyWatermark.Visible = false;
			labelApplyWatermark.Visible = false;
		}

		public WorkItem WorkItem { get; }

		public string ProjectDataFile { get; set; }

		/// <summary>
		/// Placeholder inserted when no saved filters exist; null otherwise, so IsStubFilterItem
		/// then always returns false.
		/// </summary>
		private FilterItem StubFilterItem { get; }

		private bool IsStubFilterItem(FilterItem item)
		{
			return this.StubFilterItem != null && this.StubFilterItem.Equals(item);
		}

		/// <summary>
		/// Also disposes the lazily created people picker, which is not held in components.
		/// </summary>
		protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();

				if (_pfd != null)
                {
                    _pfd.Dispose();
                    _pfd = null;
                }
            }
            base.Dispose(disposing);
        }

        #region ProcessCmdKey override
        /// <summary>
        /// F1 opens help even when the base class already handled the key, and the key is then
        /// reported as handled.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool handled = base.ProcessCmdKey(ref msg, keyData);
            if (keyData == Keys.F1)
            {
                buttonHelp_Click(null, null);
                handled = true;
            }

            return (handled);
        }
        #endregion
		/// <summary>
		/// True once the user has asked the current progress dialog to cancel;
		/// IncrementProgressDialog copies it to the exporter.
		/// </summary>
		protected bool IsCancelling => progressDlg != null && progressDlg.IsCancelling;

		/// <summary>
		/// Only five formats are offered in the combo: four native formats and GEDCOM 5.5.1.
		/// Starter edition preselects GEDCOM, using the index returned by the last Add, other
		/// editions the first item; assigning SelectedIndex raises
		/// comboExportFormat_SelectedIndexChanged.
		/// </summary>
		private void SetupFormatDropdown()
        {
            exportFormatStrings = new Dictionary<ExportFormats, string>();
            exportFormatStrings.Add(ExportFormats.FTM2019, FTM.Shared.GlobalStrings.ExportOptionFamilyTreeMaker2019);
            exportFormatStrings.Add(ExportFormats.FTM2019_v24_0, FTM.Shared.GlobalStrings.ExportOptionFamilyTreeMaker2019_v24_0);
            exportFormatStrings.Add(ExportFormats.FTM2017, FTM.Shared.GlobalStrings.ExportOptionFamilyTreeMaker2017);
            exportFormatStrings.Add(ExportFormats.FTM2017_23, FTM.Shared.GlobalStrings.ExportOptionFamilyTreeMaker2017_23);
            exportFormatStrings.Add(ExportFormats.FTM2014_1, FTM.Shared.GlobalStrings.ExportOptionFamilyTreeMaker2014_1);
            exportFormatStrings.Add(ExportFormats.FTM2014, FTM.Shared.GlobalStrings.ExportOptionFamilyTreeMaker2014);
            exportFormatStrings.Add(ExportFormats.FTM2012, FTM.Shared.GlobalStrings.ExportOptionFamilyTreeMaker2012);
            exportFormatStrings.Add(ExportFormats.FTM2011, FTM.Shared.GlobalStrings.ExportOptionFamilyTreeMaker2011);
            exportFormatStrings.Add(ExportFormats.FTM2010, FTM.Shared.GlobalStrings.ExportOptionFamilyTreeMaker2010);
            exportFormatStrings.Add(ExportFormats.FTM2008_2009, FTM.Shared.GlobalStrings.ExportOptionFamilyTreeMaker2008_2009);
            exportFormatStrings.Add(ExportFormats.Gedcom551, FTM.Shared.GlobalStrings.GEDCOM);
            exportFormatStrings.Add(ExportFormats.GedcomFTM16, FTM.Shared.GlobalStrings.GedcomFTM16);

            // Debug options
            exportFormatStrings.Add( ExportFormats.GedcomAncestry , "GEDCOM for Ancestry Upload (DEBUG)" );
            // These debug entries are mapped but never added to the combo below, so they cannot be
            // chosen from this dialog.
            exportFormatStrings.Add( ExportFormats.GedcomMyCanvas, "GEDCOM for MyCanvas Upload (DEBUG)" );
            exportFormatStrings.Add( ExportFormats.VeldaniaSyncBulk , "Sync to Ancestry.com Bulk (DEBUG)" );
            exportFormatStrings.Add( ExportFormats.VeldaniaSyncIncremental , "Sync to Ancestry.com Incremental (DEBUG)" );

            comboExportFormat.Items.Clear();
            comboExportFormat.Items.Add(exportFormatStrings[ExportFormats.FTM2019]);
            comboExportFormat.Items.Add(exportFormatStrings[ExportFormats.FTM2019_v24_0]);
            comboExportFormat.Items.Add(exportFormatStrings[ExportFormats.FTM2017]);
            comboExportFormat.Items.Add(exportFormatStrings[ExportFormats.FTM2014_1]);
            int index = comboExportFormat.Items.Add(exportFormatStrings[ExportFormats.Gedcom551]);
            comboExportFormat.SelectedIndex = RegistryManager.IsStarterEdition ? index : 0;
        }

        /// <summary>
        /// Suggests a save name that does not yet exist in the database folder. With init true the
        /// base is the database name plus '_' and today's date in yyyy-MM-dd form; otherwise it is
        /// the current dialog name without extension. If Tree_D.ftmb is taken, Tree_D_01.ftmb,
        /// Tree_D_02.ftmb and so on are tried in turn.
        /// </summary>
        private void SetExportFileName(bool init)
        {
            var fi = new FileInfo(_db.FileName);
            // Also points the save dialog at the database folder; btnOK_Click may later replace it
            // with the stored export location.
            dlgSavePath.InitialDirectory = fi.DirectoryName;

            string fileName = init ?
                Path.GetFileNameWithoutExtension(_db.FileName) + "_" + DateTime.Now.ToString("yyyy-MM-dd")
            : Path.GetFileNameWithoutExtension(dlgSavePath.FileName);
            
            // Uses the extension current at call time, so callers set DefaultExt first, as
            // comboExportFormat_SelectedIndexChanged and chkEnablePassword_CheckedChanged do.
            string fileExtension = "." + dlgSavePath.DefaultExt;

            // Exceptions from building the candidate names and checking them are swallowed,
            // leaving dlgSavePath.FileName as it was.
            try
            {
                string fileToCheck = string.Format("{0}\\{1}{2}", fi.DirectoryName, fileName, fileExtension);
                bool exists = File.Exists(fileToCheck);
                int ctr = 0;
                while (exists)
                {
                    fileToCheck = string.Format("{0}\\{1}_{2:00}{3}", fi.DirectoryName, fileName, ++ctr, fileExtension);
                    exists = File.Exists(fileToCheck);
                }

                // Password-protected exports get ' (Protected)' before the extension, e.g.
                // Tree_D_01 (Protected).zip; this is added after the existence loop.
                if (IsProtected)
                {
                    StringBuilder sb = new StringBuilder(Path.GetFileNameWithoutExtension(fileToCheck));
                    sb.Append(" (Protected)");
                    sb.Append(fileExtension);
                    fileToCheck = sb.ToString();
                }

                // Only the file name is stored; the folder comes from InitialDirectory.
                dlgSavePath.FileName = Path.GetFileName(fileToCheck);
            }
            catch (Exception)
            {}
        }

        /// <summary>
        /// Person scope of one export; SelectedPeople is set from it after InitExport succeeds.
        /// </summary>
        private enum RunExportMode
        {
            EntireFile,
            SelectedPersons,
            SavedList
        }

        /// <summary>
        /// Builds and configures the provider for _selectedFormat, initialises it, sets the person
        /// scope and include flags, then shows the progress dialog modally while ExportThread runs
        /// the export. Returns true only when the worker reported success, and returns false early
        /// when no converter exists for an older native format.
        /// </summary>
        private bool RunExport()
        {
            bool retVal = false;

            // Saved-list mode overrides selected-people mode because it is tested second.
            RunExportMode runMode = RunExportMode.EntireFile;
            // We are not checking whether DataManager File exists, which should be the case because we are
            // able to launch.
            if (radioSelected.Checked && null != _pfd && _filterList != null && _filterList.Count > 0)
            {
                // Selected-people mode applies only when the chosen list differs in size from the
                // picker's full person list, so picking everyone exports the entire file: 12 of 12
                // people gives EntireFile, 5 of 12 gives SelectedPersons.
                var filterList = _pfd.PersonList;
                if (_filterList.Count != filterList.Count)
                {
                    runMode = RunExportMode.SelectedPersons;
                }
            }

            // The placeholder 'no saved filters' item never selects saved-list mode.
            if (radioSavedFilter.Checked && !this.IsStubFilterItem(this._savedListsVm.SelectedFilter))
            {
                runMode = RunExportMode.SavedList;
            }

            // Every GEDCOM variant uses the GEDCOM provider, starting from the charset and
            // destination settled in btnOK_Click; the branches below override version, target and
            // charset per variant.
            if (_selectedFormat == ExportFormats.Gedcom555 || _selectedFormat == ExportFormats.Gedcom551
                || _selectedFormat == ExportFormats.GedcomFTM16 || _selectedFormat == ExportFormats.GedcomAncestry
                || _selectedFormat == ExportFormats.GedcomMyCanvas)
            {
                _exporter = new GedcomExportProvider();
				((GedcomExportProvider)_exporter).GedcomCharSet = _gedcomCharSet;
				((GedcomExportProvider)_exporter).SubmitterInfo = (_db as DataManager).Settings.SubmitterInfo;
				((GedcomExportProvider)_exporter).GedcomDest = _gedcomDest;
                // Plain GEDCOM is not zipped through InitExport; password packing goes through
                // PackToZip below.
                _createZip = false;

                if (_selectedFormat == ExportFormats.Gedcom551)
                {
                    ((GedcomExportProvider)_exporter).GedcomVersion = GedcomVer.VER551;
                }

                // GedcomFTM16 forces ANSEL and the Ftm15 target whatever charset was chosen
                // before.
                if (_selectedFormat == ExportFormats.GedcomFTM16)
                {
					((GedcomExportProvider)_exporter).GedcomVersion = GedcomVer.VER551;
					((GedcomExportProvider)_exporter).GedcomTarget = GedcomTarget.Ftm15;
					((GedcomExportProvider)_exporter).GedcomCharSet = GedcomCharSet.ANSEL;
                }

                // The upload variants always produce zipped UTF-8 gedz output with GUIDs; only the
                // MyCanvas variant asks for high-resolution images.
                if (this._selectedFormat == ExportFormats.GedcomAncestry || this._selectedFormat == ExportFormats.GedcomMyCanvas)
                {
					((GedcomExportProvider)_exporter).GedcomCharSet = GedcomCharSet.UTF8;
					((GedcomExportProvider)_exporter).IncludeGUID = true;
					((GedcomExportProvider)_exporter).IsGedzExport = true;
                    this._createZip = true;

                    _exporter.ExportHighResolutionImages = this._selectedFormat == ExportFormats.GedcomMyCanvas;
                }
            }
            else if( this._selectedFormat == ExportFormats.VeldaniaSyncBulk || this._selectedFormat == ExportFormats.VeldaniaSyncIncremental )
			{
                // Sync exports use their own generator; only the incremental one looks up the sync
                // service, and a missing service shows an error message while the export still
                // goes ahead.
                this._exporter = new VeldaniaSyncExportGenerator();

                if (this._selectedFormat == ExportFormats.VeldaniaSyncIncremental)
				{
                    ((VeldaniaSyncExportGenerator)_exporter).SyncManager = WorkItem.RootWorkItem.Services.Get<ISyncService>(true) as Sync.Manager.SyncManager;

                    if (this._selectedFormat == ExportFormats.VeldaniaSyncBulk)
					{
                        ((VeldaniaSyncExportGenerator)_exporter).ConfigForBulkExportTest();
					}

                    // Produce the error only if incremental sync.
                    if (((VeldaniaSyncExportGenerator)_exporter).SyncManager == null)
					{
                        MessageBox.Show( GlobalStrings.SyncFileGenerationError );
					}
                }
			}
			else
            {
                // Native formats start from the running database's file descriptor and swap in a
                // fixed descriptor for each older target; formats without a branch, such as
                // FTM2019, keep the current one and need no conversion.
                _exporter = new FTMExportProvider();
                // create preferred export file version if needed
                var prefExportVersion = DbProviderFactory.Default.FileDescriptor;
                if (this._selectedFormat == ExportFormats.FTM2008_2009)
                    prefExportVersion = new FileDescriptor(20070723, 1);
                else if (this._selectedFormat == ExportFormats.FTM2010)
                    prefExportVersion = new FileDescriptor(20090330, 0);
                else if (this._selectedFormat == ExportFormats.FTM2011)
                    prefExportVersion = new FileDescriptor(20100406, 0);
                else if (this._selectedFormat == ExportFormats.FTM2012)
                    prefExportVersion = new FileDescriptor(20110721, 1);
                else if (this._selectedFormat == ExportFormats.FTM2014)
                    prefExportVersion = new FileDescriptor(20140204, 0);
                else if (this._selectedFormat == ExportFormats.FTM2014_1)
                    prefExportVersion = new FileDescriptor(20160500, 0);
                else if (this._selectedFormat == ExportFormats.FTM2017)
                    prefExportVersion = new FileDescriptor(20170505, 0);
                else if (this._selectedFormat == ExportFormats.FTM2019_v24_0)
                    prefExportVersion = new FileDescriptor(20190614, 0);

                // A different target descriptor needs a converter from the current one; without
                // one the user is told and the export is abandoned before any events are wired.
                if (DbProviderFactory.Default.FileDescriptor != prefExportVersion)
                {
                    FileConverter converter
                        = DbProviderFactory.GetConverter(DbProviderFactory.Default.FileDescriptor, prefExportVersion);

                    if (null == converter)
                    {
                        MessageBox.Show(string.Format(Resources.NoConverterAvailableMessage,
                            DbProviderFactory.Default.FileDescriptor, prefExportVersion),
                            GlobalStrings.ExportStatusTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);

                        return false;
                    }
	                this._exporter.FileConverter = converter;
                }

                // FilterIndex is 1-based, so 2 is the extra 'FTM File (*.ftm)' entry that
                // btnOK_Click appends only when media is excluded and no password is set; only
                // that choice, with media still unchecked, leaves native output unzipped.
                if (!chkIncludeMediaFiles.Checked && dlgSavePath.FilterIndex == 2)
                {
                    _createZip = false;
                }
                else
                {
                    _createZip = true;
                }
            }

            // Routes provider events to the progress dialog: phase-start events reset bar style
            // and range, while increment events update the counts and the bar.
            _exporter.PreProcessingCompleted += _exporter_PreProcessingCompleted;
            _exporter.IncrementRecordsProcessed += this.IncrementProgressDialog;
            _exporter.RecordsProcessed += this.SetProgressPos;
            _exporter.RecordsToProcessUpdated += this.SetProgressRange;
            _exporter.IncrementedErrors += IncErrors;
            _exporter.IncrementedFamilies += IncFamilies;
            _exporter.IncrementedIndividuals += IncInds;
            _exporter.IncrementedOther += IncMisc;
            _exporter.IncrementedSources += IncSources;
            _exporter.IncrementedMedia += IncMedia;
            _exporter.SaveToFileStarted += _exporter_ProcessingCompleteSaveStarted;
            _exporter.FileDowngradeStarted += this._exporter_FileDowngradeStarted;
            _exporter.ZipStarted += _exporter_ZipStarted;
            _exporter.PhaseCompleted += PhaseCompleted;
            _exporter.FileExt = _fileExt;
            // The password is passed for every format, but PackToZip is set only for the two
            // GEDCOM 5.5 formats when a password was typed.
            _exporter.ZipPassword = txtPassword.Text;
            _exporter.PackToZip = (ExportFormats.Gedcom555 == _selectedFormat
                                    || ExportFormats.Gedcom551 == _selectedFormat) && !string.IsNullOrEmpty(txtPassword.Text);

            // Feature flags follow format generation: 2017-level and newer formats get
            // Include2017Features, and the 2019 pair also gets Include2019Features.
            _exporter.Include2017Features = ((_selectedFormat == ExportFormats.FTM2017_23) || (_selectedFormat == ExportFormats.FTM2017) || (_selectedFormat == ExportFormats.FTM2019_v24_0) || (_selectedFormat == ExportFormats.FTM2019));
            _exporter.Include2019Features = ((_selectedFormat == ExportFormats.FTM2019_v24_0) || (_selectedFormat == ExportFormats.FTM2019));

            bool doZip = _createZip;

			// InitExport receives the save path chosen in btnOK_Click; when it returns false
			// nothing is exported and retVal stays false.
			if (_exporter.InitExport((DataManager)_db, dlgSavePath.FileName, doZip))
            {
                switch (runMode)
                {
                    // Resolves the saved group's person indexes to people; if that throws,
                    // SelectedPeople falls back to null, the same value the entire-file mode uses.
                    case RunExportMode.SavedList:
                        try
                        {
                            var groupId = this._savedListsVm.SelectedFilter.FilterGroupId;
                            var personIndexes = this._db.DynamicFilter.GetPersonsForGroup(groupId);
                            var personList = new List<IPerson>();
                            foreach (var personIndex in personIndexes)
                            {
                                personList.Add(this._db.People.Get((int) personIndex));
                            }

                            _exporter.SelectedPeople = personList;
                        }
                        catch (Exception)
                        {
                            _exporter.SelectedPeople = null;
                        }
                        break;
                    case RunExportMode.SelectedPersons:
                        _exporter.SelectedPeople = _filterList;
                        break;
                    default:
                        _exporter.SelectedPeople = null;
                        break;
                }

                // Each include flag counts only while its checkbox is enabled, because
                // SetOptionsEnabledState disables options a format cannot carry without always
                // unchecking them; private media also requires media. Living people, private facts
                // and notes are taken as checked.
                _exporter.IncludeOnlySelectedItems = chkOnlySelectedItems.Enabled && chkOnlySelectedItems.Checked;
                _exporter.IncludeLivingPeople = !chkPrivatizeLivingPeople.Checked;
                _exporter.IncludePrivateFacts = chkIncludePrivateFacts.Checked;
                _exporter.IncludePrivateNotes = chkIncludePrivateNotes.Checked;
                _exporter.IncludeMedia = (chkIncludeMediaFiles.Enabled && chkIncludeMediaFiles.Checked);
                _exporter.IncludePrivateMedia = (_exporter.IncludeMedia && chkIncludePrivateMedia.Enabled && chkIncludePrivateMedia.Checked);
                _exporter.IncludePublications = (chkIncludePublications.Enabled && chkIncludePublications.Checked);
                _exporter.IncludeTasks = chkIncludeTasks.Enabled && chkIncludeTasks.Checked;
                _exporter.IncludeStickyNotes = ( this.chkIncludeStickyNotes.Enabled && this.chkIncludeStickyNotes.Checked);
                _exporter.UseWatermarkForMedia = chkApplyWatermark.Checked;

                // Upload variants always include media and never private media, whatever the
                // checkboxes say.
                if (ExportFormats.GedcomAncestry == _selectedFormat || ExportFormats.GedcomMyCanvas == _selectedFormat)
                {
                    _exporter.IncludeMedia = true;
                    _exporter.IncludePrivateMedia = false;
                }

                InitializeProgressDialog();

                // Blocks until ExportThread sets the progress dialog's DialogResult; OK means the
                // provider reported success.
                retVal = progressDlg.ShowDialog(this.Parent) == DialogResult.OK;

                // The success message also needs the output file to exist; otherwise ExportError
                // chooses a warning, and other error values show nothing.
                if (retVal && File.Exists(dlgSavePath.FileName))
                {
                    MessageBox.Show( GlobalStrings.ExportSuccessMessage, GlobalStrings.ExportStatusTitle
                        , MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else if (_exporter.ExportError == ExportErrorType.farFileException )
                {
                    MessageBox.Show(GlobalStrings.NotEnoughSpace, GlobalStrings.ExportStatusTitle
                        , MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else if (_exporter.ExportError == ExportErrorType.Unknown )
                {
                    MessageBox.Show(GlobalStrings.UnknownExportError, GlobalStrings.ExportStatusTitle
                        , MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            // After a successful sync export the generator's project data file is exposed through
            // ProjectDataFile for the caller.
            if( retVal && this._exporter is VeldaniaSyncExportGenerator )
            {
                this.ProjectDataFile = (this._exporter as VeldaniaSyncExportGenerator).ProjectDataFile;

				// Write the text data which was embedded with the project file. 
				if ( Sync.Shared.FtmDataZip.Instance != null )
				{
                    // When the shared data-zip instance exists, its extra data is written under
                    // the project's identity id and the instance is closed.
                    Sync.Shared.FtmDataZip.Instance.WriteZip( ( (Sync.Data.Identity)(this._exporter as VeldaniaSyncExportProvider).Project ).Id, Sync.Shared.FtmDataZip.Instance.ExtraData, null );
				    Sync.Shared.FtmDataZip.Close();
                }
			}

            return retVal;
        }

        /// <summary>
        /// Fires when the provider finishes its analysis pass: the marquee set by
        /// InitializeProgressDialog becomes a cancellable block bar whose range is the record count
        /// in e, rewound to zero.
        /// </summary>
        void _exporter_PreProcessingCompleted(object sender, EventArgs<int> e)
        {
            if (progressDlg != null)
            {
                progressDlg.SetCancellable(true);
                progressDlg.SetProgressBarStyle(ProgressBarStyle.Blocks);
                progressDlg.SetText(null, ImportStrings.ImportPercentComplete);
                this.SetProgressRange(sender, e);

                //Ensure progress dialog is set consistently.
                progressDlg.StepTo(0);
            }
        }

        /// <summary>
        /// The count rows are throttled during processing, so the latest totals are written
        /// unconditionally here before the bar is reset to the save range.
        /// </summary>
        void _exporter_ProcessingCompleteSaveStarted(object sender, EventArgs<int> e)
        {
            if (progressDlg != null)
            {
                progressDlg.SetText(Phases.Individuals, _numInd.ToString("N0"));
                progressDlg.SetText(Phases.Families, _numFam.ToString("N0"));
                progressDlg.SetText(Phases.Sources, _numSources.ToString("N0"));
                progressDlg.SetText(Phases.Media, _numMedia.ToString("N0"));
                progressDlg.PercentCompleteText = ImportStrings.SavePercentComplete;
                this.SetProgressRange(sender, e);

                //Ensure progress dialog is set consistently.
                progressDlg.StepTo(0);
            }
        }

        /// <summary>
        /// File conversion cannot be cancelled or measured, so the bar becomes a marquee labelled
        /// with the target format's display text.
        /// </summary>
        void _exporter_FileDowngradeStarted(object sender, EventArgs e)
        {
            if (progressDlg != null)
            {
                progressDlg.SetCancellable(false);
                progressDlg.SetProgressBarStyle(ProgressBarStyle.Marquee);
                progressDlg.SetText(null, string.Format(ImportStrings.ConvertingFileToFormat, exportFormatStrings[_selectedFormat]));
            }
        }

        /// <summary>
        /// Packaging is cancellable again and gets its own range from e.
        /// </summary>
        void _exporter_ZipStarted(object sender, EventArgs<int> e)
        {
            if (progressDlg != null)
            {
                progressDlg.SetCancellable(true);
                progressDlg.SetProgressBarStyle(ProgressBarStyle.Blocks);
                progressDlg.PercentCompleteText = ImportStrings.PackagingFilesProgress;
                this.SetProgressRange(sender, e);

                //Ensure progress dialog is set consistently.
                progressDlg.StepTo(0);
            }
        }

        #region Progress dialog
        /// <summary>
        /// Builds the progress dialog: each row is a pipe-separated entry whose first field is the
        /// key later passed to SetText, which is why the Phases constants match these keys. The
        /// worker thread takes the UI culture so resource strings resolve the same way, and is a
        /// background thread so it does not keep the process alive. The initial range is the person
        /// count until a phase event replaces it.
        /// </summary>
        protected void InitializeProgressDialog()
        {
            int numPeople = _db.People.Count;

            var lines = new List<string>();
            lines.Add("file|p|" + ImportStrings.LabelFile + "|" + dlgSavePath.FileName);
            lines.Add(Phases.Individuals + "||" + ImportStrings.LabelIndividuals + "|0");
            lines.Add(Phases.Families + "||" + ImportStrings.LabelFamilies + "|0");
            lines.Add(Phases.Sources + "||" + ImportStrings.LabelSources + "|0");
            lines.Add(Phases.Media + "||" + ImportStrings.LabelMedia + "|0");
            lines.Add(Phases.Errors + "||" + ImportStrings.LabelErrors + "|0");
            lines.Add("comp|%c+||" + ImportStrings.ImportPercentComplete);

            var exportThread = new Thread(ExportThread);
            exportThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            exportThread.IsBackground = true;

            // The thread is not started here; it is passed to ProgressDialog together with the
            // rows.
            progressDlg = new ProgressDialog(GlobalStrings.ExportStatusTitle, false, numPeople, exportThread, lines.ToArray());
            progressDlg.StartPosition = FormStartPosition.CenterParent;
            progressDlg.Canceled += CancelExport;

            // Providers with a pre-processing pass start with a non-cancellable marquee until
            // PreProcessingCompleted switches it.
            if (_exporter.PerformsPreProcessing)
            {
                progressDlg.SetCancellable(false);
                progressDlg.SetProgressBarStyle(ProgressBarStyle.Marquee);
                progressDlg.SetText(null, ImportStrings.AnalyzingFileProgress);
            }
        }

        /// <summary>
        /// Runs on the worker thread. Any exception is swallowed and counts as failure; the finally
        /// block always sets DialogResult, which closes the modal progress dialog and releases
        /// RunExport, with OK on success and Cancel otherwise.
        /// </summary>
        private void ExportThread()
        {
            bool success = false;
            try
            {
                _stopwatch = new Stopwatch();
                _stopwatch.Start();
                success = _exporter.RunExport();
                _stopwatch.Stop();
            }
            catch (Exception)
            {
            }
            finally
            {
                progressDlg.CanCancel = true;
                progressDlg.DialogResult = success ? DialogResult.OK : DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Cancellation is cooperative: this only raises the provider's IsCancelling flag.
        /// </summary>
        private void CancelExport(object sender, EventArgs e)
        {
            _exporter.IsCancelling = true;
        }
        #endregion

        /// <summary>
        /// To force refresh progress dialog
        /// </summary>
        private bool DoUpdateProgress(bool forceUpdate)
        {
            // Shows a count when forced, for the first item, when updateDivisor is 0, or when
            // NumItems is a multiple of it. With divisor 30, items 1, 30, 60 and 90 update the row
            // and the rest are skipped; testing for 0 first also avoids dividing by zero.
            return (null != progressDlg
                && (forceUpdate || _exporter.NumItems == 1 || updateDivisor == 0 || _exporter.NumItems % updateDivisor == 0));
        }

        /// <summary>
        /// Formats the count with group separators, e.g. 12345 becomes '12,345' in an English
        /// culture.
        /// </summary>
        private void SetText(string item, int count, bool forceUpdate = false)
        {
            if (DoUpdateProgress(forceUpdate))
            {
                progressDlg.SetText(item, count.ToString( "N0" ) );
            }
        }

        private void SetProgressPos(object sender, EventArgs<int> args)
        {
            if (progressDlg != null)
            {
                progressDlg.StepTo(args.Data);
            }
        }

        /// <summary>
        /// Called per processed record; each step also copies the dialog's cancel state to the
        /// provider.
        /// </summary>
        private void IncrementProgressDialog(object sender, EventArgs e)
        {
            if (progressDlg != null)
            {
                progressDlg.PerformStep();
                if (IsCancelling)
                {
                    _exporter.IsCancelling = true;
                }
            }
        }

        /// <summary>
        /// Sets the range per phase; the divisor is one hundredth of the range capped at 100:
        /// 50,000 records give 100, 3,000 give 30, and fewer than 100 give 0, meaning every update
        /// is shown.
        /// </summary>
        private void SetProgressRange(object sender, EventArgs<int> args)
        {
            if (progressDlg != null)
            {
                progressDlg.SetRange(0, args.Data);
                updateDivisor = Math.Min(100, args.Data / 100);
            }
        }

        #region Event handlers for export
		/// <summary>
		/// Row keys shared with the rows built in InitializeProgressDialog.
		/// </summary>
		private static class Phases
        {
            public const string Individuals = "inds";
            public const string Families = "fams";
            public const string Sources = "srcs";
            public const string Media = "media";
            public const string Misc = "misc";
            public const string Errors = "errs";
        }

        /// <summary>
        /// At each phase end the four counts are shown regardless of throttling, so no row is left
        /// at a skipped value.
        /// </summary>
        void PhaseCompleted(object sender, EventArgs e)
        {
            SetText(Phases.Individuals, _numInd, true);
            SetText(Phases.Families, _numFam, true);
            SetText(Phases.Sources, _numSources, true);
            SetText(Phases.Media, _numMedia, true);
        }

        /// <summary>
        /// Error and misc counts are only displayed, not stored for the save phase.
        /// </summary>
        void IncErrors(object sender, EventArgs<int> args)
        {
            SetText(Phases.Errors, args.Data);
        }

        void IncMisc(object sender, EventArgs<int> args)
        {
            SetText(Phases.Misc, args.Data);
        }

        /// <summary>
        /// Stores the total so the save phase can show it again, then displays it subject to
        /// throttling.
        /// </summary>
        void IncInds(object sender, EventArgs<int> args)
        {
            _numInd = args.Data;
            SetText(Phases.Individuals, args.Data);
        }

        void IncFamilies(object sender, EventArgs<int> args)
        {
            _numFam = args.Data;
            SetText(Phases.Families, args.Data);
        }

        void IncSources(object sender, EventArgs<int> args)
        {
            _numSources = args.Data;
            SetText(Phases.Sources, args.Data);
        }

        void IncMedia(object sender, EventArgs<int> args)
        {
            _numMedia = args.Data;
            SetText(Phases.Media, args.Data);
        }
        #endregion

        /// <summary>
        /// Works only while the selected-people radio is on. After OK, picking everyone clears the
        /// list, which RunExport treats as the entire file; otherwise the picked ids become
        /// _selectedPersons and fill the list.
        /// </summary>
        private void OpenSelectPeople()
        {
            if (radioSelected.Checked)
            {
                // The picker is created on first use; later openings resync its FilterList to
                // _selectedPersons only when the counts differ.
                if (_pfd == null)
                {
                    _pfd = InitializePeopleFilterDialog(null);
                }
                else if (_selectedPersons != null && _selectedPersons.Count > 0)
                {
                    if (_pfd.FilterList == null || _pfd.FilterList.Count != _selectedPersons.Count)
                        _pfd.FilterList = _selectedPersons.ConvertAll(person => (int)person.ID);
                }

                // A fresh 'Untitled' filter view model is built from the current ids on every
                // opening, or from an empty list when none are set.
                _pfd.ViewModel = new PeopleCollectionListView.ChangedFilterItem("Untitled", _pfd.FilterList?.ToList() ?? new List<int>(), _pfd.FilterList?.Count ?? 0);

                if (_pfd.ShowDialog(this) == DialogResult.OK)
                {
                    if (_pfd.FilterList != null && _pfd.FilterList.Count == _pfd.PersonList.Count)
                    {
                        PopulatePersonList(null);
                    }
                    else
                    {
                        this._selectedPersons = _pfd.FilterList.ToList().ConvertAll(persID => _db.People.Get(persID)).ToList();
                        PopulatePersonList(this._selectedPersons);
                    }
                }

                // An empty list after closing the picker drops selected-people mode: back to
                // saved-filter mode if that was active before, otherwise to all people.
                if (listSelected.Items.Count == 0) // If no item in the list
                {
                    if (savedFilterPreviouslySelected == true)
                    {
                        savedFilterPreviouslySelected = false;
                        radioSavedFilter.Checked = true;
                    }
                    else
                    {
                        radioAll.Checked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the picker through the WorkItem, so it is registered there; both person lists
        /// sort by display name when any AKA, title or married-name option is on, else by name,
        /// with birth date as second key.
        /// </summary>
        private PeopleFilterDialog InitializePeopleFilterDialog(IList<IPerson> initialPersons)
        {
            var dialog = this.WorkItem.Items.AddNew<PeopleFilterDialog>();
            dialog.FilterList = initialPersons?.ToList().ConvertAll(person => (int)person.ID);
            dialog.DataManager = this._db;

            var sortOrder = FTM.Shared.Settings.Default.NameOptionsUseAKA || FTM.Shared.Settings.Default.NameOptionsUseTitle || FTM.Shared.Settings.Default.NameOptionsUseMarriedName
                ? FtmPersonSortOrder.DisplayName : FtmPersonSortOrder.Name;
            var personManager = (FtmPersonManager)this._db.People;
            var personListTask = personManager.GetSortedBySortOrder(sortOrder, FtmPersonSortOrder.BirthDate, PersonFormatInfo.Default);
            var filteredListTask = personManager.GetSortedBySortOrder(sortOrder, FtmPersonSortOrder.BirthDate, PersonFormatInfo.Default);
            dialog.SetPersonListTask(personListTask, filteredListTask);
            return dialog;
        }

        /// <summary>
        /// Resets _filterList to null first, so null or empty input leaves no selection; null
        /// entries are skipped, so the list and _filterList can be shorter than the input.
        /// </summary>
        public void PopulatePersonList(IList<IPerson> persons)
        {
            listSelected.Items.Clear();
            _filterList = null;
            if (persons != null && persons.Count > 0)
            {
                _filterList = new List<IPerson>(persons.Count);
                foreach (var person in persons)
                {
                    if (person != null)
                    {
						_filterList.Add(person);
                        listSelected.Items.Add(person.Name.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Empty input changes nothing; otherwise fills the list, creates a picker seeded with
        /// these people and switches to selected-people mode.
        /// </summary>
        public void SetToThesePersons(IList<IPerson> persons)
        {
            if (persons == null || persons.Count == 0) return;
            PopulatePersonList(persons);
            _pfd = InitializePeopleFilterDialog(persons);
            radioSelected.Checked = true;
            btnSelect.Enabled = true;
            SetChkOnlySelectedItems();
        }

        /// <summary>
        /// Remembers the user's choice only for user changes; SetChkOnlySelectedItems sets the
        /// guard while it writes the box.
        /// </summary>
        private void chkOnlySelectedItems_CheckedChanged(object sender, EventArgs e)
        {
            if (!_chkOnlySelectedItemsWorking)
            {
                _chkOnlySelectedItemsValue = chkOnlySelectedItems.Checked;
            }
        }

        /// <summary>
        /// The user's last choice, put back whenever the box applies again; starts true like the
        /// designer default.
        /// </summary>
        private bool _chkOnlySelectedItemsValue = true;

        /// <summary>
        /// Restores the remembered value when the box is enabled or when DefaultExt does not
        /// contain 'ftm', and clears it otherwise; the guard keeps the change handler from taking
        /// this as a user choice.
        /// </summary>
        private void SetChkOnlySelectedItems()
        {
            bool ftmExport = dlgSavePath.DefaultExt.ToLower().IndexOf("ftm") == -1;

            _chkOnlySelectedItemsWorking = true;

            if (chkOnlySelectedItems.Enabled || ftmExport)
            {
                chkOnlySelectedItems.Checked = _chkOnlySelectedItemsValue;
            }
            else
            {
                chkOnlySelectedItems.Checked = false;
            }

            _chkOnlySelectedItemsWorking = false;
        }

        /// <summary>
        /// Unchecks password protection on every call, so when it was on its handler clears the
        /// passwords. Native 2014_1-and-newer formats allow media and tasks, with publications tied
        /// to the format sorting below FTM2008_2009 in enum order. GEDCOM 5.5 formats allow media
        /// only; every other format disables media, tasks and publications. Sticky notes follow
        /// enum order up to FTM2019.
        /// </summary>
        private void SetOptionsEnabledState()
        {
            chkEnablePassword.Checked = false;

            if (_selectedFormat == ExportFormats.FTM2019_v24_0 ||
                _selectedFormat == ExportFormats.FTM2019 ||
                _selectedFormat == ExportFormats.FTM2017 ||
                _selectedFormat == ExportFormats.FTM2017_23 ||
                _selectedFormat == ExportFormats.FTM2014_1)
            {
                chkIncludeMediaFiles.Enabled = true;// In either case we can include media or not

                chkIncludeTasks.Enabled = true;
                chkIncludePublications.Enabled = (_selectedFormat < ExportFormats.FTM2008_2009);
                chkIncludePublications.Checked = chkIncludePublications.Enabled;
            }
            else
            {
                if (_selectedFormat == ExportFormats.Gedcom555 || _selectedFormat == ExportFormats.Gedcom551 || _selectedFormat == ExportFormats.GedcomFTM16)
                {
                    chkIncludeMediaFiles.Enabled = true;
                }
                else
                {
                    chkIncludeMediaFiles.Enabled = false;
                }
                
                chkIncludeTasks.Enabled = false;
                chkIncludePublications.Enabled = false;
            }

            this.chkIncludeStickyNotes.Enabled = ( this._selectedFormat <= ExportFormats.FTM2019 ); 
        }

        #region Password input validation
        /// <summary>
        /// Moving focus to each box and calling Validate runs its Validated handler, which records
        /// the message in errorProvider; the first box with a message stops the check. Without
        /// protection the input is valid.
        /// </summary>
        private bool IsPasswordInputValid()
        {
            if (IsProtected)
            {
                this.txtPassword.Focus();
                this.Validate();
                if(!string.IsNullOrEmpty(errorProvider[txtPassword]))
                {
                    return false;
                }

                this.txtConfirmPassword.Focus();
                this.Validate();
                if (!string.IsNullOrEmpty(errorProvider[txtConfirmPassword]))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
        /// <summary>
        /// Order: password check, GEDCOM options, save filter and extension per format, save-path
        /// prompt, drive check, export, then close. Returning early at any step leaves the dialog
        /// open; after RunExport it closes whatever the result.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (IsProtected)
            {
                if (!IsPasswordInputValid())
                    return;
            }

            if (_selectedFormat == ExportFormats.Gedcom555
                || _selectedFormat == ExportFormats.Gedcom551
                || _selectedFormat == ExportFormats.GedcomFTM16
                )
            {
                // Starter edition and GEDCOM 5.5.5 always write UTF-8 to a file and GedcomFTM16
                // uses ANSEL; only full-edition GEDCOM 5.5.1 asks through
                // ExportGedcomOptionsDialog, and cancelling that dialog aborts the OK click.
                if (RegistryManager.IsStarterEdition || _selectedFormat == ExportFormats.Gedcom555)
                {
                    _gedcomCharSet = GedcomCharSet.UTF8;
                    _gedcomDest = GedcomDest.File;
                }
                else if (_selectedFormat == ExportFormats.GedcomFTM16)
                {
                    _gedcomCharSet = GedcomCharSet.ANSEL;
                    _gedcomDest = GedcomDest.File;
                }
                else
                {
                    using (ExportGedcomOptionsDialog dlg = new ExportGedcomOptionsDialog())
                    {
                        if (dlg.ShowDialog(this) == DialogResult.OK)
                        {
                            _gedcomCharSet = dlg.CharSet;
                            _gedcomDest = dlg.Dest;
                        }
                        else
                        {
                            return;
                        }
                    }
                }

                // Protected GEDCOM is saved as a ZIP package, while _fileExt stays ged for the
                // exporter.
                if (IsProtected)
                {
                    dlgSavePath.Filter = "ZIP Package (*.zip)|*.zip";
                    dlgSavePath.DefaultExt = "zip";
                }
                else
                {
                    dlgSavePath.Filter = "GEDCOM (*.ged)|*.ged";
                    dlgSavePath.DefaultExt = "ged";
                }
                _fileExt = "ged";
            }
            else if( this._selectedFormat == ExportFormats.GedcomAncestry || this._selectedFormat == ExportFormats.GedcomMyCanvas )
            {
                if (IsProtected)
                {
                    dlgSavePath.Filter = "ZIP Package (*.zip)|*.zip";
                    dlgSavePath.DefaultExt = "zip";
                }
                else
                {
                    dlgSavePath.Filter = "GEDCOM ZIPPED (*.gedz)|*.gedz";
                    dlgSavePath.DefaultExt = "gedz";
                }

                this._fileExt = "gedz";
            }
            else if (_selectedFormat == ExportFormats.VeldaniaSyncBulk || _selectedFormat == ExportFormats.VeldaniaSyncIncremental)
            {
                // Sync exports save XML and rename the suggested file to match; _fileExt is left
                // as it was.
                dlgSavePath.Filter = "XML (*.xml)|*.xml"; 
                dlgSavePath.DefaultExt = "xml";

                dlgSavePath.FileName = Path.ChangeExtension(dlgSavePath.FileName, dlgSavePath.DefaultExt);
            }
            else
            {
                // Older native formats with a password become ZIP packages; the 2014_1-and-newer
                // ones stay ftmb.
                if (IsProtected
                    && _selectedFormat != ExportFormats.FTM2019_v24_0
                    && _selectedFormat != ExportFormats.FTM2019 
                    && _selectedFormat != ExportFormats.FTM2017
                    && _selectedFormat != ExportFormats.FTM2017_23
                    && _selectedFormat != ExportFormats.FTM2014_1)
                {
                    dlgSavePath.Filter = "ZIP Package (*.zip)|*.zip";
                    dlgSavePath.DefaultExt = "zip";
                }
                else
                {
                    dlgSavePath.Filter = "FTM Package (*.ftmb)|*.ftmb";
                    dlgSavePath.DefaultExt = "ftmb";
                }
                _fileExt = "ftmb";
                // A plain .ftm choice is offered only for older native formats without media or
                // password; choosing it turns zipping off in RunExport.
                if (!chkIncludeMediaFiles.Checked && !IsProtected
                    && _selectedFormat != ExportFormats.FTM2019_v24_0
                    && _selectedFormat != ExportFormats.FTM2019
                    && _selectedFormat != ExportFormats.FTM2017
                    && _selectedFormat != ExportFormats.FTM2017_23
                    && _selectedFormat != ExportFormats.FTM2014_1)
                {
                    dlgSavePath.Filter += "|FTM File (*.ftm)|*.ftm";
                }
            }

            // Repeats the save prompt until a non-empty name is chosen or the user cancels; an
            // ArgumentException shows its message and prompts again.
            bool rightPath = false;
            bool saveDlgResult = true;
            while (!rightPath && saveDlgResult)
            {
                try
                {
                    if (!string.IsNullOrEmpty(FTM.Shared.Settings.Default.DefaultExportLocation))
                        this.dlgSavePath.InitialDirectory = FTM.Shared.Settings.Default.DefaultExportLocation;
                    if (dlgSavePath.ShowDialog(this.FindForm()) == DialogResult.OK)
                    {
                        string fileName = Path.GetFileNameWithoutExtension(dlgSavePath.FileName);
                        string _ = string.Empty;
                        // The chosen folder is stored as the default export location before the
                        // name is checked.
                        FTM.Shared.Settings.Default.DefaultExportLocation = Path.GetDirectoryName(dlgSavePath.FileName);
                        if (fileName.Length > 0)
                        {
                            rightPath = true;
                            // Its cleaned output is discarded, so the chosen name is used as
                            // typed.
                            FTM.Shared.Utils.CleanFileName2(fileName, 100, out _, true);
                        }
                    }
                    else
                    {
                        saveDlgResult = false;
                        rightPath = false;
                    }
                }
                catch (ArgumentException ex)
                {
                    rightPath = false;
                    MessageBox.Show(ex.Message, GlobalStrings.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            if (!rightPath)
                return;

            // Don't allow saving to CD-ROM drive
            var chkCDDrive = false;
            // Takes the first character of the path: a backslash means a UNC path, which is not
            // tested; otherwise it is the drive letter given to DriveInfo, so D:\Exports\t.ftmb
            // checks drive D.
            string path = dlgSavePath.FileName.Substring(0, 1);
            if (path != @"\") // "\\networkpath\etc..."
            {
                var drive = new DriveInfo(path);
                chkCDDrive = drive.DriveType == DriveType.CDRom;
            }

            if (chkCDDrive)
            {
                MessageBox.Show(GlobalStrings.ExportToCDNotSupported, GlobalStrings.ExportStatusTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // RunExport shows its own success or failure messages, so its result is not used here.
            RunExport();

            Close();
        }

        /// <summary>
        /// Maps the selected display text back to its format by searching exportFormatStrings, then
        /// refreshes options, extension, suggested name, the only-selected box and the password
        /// caption in that order; the name is rebuilt from the current one, so DefaultExt must be
        /// set first.
        /// </summary>
        private void comboExportFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            string selectedStr = (comboExportFormat.Items[comboExportFormat.SelectedIndex]) as string;
            foreach (ExportFormats format in exportFormatStrings.Keys)
            {
                if (selectedStr.Equals(exportFormatStrings[format]))
                {
                    _selectedFormat = format;
                }
            }

            SetOptionsEnabledState();
            SetDefaultFileExt();
            SetExportFileName(false);
            SetChkOnlySelectedItems();
            SetPasswordEnableCheckBoxCaption();
        }

        /// <summary>
        /// The caption matches the file handling in btnOK_Click: newer native formats keep ftmb
        /// when protected, while other formats are saved as a ZIP.
        /// </summary>
        private void SetPasswordEnableCheckBoxCaption()
        {
            this.chkEnablePassword.Text = (_selectedFormat == ExportFormats.FTM2017
                                            || _selectedFormat == ExportFormats.FTM2019_v24_0
                                            || _selectedFormat == ExportFormats.FTM2019
                                            || _selectedFormat == ExportFormats.FTM2017_23
                                            || _selectedFormat == ExportFormats.FTM2014_1) 
                                            ? "Enable password protection" : "Export as password-protected ZIP file";
        }

        /// <summary>
        /// Sets the dialog's default extension and _fileExt together: ged for the GEDCOM 5.5
        /// variants, gedz for the upload variants and ftmb for every other format, sync formats
        /// included.
        /// </summary>
        private void SetDefaultFileExt()
        {
            if (_selectedFormat == ExportFormats.Gedcom555
                || _selectedFormat == ExportFormats.GedcomFTM16
                || _selectedFormat == ExportFormats.Gedcom551)
            {
                dlgSavePath.DefaultExt = "ged";
                _fileExt = "ged";
                return;
            }

            if( this._selectedFormat == ExportFormats.GedcomAncestry || this._selectedFormat == ExportFormats.GedcomMyCanvas )
            {
                dlgSavePath.DefaultExt = "gedz";
                _fileExt = "gedz";
                return;
            }

            dlgSavePath.DefaultExt = "ftmb";
            _fileExt = "ftmb";
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            // Uses the help file path set in the constructor and the keyword and navigator loaded
            // from resources.
            HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));
        }

        /// <summary>
        /// Runs on both check and uncheck. Turning the mode on clears the list, then opens the
        /// picker when nothing has been picked yet or shows the earlier pick again.
        /// </summary>
        private void radioSelected_CheckedChanged(object sender, EventArgs e)
        {
            if (!isInitializing)
            {
                btnSelect.Enabled = radioSelected.Checked;
                listSelected.Enabled = radioSelected.Checked;
                SetChkOnlySelectedItems();
                SetOptionsEnabledState();

                if (radioSelected.Checked)
                {
                    listSelected.Items.Clear();
                    if (_pfd == null || _selectedPersons == null || _selectedPersons.Count == 0)
                    {
                        OpenSelectPeople();
                    }
                    else
                    {
                        PopulatePersonList(_selectedPersons);
                    }
                }
            }
        }

        /// <summary>
        /// Enables the saved-list combo only while checked and shows the chosen group's people.
        /// Leaving this mode for selected-people mode records that, so OpenSelectPeople can return
        /// here when no person is picked.
        /// </summary>
        private void radioSavedFilter_CheckedChanged(object sender, EventArgs e)
        {
            if (this.isInitializing)
            {
                return;
            }

            this.elementHost.Enabled = this.radioSavedFilter.Checked;

            if (this.radioSavedFilter.Checked && this._savedListsVm.SelectedFilter != null)
            {
                this.DisplaySavedList(this._savedListsVm.SelectedFilter.FilterGroupId);
                this.listSelected.Enabled = true;
            }
            else
            {
                if (!this.radioSavedFilter.Checked && this.radioSelected.Checked)
                {
                    this.savedFilterPreviouslySelected = true;
                }
            }
        }

        /// <summary>
        /// Resolves each person index of the saved group through _db.People and lists the people;
        /// non-positive ids just leave the list empty.
        /// </summary>
        private void DisplaySavedList(long groupId)
        {
            this.listSelected.Items.Clear();
            if (groupId <= 0)
            {
                return;
            }

            var personIndexes = this._db.DynamicFilter.GetPersonsForGroup(groupId);
            var personList = new List<IPerson>();
            foreach (var personIndex in personIndexes)
            {
                var person = this._db.People.Get((int) personIndex);
                personList.Add(person);
            }
            this.PopulatePersonList(personList);
        }

        /// <summary>
        /// Refreshes the list whenever the saved-list combo selection changes; the list stays
        /// disabled for the placeholder item.
        /// </summary>
        private void SavedListsVm_SelectedItemChanged(EventArgs<FilterItem> obj)
        {
            if (obj?.Data == null)
            {
                return;
            }

            this.DisplaySavedList(obj.Data.FilterGroupId);
            this.listSelected.Enabled = !this.IsStubFilterItem(obj.Data);
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            OpenSelectPeople();
        }

        /// <summary>
        /// Private media follows the media box: unchecking media also disables and unchecks it, and
        /// checking media enables and checks it again.
        /// </summary>
        private void chkIncludeMediaFiles_CheckedChanged(object sender, EventArgs e)
        {
            chkIncludePrivateMedia.Enabled = chkIncludeMediaFiles.Checked;
            chkIncludePrivateMedia.Checked = chkIncludePrivateMedia.Enabled;
        }
        #region Password proctection 
        /// <summary>
        /// Protection is on exactly when the checkbox is checked; it changes file names, extensions
        /// and validation.
        /// </summary>
        private bool IsProtected
        {
            get
            {
                return chkEnablePassword.Checked;
            }
        }

        /// <summary>
        /// Clears both passwords and their messages on every toggle, which also creates both
        /// errorProvider keys. Older formats switch the extension to zip when protected; otherwise
        /// SetDefaultFileExt restores the format's extension. The suggested name is then rebuilt
        /// from the database name and date, with ' (Protected)' added when on.
        /// </summary>
        private void chkEnablePassword_CheckedChanged(object sender, EventArgs e)
        {
            label1.Enabled = ((CheckBox)sender).Checked;
            panelPassworAndConfirm.Enabled = ((CheckBox)sender).Checked;
            labelPasswordInvalid.Visible = false;
            txtConfirmPassword.Text = txtPassword.Text = null;
            errorProvider[txtPassword] = null;
            errorProvider[txtConfirmPassword] = null;
            if (IsProtected 
                && _selectedFormat != ExportFormats.FTM2017
                && _selectedFormat != ExportFormats.FTM2017_23
                && _selectedFormat != ExportFormats.FTM2014_1
                && _selectedFormat != ExportFormats.FTM2019
                && _selectedFormat != ExportFormats.FTM2019_v24_0)
            {
                dlgSavePath.DefaultExt = "zip";
            }
            else
            {
                SetDefaultFileExt();
            }

            SetExportFileName(true);
        }

        /// <summary>
        /// An empty password records 'Password required!' and shows the red label; any other text
        /// clears it.
        /// </summary>
        private void txtPassword_Validated(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(((TextBox)sender).Text))
            {
                errorProvider[txtPassword] = "Password required!";
                labelPasswordInvalid.Visible = true;
            }
            else
            {
                errorProvider[txtPassword] = null;
                labelPasswordInvalid.Visible = false;
            }
        }

        /// <summary>
        /// The confirmation fails when it is empty while a password exists, or when it differs;
        /// both empty count as a match here, and the empty password is caught by the first box.
        /// </summary>
        private void txtConfirmPassword_Validated(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(txtPassword.Text) && string.IsNullOrEmpty(txtConfirmPassword.Text))
            {
                errorProvider[txtConfirmPassword] = "Please confirm password";
                labelPasswordInvalid.Visible = true;
            }
            else if (!txtConfirmPassword.Text.Equals(txtPassword.Text))
            {
                errorProvider[txtConfirmPassword] = "Passwords do not match";
                labelPasswordInvalid.Visible = true;
            }
            else
            {
                errorProvider[txtConfirmPassword] = null;
                labelPasswordInvalid.Visible = false;
            }
        }
        #endregion
        /// <summary>
        /// Nothing to do: closing comes from the button's Cancel DialogResult and the form's
        /// CancelButton, both set in InitializeComponent.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {

        }

		#region IPeopleFilterSupport implementation
        /// <summary>
        /// This dialog creates no filters itself, so the call reports nothing done and not
        /// cancelled.
        /// </summary>
        public bool FilterPersonList(bool createNewFilter, ref FilterItem filterItem, bool setFilterInIndex,
            out bool cancelled, bool forceSetSaveButton = false)
		{
            cancelled = false;
            return false;
		}

        /// <summary>
        /// Shows a temporary picker for the saved-lists view model and removes it from the WorkItem
        /// afterwards. On OK it returns the picked ids with cancelled false; otherwise it returns
        /// null with cancelled true.
        /// </summary>
        public List<int> ShowPeopleFilterDialog(List<int> sourceFilter, PeopleCollectionListView.ChangedFilterItem filter, out bool cancelled, bool forceSetSaveButton = false)
        {
            List<int> result = null;
            cancelled = true;
			using (PeopleFilterDialog dialog = this.WorkItem.Items.AddNew<PeopleFilterDialog>())
			{
				var sortOrder = FTM.Shared.Settings.Default.NameOptionsUseAKA || FTM.Shared.Settings.Default.NameOptionsUseTitle || FTM.Shared.Settings.Default.NameOptionsUseMarriedName
					? FtmPersonSortOrder.DisplayName : FtmPersonSortOrder.Name;
				var personManager = (FtmPersonManager)this._db.People;
				var personListTask = personManager.GetSortedBySortOrder(sortOrder, FtmPersonSortOrder.BirthDate, PersonFormatInfo.Default);
				var filteredListTask = personManager.GetSortedBySortOrder(sortOrder, FtmPersonSortOrder.BirthDate, PersonFormatInfo.Default);
				dialog.SetPersonListTask(personListTask, filteredListTask);
				dialog.FilterList = sourceFilter;
				dialog.ViewModel = filter;
				if (forceSetSaveButton)
				{
					dialog.SetForceUseOfSaveButtonText();
				}
                if (DialogResult.OK == dialog.ShowDialog())
                {
                    cancelled = false;
                    result = dialog.FilterList.ToList();
                }

				this.WorkItem.Items.Remove( dialog );
			}

			return result;
        }

        
		/// <summary>
		/// Plain storage for the IPeopleFilterSupport contract; nothing in this dialog reads it.
		/// </summary>
		public FilterItem Filter { get; set; }
		#endregion

		/// <summary>
		/// Disables the list on every change of this radio; the other radio handlers enable it
		/// again when their mode is on.
		/// </summary>
		private void radioAll_CheckedChanged( object sender, EventArgs e )
		{
			listSelected.Enabled = false;
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer layout: radioAll and most include boxes start checked, while privatizing living
		/// people and password protection start off, and the save dialog starts with a ged default
		/// that SetDefaultFileExt replaces. Event handlers are wired here, and OK and Cancel become
		/// the form's accept and cancel buttons.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportDialog));
			this.dlgSavePath = new System.Windows.Forms.SaveFileDialog();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.elementHost = new System.Windows.Forms.Integration.ElementHost();
			this.radioSavedFilter = new System.Windows.Forms.RadioButton();
			this.btnSelect = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.listSelected = new System.Windows.Forms.ListBox();
			this.chkOnlySelectedItems = new System.Windows.Forms.CheckBox();
			this.radioSelected = new System.Windows.Forms.RadioButton();
			this.radioAll = new System.Windows.Forms.RadioButton();
			this.label3 = new System.Windows.Forms.Label();
			this.comboExportFormat = new System.Windows.Forms.ComboBox();
			this.chkIncludePrivateFacts = new System.Windows.Forms.CheckBox();
			this.chkIncludePrivateNotes = new System.Windows.Forms.CheckBox();
			this.chkIncludeMediaFiles = new System.Windows.Forms.CheckBox();
			this.chkIncludeTasks = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.chkPrivatizeLivingPeople = new System.Windows.Forms.CheckBox();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.helpProvider = new System.Windows.Forms.HelpProvider();
			this.chkIncludePublications = new System.Windows.Forms.CheckBox();
			this.chkIncludePrivateMedia = new System.Windows.Forms.CheckBox();
			this.chkEnablePassword = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.txtConfirmPassword = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.panelPasswordEntering = new System.Windows.Forms.Panel();
			this.panelPassworAndConfirm = new System.Windows.Forms.Panel();
			this.labelPasswordInvalid = new System.Windows.Forms.Label();
			this.chkApplyWatermark = new System.Windows.Forms.CheckBox();
			this.chkIncludeStickyNotes = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.labelApplyWatermark = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.panelPasswordEntering.SuspendLayout();
			this.panelPassworAndConfirm.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// dlgSavePath
			// 
			this.dlgSavePath.DefaultExt = "ged";
			resources.ApplyResources(this.dlgSavePath, "dlgSavePath");
			this.dlgSavePath.RestoreDirectory = true;
			this.dlgSavePath.SupportMultiDottedExtensions = true;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.elementHost);
			this.groupBox1.Controls.Add(this.radioSavedFilter);
			this.groupBox1.Controls.Add(this.btnSelect);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.listSelected);
			this.groupBox1.Controls.Add(this.chkOnlySelectedItems);
			this.groupBox1.Controls.Add(this.radioSelected);
			this.groupBox1.Controls.Add(this.radioAll);
			this.groupBox1.Name = "groupBox1";
			this.helpProvider.SetShowHelp(this.groupBox1, ((bool)(resources.GetObject("groupBox1.ShowHelp"))));
			this.groupBox1.TabStop = false;
			// 
			// elementHost
			// 
			resources.ApplyResources(this.elementHost, "elementHost");
			this.elementHost.Name = "elementHost";
			this.elementHost.Child = null;
			// 
			// radioSavedFilter
			// 
			resources.ApplyResources(this.radioSavedFilter, "radioSavedFilter");
			this.radioSavedFilter.Name = "radioSavedFilter";
			this.helpProvider.SetShowHelp(this.radioSavedFilter, ((bool)(resources.GetObject("radioSavedFilter.ShowHelp"))));
			this.radioSavedFilter.TabStop = true;
			this.radioSavedFilter.UseVisualStyleBackColor = true;
			this.radioSavedFilter.CheckedChanged += new System.EventHandler(this.radioSavedFilter_CheckedChanged);
			// 
			// btnSelect
			// 
			resources.ApplyResources(this.btnSelect, "btnSelect");
			this.btnSelect.Name = "btnSelect";
			this.helpProvider.SetShowHelp(this.btnSelect, ((bool)(resources.GetObject("btnSelect.ShowHelp"))));
			this.btnSelect.UseVisualStyleBackColor = true;
			this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			this.helpProvider.SetShowHelp(this.label2, ((bool)(resources.GetObject("label2.ShowHelp"))));
			// 
			// listSelected
			// 
			resources.ApplyResources(this.listSelected, "listSelected");
			this.listSelected.FormattingEnabled = true;
			this.listSelected.Name = "listSelected";
			this.helpProvider.SetShowHelp(this.listSelected, ((bool)(resources.GetObject("listSelected.ShowHelp"))));
			// 
			// chkOnlySelectedItems
			// 
			resources.ApplyResources(this.chkOnlySelectedItems, "chkOnlySelectedItems");
			this.chkOnlySelectedItems.Checked = true;
			this.chkOnlySelectedItems.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkOnlySelectedItems.Name = "chkOnlySelectedItems";
			this.helpProvider.SetShowHelp(this.chkOnlySelectedItems, ((bool)(resources.GetObject("chkOnlySelectedItems.ShowHelp"))));
			this.chkOnlySelectedItems.UseVisualStyleBackColor = true;
			this.chkOnlySelectedItems.CheckedChanged += new System.EventHandler(this.chkOnlySelectedItems_CheckedChanged);
			// 
			// radioSelected
			// 
			resources.ApplyResources(this.radioSelected, "radioSelected");
			this.radioSelected.Name = "radioSelected";
			this.helpProvider.SetShowHelp(this.radioSelected, ((bool)(resources.GetObject("radioSelected.ShowHelp"))));
			this.radioSelected.TabStop = true;
			this.radioSelected.UseVisualStyleBackColor = true;
			this.radioSelected.CheckedChanged += new System.EventHandler(this.radioSelected_CheckedChanged);
			// 
			// radioAll
			// 
			resources.ApplyResources(this.radioAll, "radioAll");
			this.radioAll.Checked = true;
			this.radioAll.Name = "radioAll";
			this.helpProvider.SetShowHelp(this.radioAll, ((bool)(resources.GetObject("radioAll.ShowHelp"))));
			this.radioAll.TabStop = true;
			this.radioAll.UseVisualStyleBackColor = true;
			this.radioAll.CheckedChanged += new System.EventHandler(this.radioAll_CheckedChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			this.helpProvider.SetShowHelp(this.label3, ((bool)(resources.GetObject("label3.ShowHelp"))));
			// 
			// comboExportFormat
			// 
			resources.ApplyResources(this.comboExportFormat, "comboExportFormat");
			this.comboExportFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboExportFormat.FormattingEnabled = true;
			this.comboExportFormat.Name = "comboExportFormat";
			this.helpProvider.SetShowHelp(this.comboExportFormat, ((bool)(resources.GetObject("comboExportFormat.ShowHelp"))));
			this.comboExportFormat.SelectedIndexChanged += new System.EventHandler(this.comboExportFormat_SelectedIndexChanged);
			// 
			// chkIncludePrivateFacts
			// 
			resources.ApplyResources(this.chkIncludePrivateFacts, "chkIncludePrivateFacts");
			this.chkIncludePrivateFacts.Checked = true;
			this.chkIncludePrivateFacts.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkIncludePrivateFacts.Name = "chkIncludePrivateFacts";
			this.helpProvider.SetShowHelp(this.chkIncludePrivateFacts, ((bool)(resources.GetObject("chkIncludePrivateFacts.ShowHelp"))));
			this.chkIncludePrivateFacts.UseVisualStyleBackColor = true;
			// 
			// chkIncludePrivateNotes
			// 
			resources.ApplyResources(this.chkIncludePrivateNotes, "chkIncludePrivateNotes");
			this.chkIncludePrivateNotes.Checked = true;
			this.chkIncludePrivateNotes.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkIncludePrivateNotes.Name = "chkIncludePrivateNotes";
			this.helpProvider.SetShowHelp(this.chkIncludePrivateNotes, ((bool)(resources.GetObject("chkIncludePrivateNotes.ShowHelp"))));
			this.chkIncludePrivateNotes.UseVisualStyleBackColor = true;
			// 
			// chkIncludeMediaFiles
			// 
			resources.ApplyResources(this.chkIncludeMediaFiles, "chkIncludeMediaFiles");
			this.chkIncludeMediaFiles.Checked = true;
			this.chkIncludeMediaFiles.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkIncludeMediaFiles.Name = "chkIncludeMediaFiles";
			this.helpProvider.SetShowHelp(this.chkIncludeMediaFiles, ((bool)(resources.GetObject("chkIncludeMediaFiles.ShowHelp"))));
			this.chkIncludeMediaFiles.UseVisualStyleBackColor = true;
			this.chkIncludeMediaFiles.CheckedChanged += new System.EventHandler(this.chkIncludeMediaFiles_CheckedChanged);
			// 
			// chkIncludeTasks
			// 
			resources.ApplyResources(this.chkIncludeTasks, "chkIncludeTasks");
			this.chkIncludeTasks.Checked = true;
			this.chkIncludeTasks.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkIncludeTasks.Name = "chkIncludeTasks";
			this.helpProvider.SetShowHelp(this.chkIncludeTasks, ((bool)(resources.GetObject("chkIncludeTasks.ShowHelp"))));
			this.chkIncludeTasks.UseVisualStyleBackColor = true;
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Name = "btnOK";
			this.helpProvider.SetShowHelp(this.btnOK, ((bool)(resources.GetObject("btnOK.ShowHelp"))));
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.helpProvider.SetShowHelp(this.btnCancel, ((bool)(resources.GetObject("btnCancel.ShowHelp"))));
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// chkPrivatizeLivingPeople
			// 
			resources.ApplyResources(this.chkPrivatizeLivingPeople, "chkPrivatizeLivingPeople");
			this.chkPrivatizeLivingPeople.Name = "chkPrivatizeLivingPeople";
			this.helpProvider.SetShowHelp(this.chkPrivatizeLivingPeople, ((bool)(resources.GetObject("chkPrivatizeLivingPeople.ShowHelp"))));
			this.chkPrivatizeLivingPeople.UseVisualStyleBackColor = true;
			// 
			// buttonHelp
			// 
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.Name = "buttonHelp";
			this.helpProvider.SetShowHelp(this.buttonHelp, ((bool)(resources.GetObject("buttonHelp.ShowHelp"))));
			this.buttonHelp.UseVisualStyleBackColor = true;
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// chkIncludePublications
			// 
			resources.ApplyResources(this.chkIncludePublications, "chkIncludePublications");
			this.chkIncludePublications.Checked = true;
			this.chkIncludePublications.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkIncludePublications.Name = "chkIncludePublications";
			this.helpProvider.SetShowHelp(this.chkIncludePublications, ((bool)(resources.GetObject("chkIncludePublications.ShowHelp"))));
			this.chkIncludePublications.UseVisualStyleBackColor = true;
			// 
			// chkIncludePrivateMedia
			// 
			resources.ApplyResources(this.chkIncludePrivateMedia, "chkIncludePrivateMedia");
			this.chkIncludePrivateMedia.Checked = true;
			this.chkIncludePrivateMedia.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkIncludePrivateMedia.Name = "chkIncludePrivateMedia";
			this.helpProvider.SetShowHelp(this.chkIncludePrivateMedia, ((bool)(resources.GetObject("chkIncludePrivateMedia.ShowHelp"))));
			this.chkIncludePrivateMedia.UseVisualStyleBackColor = true;
			// 
			// chkEnablePassword
			// 
			resources.ApplyResources(this.chkEnablePassword, "chkEnablePassword");
			this.chkEnablePassword.Name = "chkEnablePassword";
			this.helpProvider.SetShowHelp(this.chkEnablePassword, ((bool)(resources.GetObject("chkEnablePassword.ShowHelp"))));
			this.chkEnablePassword.UseVisualStyleBackColor = true;
			this.chkEnablePassword.CheckedChanged += new System.EventHandler(this.chkEnablePassword_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.helpProvider.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
			// 
			// txtPassword
			// 
			resources.ApplyResources(this.txtPassword, "txtPassword");
			this.txtPassword.Name = "txtPassword";
			this.helpProvider.SetShowHelp(this.txtPassword, ((bool)(resources.GetObject("txtPassword.ShowHelp"))));
			this.txtPassword.Validated += new System.EventHandler(this.txtPassword_Validated);
			// 
			// txtConfirmPassword
			// 
			resources.ApplyResources(this.txtConfirmPassword, "txtConfirmPassword");
			this.txtConfirmPassword.Name = "txtConfirmPassword";
			this.helpProvider.SetShowHelp(this.txtConfirmPassword, ((bool)(resources.GetObject("txtConfirmPassword.ShowHelp"))));
			this.txtConfirmPassword.Validated += new System.EventHandler(this.txtConfirmPassword_Validated);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			this.helpProvider.SetShowHelp(this.label5, ((bool)(resources.GetObject("label5.ShowHelp"))));
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			this.helpProvider.SetShowHelp(this.label6, ((bool)(resources.GetObject("label6.ShowHelp"))));
			// 
			// panelPasswordEntering
			// 
			this.panelPasswordEntering.Controls.Add(this.panelPassworAndConfirm);
			this.panelPasswordEntering.Controls.Add(this.label1);
			this.panelPasswordEntering.Controls.Add(this.chkEnablePassword);
			resources.ApplyResources(this.panelPasswordEntering, "panelPasswordEntering");
			this.panelPasswordEntering.Name = "panelPasswordEntering";
			this.helpProvider.SetShowHelp(this.panelPasswordEntering, ((bool)(resources.GetObject("panelPasswordEntering.ShowHelp"))));
			// 
			// panelPassworAndConfirm
			// 
			this.panelPassworAndConfirm.Controls.Add(this.labelPasswordInvalid);
			this.panelPassworAndConfirm.Controls.Add(this.label6);
			this.panelPassworAndConfirm.Controls.Add(this.label5);
			this.panelPassworAndConfirm.Controls.Add(this.txtPassword);
			this.panelPassworAndConfirm.Controls.Add(this.txtConfirmPassword);
			resources.ApplyResources(this.panelPassworAndConfirm, "panelPassworAndConfirm");
			this.panelPassworAndConfirm.Name = "panelPassworAndConfirm";
			this.helpProvider.SetShowHelp(this.panelPassworAndConfirm, ((bool)(resources.GetObject("panelPassworAndConfirm.ShowHelp"))));
			// 
			// labelPasswordInvalid
			// 
			resources.ApplyResources(this.labelPasswordInvalid, "labelPasswordInvalid");
			this.labelPasswordInvalid.ForeColor = System.Drawing.Color.Red;
			this.labelPasswordInvalid.Name = "labelPasswordInvalid";
			// 
			// chkApplyWatermark
			// 
			resources.ApplyResources(this.chkApplyWatermark, "chkApplyWatermark");
			this.chkApplyWatermark.Name = "chkApplyWatermark";
			this.helpProvider.SetShowHelp(this.chkApplyWatermark, ((bool)(resources.GetObject("chkApplyWatermark.ShowHelp"))));
			this.chkApplyWatermark.UseVisualStyleBackColor = true;
			// 
			// chkIncludeStickyNotes
			// 
			resources.ApplyResources(this.chkIncludeStickyNotes, "chkIncludeStickyNotes");
			this.chkIncludeStickyNotes.Checked = true;
			this.chkIncludeStickyNotes.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkIncludeStickyNotes.Name = "chkIncludeStickyNotes";
			this.helpProvider.SetShowHelp(this.chkIncludeStickyNotes, ((bool)(resources.GetObject("chkIncludeStickyNotes.ShowHelp"))));
			this.chkIncludeStickyNotes.UseVisualStyleBackColor = true;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.chkIncludeStickyNotes);
			this.groupBox2.Controls.Add(this.chkIncludeMediaFiles);
			this.groupBox2.Controls.Add(this.chkIncludePrivateFacts);
			this.groupBox2.Controls.Add(this.chkIncludePrivateNotes);
			this.groupBox2.Controls.Add(this.chkIncludeTasks);
			this.groupBox2.Controls.Add(this.chkIncludePrivateMedia);
			this.groupBox2.Controls.Add(this.chkIncludePublications);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// labelApplyWatermark
			// 
			this.labelApplyWatermark.ForeColor = System.Drawing.SystemColors.ControlDark;
			resources.ApplyResources(this.labelApplyWatermark, "labelApplyWatermark");
			this.labelApplyWatermark.Name = "labelApplyWatermark";
			// 
			// ExportDialog
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.labelApplyWatermark);
			this.Controls.Add(this.panelPasswordEntering);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.chkPrivatizeLivingPeople);
			this.Controls.Add(this.chkApplyWatermark);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.comboExportFormat);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExportDialog";
			this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.ShowInTaskbar = false;
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.panelPasswordEntering.ResumeLayout(false);
			this.panelPasswordEntering.PerformLayout();
			this.panelPassworAndConfirm.ResumeLayout(false);
			this.panelPassworAndConfirm.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
