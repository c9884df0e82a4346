/*
 * Lets the user pick a backup folder (the project folder, a custom folder or a removable or
 * recordable drive), a file name and the extras to include, then asks the presenter to write the
 * backup. The injected presenter wires in the data and sync services and triggers Initialize,
 * which fills the folder labels and a dated default file name. SetRemovableDriveList rebuilds the
 * drive list at construction, on each drop-down and on drive-detector events, and records in
 * WritableDrive which drives may be written. btnOK_Click resolves and checks the chosen folder and
 * file name, keeps the dialog open by setting the parent form's DialogResult to None when a check
 * fails, and after the final file-creation test unsubscribes from the detector and calls the
 * presenter's BackupFile.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.SmartClient.Library.Workspaces;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.UI.Common;
using XPBurn;
using FTM.Data.NextDB;
using System.Collections.Generic;
using InstallerLib;
using FTM.UI.PresenterSharedObjects;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.PlanModule
{
    [ToolboxItem(false)]
    [SmartPart]
    public partial class BackupFileView : UserControl, IBackupFileView, ISmartPartInfoProvider
    {
        internal const uint DDD_RAW_TARGET_PATH = 0x00000001;
        internal const uint DDD_REMOVE_DEFINITION = 0x00000002;
        internal const uint DDD_EXACT_MATCH_ON_REMOVE = 0x00000004;
        internal const uint DDD_NO_BROADCAST_SYSTEM = 0x00000008;
        private const string MAPPED_FOLDER_INDICATOR = @"\??\";

        /// <summary>
        /// Designer text of the custom-directory radio button, saved before Initialize formats it,
        /// so the label can be rebuilt with a new path each time the custom folder changes.
        /// </summary>
        private string _customDirFormatText;
        /// <summary>
        /// Set in the constructor from the saved setting when that folder still exists, otherwise
        /// from Utils.GetAllowedSpecialFolder; replaced when the user picks a folder in the
        /// browser.
        /// </summary>
        private string _customDirectory = null;
        /// <summary>
        /// Project folder from shared settings, set by Initialize; btnOK_Click also falls back to
        /// it when neither other option is checked.
        /// </summary>
        private string _defaultPath;
        /// <summary>
        /// Logical drive roots such as "E:\" from the last refresh.
        /// </summary>
        private string[] _drives;
        /// <summary>
        /// Keyed by drive root such as "E:\". Once a drive is stored as false it stays false on
        /// later refreshes, because that entry is checked first. btnOK_Click looks up root + "\"
        /// for CD drives and treats a missing key as not writable.
        /// </summary>
        private Dictionary<string, bool> WritableDrive = new Dictionary<string, bool>();

        /// <summary>
        /// Checked in this order by ShortenPath; the first entry contained in a path decides how it
        /// is cropped.
        /// </summary>
        private List<string> SpecialFolders = new List<string>
        {
            Environment.GetFolderPath(Environment.SpecialFolder.Personal),
            Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
            Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
            Environment.GetFolderPath(Environment.SpecialFolder.MyMusic),
            Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)
         };


        /// <summary>
        /// Target folder as last resolved; Initialize seeds it with _defaultPath and btnOK_Click
        /// overwrites it.
        /// </summary>
        private string _backupDirectory;
        /// <summary>
        /// Parent height before the first expand; 0 means it has not been captured yet.
        /// </summary>
        private int _initParentHeight = 0;

        private BackupFilePresenter _presenter;

        public string BackupDirectory
        {
            get
            {
                // Requires Initialize or btnOK_Click to have set _backupDirectory first.
                var path = this._backupDirectory;
                
                // For a removable drive the text may still carry a volume label: "E:\  [USB]" is
                // cut at "[" and trimmed to "E:\".
                if (rbtnRemovableMedia.Checked && path.IndexOf("[") > -1)
                {
                    path = this._backupDirectory.Substring(0, path.IndexOf("[")).Trim();
                }

                return path;
            }
        }

        public bool IncludeLinkedMedia
        {
            get { return cboxIncludeExternalMedia.Checked; }
        }

        public bool IncludeHistoricalFacts
        {
            get { return chkIncludeHistoricalFacts.Checked; }
        }

        public bool IncludeWebFavorites
        {
            get { return chkIncludeWebFavorites.Checked; }
        }

        public bool IncludeSync
        {
            // A disabled box never asks for sync even if checked; Initialize disables it when
            // there is no sync service or no current sync state.
            get { return chkIncludeSync.Enabled && chkIncludeSync.Checked; }
        }

        public bool IncludeStickyNotes
        {
            // Counts only while the box is enabled.
            get { return chkIncludeStickyNotes.Enabled && chkIncludeStickyNotes.Checked; }
        }

        public string BackupFileName
        {
            get { return textBackupFileName.Text; }
        }

        /// <summary>
        /// Filled by the object builder with a new presenter. Links the presenter back to this view
        /// and, only when an IDataService is registered, passes the sync and data services on and
        /// runs Initialize. Without a data service Initialize never runs, so the folder labels keep
        /// their format text and the file name stays empty.
        /// </summary>
        [CreateNew]
        public BackupFilePresenter Presenter
        {
            set
            {
                _presenter = value;
                _presenter.View = this;
                IDataService dataService = _presenter.WorkItem.Services.Get<IDataService>();

                if (dataService != null)
                {
                    _presenter.SyncService = _presenter.WorkItem.Services.Get<ISyncService>();
                    _presenter.DataService = dataService;
                    // Must follow the SyncService assignment, because Initialize reads SyncService
                    // to decide whether the sync box is enabled. The cast requires the data
                    // service to be an FTM.Data.DataManager.
                    Initialize(((FTM.Data.DataManager)dataService).NextDB);
                }
            }
        }

        public BackupFileView()
        {
            // Builds the controls first; everything below reads or changes them.
            InitializeComponent();
            label1.Visible = false; //nothing currently hidden on this version of the dialog
            textBackupFileName.TextChanged += new EventHandler(textBackupFileName_TextChanged);
            // Must be read before Initialize runs, because Initialize replaces the button text
            // with the formatted path.
            _customDirFormatText = rbtnCustomDirectory.Text;
            // Falls back when the saved path is empty or the folder no longer exists.
            _customDirectory = string.IsNullOrEmpty(Properties.Settings.Default.BackupCustomPath) || !Directory.Exists(Properties.Settings.Default.BackupCustomPath) ? FTM.Shared.Utils.GetAllowedSpecialFolder() : Properties.Settings.Default.BackupCustomPath;
            // With no drive detector the list is refreshed only here and when the drop-down opens.
            if (FTM.Shared.DriveDetector.Instance != null)
            {
                FTM.Shared.DriveDetector.Instance.DeviceArrived += new FTM.Shared.DriveDetectorEventHandler(OnDriveArrived);
                FTM.Shared.DriveDetector.Instance.DeviceRemoved += new FTM.Shared.DriveDetectorEventHandler(OnDriveRemoved);
            }

            SetRemovableDriveList();

            pBoxIcon.Image = SystemIcons.Information.ToBitmap();
            helpProvider.HelpNamespace = FTM.Shared.Utils.GetHelpFilePath();

            // historical facts are not offered in the starter edition
            if (RegistryManager.IsStarterEdition)
            {
                // Unchecking as well as hiding makes IncludeHistoricalFacts return false in this
                // edition.
                chkIncludeHistoricalFacts.Checked = false;
                chkIncludeHistoricalFacts.Visible = false;
            }
        }

        /// <summary>
        /// Returns at once for a null db, leaving every label and the file name untouched.
        /// Otherwise resets the sync box to off and disabled, turns it on only when the presenter
        /// has a sync service reporting a non-null current state, and then sets the folder labels,
        /// tooltips and default name.
        /// </summary>
        public void Initialize(IFtmDatabaseNext db)
        {
            if (db == null)
                return;

            chkIncludeSync.Enabled = false;
            chkIncludeSync.Checked = false;
            if (_presenter != null)
            {
                _presenter.DB = db;
                if ((_presenter.SyncService != null) && (_presenter.SyncService.GetCurrentState() != null))
                {
                    chkIncludeSync.Enabled = true;
                    chkIncludeSync.Checked = true;
                }
            }

            string aileNameWithoutExtension = db.FileName;
            // Throw in the radio button for the default directory
            _defaultPath = FTM.Shared.Settings.Default.ProjectFolder;

            // The working-directory text is used as its own format string, so once formatted it
            // has no placeholder left and a second call leaves the first path in place.
            rbtnWorkingDirectory.Text = String.Format(rbtnWorkingDirectory.Text,
                                                      ShortenPath(_defaultPath));

            // Uses the saved format text, so this line can be re-applied whenever the custom
            // folder changes.
            rbtnCustomDirectory.Text = string.Format(_customDirFormatText, ShortenPath(_customDirectory));
            toolTip1.SetToolTip(rbtnWorkingDirectory, _defaultPath);
            toolTip1.SetToolTip(rbtnCustomDirectory, _customDirectory);
            // Starts with the project folder as the target until btnOK_Click resolves the user's
            // choice.
            _backupDirectory = _defaultPath;

            // Drops both directory and extension: "C:\Trees\Tree.ftm" gives "Tree", and the next
            // lines make it "Tree_YYYY-MM-DD.ftmb" with month and day zero-padded.
            string strippedName = Path.GetFileNameWithoutExtension(aileNameWithoutExtension);
            DateTime now = DateTime.Now;
            strippedName += "_" + now.Year.ToString() + "-" + TwoDigit(now.Month) + "-" + TwoDigit(now.Day);

            strippedName = strippedName + ".ftmb";
            textBackupFileName.Text = strippedName;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {

            // The base class runs first; F1 then opens help whatever it returned and is reported
            // as handled.
            bool done = base.ProcessCmdKey(ref msg, keyData);
            if (keyData == Keys.F1)
            {
                button1_Click(null, null);
                done = true;
            }
            return done;
        }


        /// <summary>
        /// Detector events can arrive off the UI thread, so the refresh is posted to the control's
        /// thread with BeginInvoke. If posting fails, for example because the handle is gone, both
        /// handlers are unsubscribed so this view gets no more device events.
        /// </summary>
        void OnDriveArrived(object sender, FTM.Shared.DriveDetectorEventArgs e)
        {
            try
            {
                this.BeginInvoke(new MethodInvoker(delegate() { SetRemovableDriveList(); }));
            }
            catch
            {
                if (FTM.Shared.DriveDetector.Instance != null)
                {
                    FTM.Shared.DriveDetector.Instance.DeviceArrived -= new FTM.Shared.DriveDetectorEventHandler(OnDriveArrived);
                    FTM.Shared.DriveDetector.Instance.DeviceRemoved -= new FTM.Shared.DriveDetectorEventHandler(OnDriveRemoved);
                }
            }
        }

        /// <summary>
        /// Same as OnDriveArrived, for a removed device.
        /// </summary>
        void OnDriveRemoved(object sender, FTM.Shared.DriveDetectorEventArgs e)
        {
            try
            {
                this.BeginInvoke(new MethodInvoker(delegate() { SetRemovableDriveList(); }));
            }
            catch
            {
                if (FTM.Shared.DriveDetector.Instance != null)
                {
                    FTM.Shared.DriveDetector.Instance.DeviceArrived -= new FTM.Shared.DriveDetectorEventHandler(OnDriveArrived);
                    FTM.Shared.DriveDetector.Instance.DeviceRemoved -= new FTM.Shared.DriveDetectorEventHandler(OnDriveRemoved);
                }
            }
        }

        /// <summary>
        /// Ordinal, position-by-position comparison: the same drives in a different order count as
        /// different. Expects non-null arrays and non-null elements in list1.
        /// </summary>
        private bool AreEqual(string[] list1, string[] list2)
        {
            if (list1.Length != list2.Length)
                return false;

            for (int i = 0; i < list1.Length; i++)
            {
                if (!list1[i].Equals(list2[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the removable-drive drop-down. Removable drives are listed when not already
        /// marked unwritable; CD drives are listed only when at least one recorder is reported and
        /// the drive's device path matches a recorder. The radio button is enabled only when at
        /// least one item is listed.
        /// </summary>
        private void SetRemovableDriveList()
        {
            string[] driveList = null;

            //Save the selected drive since all items will be cleared
            //the selected drive will try to be set back to what it was when possible
            string selectedDrive;

            try
            {
                // On failure driveList stays null; the loop below then throws inside the outer
                // try, whose catch returns with the list already cleared.
                driveList = Directory.GetLogicalDrives();
            }
            catch
            {
            }

            try
            {
                // Saved before Clear, which drops the selection; an empty string stands for no
                // selection.
                selectedDrive = (removableDriveList.SelectedItem == null) ? "":removableDriveList.SelectedItem.ToString();
                removableDriveList.Items.Clear();
                removableDriveList.ResetText();
                _drives = driveList;
                //disable listener for device removed to prevent open files to be closed while device is being detected
                if (FTM.Shared.DriveDetector.Instance != null)
                {
                   FTM.Shared.DriveDetector.Instance.DisableQueryRemove();
                }
                
                ArrayList list = null;
                try
                {
                    // Recorder enumeration can fail; an empty list then keeps every CD drive out.
                    XPBurnCD xc = new XPBurnCD();
                    list = xc.RecorderDrives;
                }
                catch
                {
                    list = new ArrayList();
                }
                foreach (string drive in _drives)
                {
                    DriveInfo info = new DriveInfo(drive);
                    if ((info.DriveType == DriveType.Removable) || ((info.DriveType == DriveType.CDRom && list.Count > 0)))
                    {
                        // Example: a CD reader "D:\" whose device path matches no recorder is
                        // stored as false and never listed; a drive already stored as false is
                        // skipped without another check.
                        if ((WritableDrive.ContainsKey(drive) && WritableDrive[drive] == false) || ((info.DriveType == DriveType.CDRom) && !IsInRecorderList(list, drive)))
                            WritableDrive[drive] = false;
                        else
                        {
                            WritableDrive[drive] = true;
                            try
                            {
                                // Short-circuit keeps VolumeLabel from being read for "A:\".
                                // Labels give items such as "E:\  [USB]", which btnOK_Click and
                                // BackupDirectory strip back to the root.
                                if (!drive.Equals(@"A:\") && (info.VolumeLabel.Length > 0))
                                    removableDriveList.Items.Add(new DriveItem(
                                        drive + "  [" + info.VolumeLabel + "]",
                                        info.DriveType));
                                else
                                    removableDriveList.Items.Add(new DriveItem(drive, info.DriveType));
                            }
                            catch
                            {
                                // Reading the volume label can throw, for example with no media
                                // inserted; the bare root is listed instead.
                                removableDriveList.Items.Add(new DriveItem(drive,info.DriveType));
                            }
                        }
                    }
                }

                if (removableDriveList.Items.Count > 0)
                {
                    // Index 0 is the fallback when the earlier selection is gone; an empty saved
                    // selection matches no item.
                    int index = 0;
                    //Try to set the selected item back to what it was after refresh
                    if (selectedDrive != null)
                    {
                        for (int i = 0; i < removableDriveList.Items.Count; i++)
                        {
                            if (removableDriveList.Items[i].ToString().Equals(selectedDrive))
                            {
                                index = i;
                                break;
                            }
                        }
                    }
                    removableDriveList.SelectedIndex = index;
                    rbtnRemovableMedia.Enabled = true;
                }
                else
                {
                    // Get rid of choice
                    rbtnRemovableMedia.Enabled = false;
                }
            }
            catch
            {
                // Any error leaves the items added so far and the radio button's previous enabled
                // state.
                return;
            }
        }

        [DllImport("kernel32.dll")]
        internal static extern bool DefineDosDevice(uint dwFlags, string lpDeviceName, string lpTargetPath);

        [DllImport("Kernel32.dll")]
        internal static extern uint QueryDosDevice(string lpDeviceName, StringBuilder lpTargetPath, uint ucchMax);

        /// <summary>
        /// Turns "E:\" into "E:" and asks QueryDosDevice for the device path it maps to, for
        /// comparison with recorder entries. The return value is ignored, so a failed call yields
        /// whatever the 1024-character buffer holds, normally empty.
        /// </summary>
        private string GetDeviceMap(string driveLetter)
        {
            driveLetter = driveLetter.Substring(0, 2);
            StringBuilder deviceMap = new StringBuilder(1024);
            QueryDosDevice(driveLetter, deviceMap, 1024);
            return deviceMap.ToString();
        }

        /// <summary>
        /// Compares each recorder entry's text with the drive's device path by exact,
        /// case-sensitive match.
        /// </summary>
        private bool IsInRecorderList(ArrayList cdRecorders, string drive)
        {
            string driveMap = GetDeviceMap(drive);
            foreach (object o in cdRecorders)
            {
                if (o.ToString().Equals(driveMap))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up the Win32_CDROMDrive instance whose Drive property equals the first two
        /// characters, for example "E:", and scans its Capabilities. Returns false when no instance
        /// matches, the code is absent or the loop throws; GetInstances runs outside the try, so
        /// its errors reach the caller.
        /// </summary>
        private bool IsWritable(string physicalName)
        {
            physicalName = physicalName.Substring(0, 2);
            using (ManagementClass cdromDrive = new ManagementClass("Win32_CDROMDrive"))
            {
                ManagementObjectCollection cdroms = cdromDrive.GetInstances();
                try
                {
                    if (cdroms != null)
                    {
                        foreach (object o in cdroms)
                        {
                            try
                            {
                                ManagementObject cdrom = o as ManagementObject;
                                if (cdrom != null)
                                {
                                    // A missing Drive or Capabilities value throws here and is
                                    // skipped by the inner catch, moving on to the next instance.
                                    if (cdrom["Drive"].ToString().ToString().Equals(physicalName))
                                    {
                                        ushort[] caps = (ushort[])cdrom["Capabilities"];
                                        foreach (ushort cap in caps)
                                        {
                                            if (cap == (ushort)4) //Writable
                                                return true;
                                        }
                                        return false; //Reaching here implies the cap was not found
                                    }
                                }
                            }
                            catch { }
                        }
                        return false;
                    }
                    else
                        return false;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Replaces the special-folder prefix with its last segment: folder
        /// "C:\Users\&lt;user&gt;\Documents" and path "C:\Users\&lt;user&gt;\Documents\Backups"
        /// give "Documents\Backups". Assumes path starts with specialFolder; a folder with no
        /// separator is returned alone.
        /// </summary>
        private string CropSpecialFolderPath(string specialFolder, string path)
        {
            if (specialFolder.LastIndexOf(Path.DirectorySeparatorChar) < 0)
                return specialFolder;
            
            return specialFolder.Substring(specialFolder.LastIndexOf(Path.DirectorySeparatorChar) + 1) + path.Substring(specialFolder.Length);
        }

        /// <summary>
        /// Null becomes empty. The first special folder contained in the path is cropped to its
        /// last segment, then the result is shortened to 36 characters by
        /// FileUtils.GetShortenedPath. An empty special-folder entry matches any path and, being
        /// empty, leaves the path uncropped. Errors give an empty string.
        /// </summary>
        private string ShortenPath(string path)
        {
            if (path == null)
            {
                path = string.Empty;
            }

            try
            {
                var folder = SpecialFolders.FirstOrDefault(x => path.Contains(x));

                return FileUtils.GetShortenedPath(string.IsNullOrEmpty(folder) ? path : CropSpecialFolderPath(folder, path), 36);
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Zero-pads single digits: 7 gives "07", 12 gives "12".
        /// </summary>
        private string TwoDigit(int number)
        {
            if (number < 10)
                return "0" + Convert.ToString(number);
            return Convert.ToString(number);
        }

        /// <summary>
        /// For a request that WindowSmartPartInfo satisfies, returns a modal, fixed-border dialog
        /// setup with OK and Cancel as accept and cancel buttons. Any other type is created through
        /// Activator, so it needs a public parameterless constructor and must implement
        /// ISmartPartInfo.
        /// </summary>
        public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
        {
            ISmartPartInfo spInfo;
            if (smartPartInfoType.IsAssignableFrom(typeof(WindowSmartPartInfo)))
            {
                WindowSmartPartInfo windowSmartPartInfo = new WindowSmartPartInfo();
                windowSmartPartInfo.Modal = true;
                windowSmartPartInfo.MinimizeBox = false;
                windowSmartPartInfo.MaximizeBox = false;
                windowSmartPartInfo.ControlBox = true;
                windowSmartPartInfo.Keys["FormBorderStyle"] = FormBorderStyle.FixedDialog;
                // Enter presses OK, whose DialogResult OK closes the form unless btnOK_Click
                // resets it to None.
                windowSmartPartInfo.Keys["AcceptButton"] = btnOK;
                windowSmartPartInfo.Keys["CancelButton"] = btnCancel;
                windowSmartPartInfo.Keys["FormStartPosition"] = FormStartPosition.CenterParent;
                windowSmartPartInfo.Keys["ShowInTaskBar"] = false;
                windowSmartPartInfo.Keys["ShowIcon"] = false;
                spInfo = windowSmartPartInfo;
            }
            else
            {
                spInfo = Activator.CreateInstance(smartPartInfoType) as ISmartPartInfo;
            }
            spInfo.Description = GlobalStrings.BackupDialogDescription;
            spInfo.Title = GlobalStrings.BackupDialogTitle;
            return spInfo;
        }

        private void btnChangeDirectory_Click(object sender, EventArgs e)
        {

            // The custom option is selected before the browser opens, so cancelling leaves it
            // selected with the previous folder.
            rbtnRemovableMedia.Checked = false;
            rbtnCustomDirectory.Checked = true;
            rbtnWorkingDirectory.Checked = false;

            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                fbd.SelectedPath = _customDirectory;
                if (DialogResult.OK == fbd.ShowDialog())
                {

                    try
                    {
                        // A folder where no test file can be created sends the choice back to the
                        // working directory.
                        if (!Utils.TestFileCreation(fbd.SelectedPath))
                        {
                            rbtnWorkingDirectory.Checked = true;
                            rbtnCustomDirectory.Checked = false;
                            return;
                        }
                        string localAppDataFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        // Warns but still accepts a folder that starts with the local application
                        // data folder and contains "burn" after that prefix, both
                        // case-insensitive.
                        if ((fbd.SelectedPath.IndexOf(localAppDataFolder, 0, System.StringComparison.InvariantCultureIgnoreCase) == 0) && (fbd.SelectedPath.IndexOf("burn", localAppDataFolder.Length, System.StringComparison.InvariantCultureIgnoreCase) > 0))
                        {
                            // show warning TEMP folder selected
                            MessageBox.Show(GlobalStrings.BackupCDTempFolderWarning, GlobalStrings.BackupDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        _customDirectory = fbd.SelectedPath;
                        toolTip1.SetToolTip(rbtnCustomDirectory, _customDirectory);
                        // Only the in-memory setting changes here; it is not saved in this method.
                        Properties.Settings.Default.BackupCustomPath = _customDirectory;
                        rbtnCustomDirectory.Text = string.Format(_customDirFormatText, ShortenPath(_customDirectory));
                        rbtnRemovableMedia.Checked = false;
                        rbtnWorkingDirectory.Checked = false;
                        rbtnCustomDirectory.Checked = true;
                    }
                    catch (NotSupportedException)
                    {
                        // A NotSupportedException from the steps above reverts to the working
                        // directory and shows an error.
                        rbtnWorkingDirectory.Checked = true;
                        rbtnCustomDirectory.Checked = false;
                        MessageBox.Show(GlobalStrings.BackupSelectValidDirectory, GlobalStrings.ErrorCaption,
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The project folder is used unless the removable or custom option is checked.
            _backupDirectory = _defaultPath;
            if (rbtnRemovableMedia.Checked)
                _backupDirectory = removableDriveList.Text;
            else if (rbtnCustomDirectory.Checked)
                _backupDirectory = _customDirectory;

            // Drive entries look like "E:\  [USB]". Cutting one character before "[" and trimming
            // turns this into "E:\". Folders are taken whole, even with "[" in their names.
            if (rbtnRemovableMedia.Checked && _backupDirectory.IndexOf("[") > -1)
                _backupDirectory = _backupDirectory.Substring(0, _backupDirectory.IndexOf("[") - 1).Trim();
           

            // "E:\Backup" gives "E:" and a UNC path gives "\\"; a one-character path is used
            // whole.
            string root = _backupDirectory.Length < 2 ? _backupDirectory : _backupDirectory.Substring(0, 2);
            bool isNetworkDrive = (root.Equals(@"\\")); 
            bool isCDRom = false;


            if (!isNetworkDrive && root.Length > 0)
            {
                // DriveInfo is consulted only for non-UNC roots.
                isCDRom = (new DriveInfo(root).DriveType == DriveType.CDRom);
            }

            bool isWritableCDRom = false;

            // The map is keyed with a trailing backslash, so "E:" is looked up as "E:\"; a missing
            // key counts as not writable.
            if ((isCDRom) && (!WritableDrive.TryGetValue(root+@"\", out isWritableCDRom)))
            {
                isWritableCDRom = false;
            }

            // An empty target, such as a removable choice with no drive listed, keeps the dialog
            // open.
            if (_backupDirectory.Length == 0)
            {
                MessageBox.Show(GlobalStrings.BackupSelectValidDirectory, GlobalStrings.BackupDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                (this.Parent as Form).DialogResult = DialogResult.None;
                return;
            }
            else
            if (!isCDRom && (!Directory.Exists(_backupDirectory)))
            {
                if (isNetworkDrive)
                {
                    MessageBox.Show(String.Format(GlobalStrings.CannotCreateAFileInBecauseYouDoNotHaveRightsInThatDirectory, _backupDirectory), GlobalStrings.BackupDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    (this.Parent as Form).DialogResult = DialogResult.None;
                }
                else
                {
                    MessageBox.Show(GlobalStrings.BackupSelectValidDirectory, GlobalStrings.BackupDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    (this.Parent as Form).DialogResult = DialogResult.None;
                }
            }
            else
                if (isCDRom && !isWritableCDRom)
                {
                    MessageBox.Show(GlobalStrings.BackupSelectValidDirectory, GlobalStrings.BackupDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    (this.Parent as Form).DialogResult = DialogResult.None;
                    return;
                }
                else
                {
                    string fileName;
                    // A missing or different extension gets ".ftmb" appended: "Tree.zip" becomes
                    // "Tree.zip.ftmb", while "Tree.FTMB" is kept. Setting the text reruns the
                    // OK-button check.
                    fileName = textBackupFileName.Text.Trim();
                    string extension = Path.GetExtension(fileName);
                    if (string.IsNullOrEmpty(extension) || !extension.Equals(".ftmb", StringComparison.InvariantCultureIgnoreCase))
                    {
                        textBackupFileName.Text = fileName = fileName + ".ftmb";
                    }
                    // BackupDirectory strips any volume label; GetFullPath normalises both paths
                    // so the comparison below is on full paths.
                    string backupFilePath = System.IO.Path.GetFullPath(BackupDirectory + @"\" + BackupFileName);
                    if (File.Exists(backupFilePath))
                    {
                        // The backup may not overwrite the open tree's own file, compared
                        // case-insensitively.
                        if (backupFilePath.Equals(System.IO.Path.GetFullPath(_presenter.ProjectFileName), StringComparison.InvariantCultureIgnoreCase))
                        {
                            MessageBox.Show(GlobalStrings.BackupFileNameSameAsTreeName, GlobalStrings.BackupDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            (this.Parent as Form).DialogResult = DialogResult.None;
                            return;
                        }
                        else
                        if (DialogResult.Yes == MessageBox.Show(string.Format(GlobalStrings.BackupOverwriteFile, BackupFileName),
                            GlobalStrings.BackupDialogTitle, MessageBoxButtons.YesNo))
                        {
                            (this.Parent as Form).DialogResult = btnOK.DialogResult;
                        }
                        else
                        {
                            (this.Parent as Form).DialogResult = DialogResult.None;
                            return;
                        }
                    }
                    else
                    {
                        (this.Parent as Form).DialogResult = btnOK.DialogResult;
                    }
                }

            // Reached by every path that did not return above; a folder where no file can be
            // created keeps the dialog open.
            if (!Utils.TestFileCreation(BackupDirectory))
            {
                (this.Parent as Form).DialogResult = DialogResult.None;
                return;
            }

            // A new delegate for the same method and target compares equal, so these removals
            // detach the handlers added in the constructor, stopping refreshes during the backup.
            if (FTM.Shared.DriveDetector.Instance != null)
            {
                FTM.Shared.DriveDetector.Instance.DeviceArrived -= new FTM.Shared.DriveDetectorEventHandler(OnDriveArrived);
                FTM.Shared.DriveDetector.Instance.DeviceRemoved -= new FTM.Shared.DriveDetectorEventHandler(OnDriveRemoved);
            }
            _presenter.BackupFile();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancel's DialogResult closes the form; this only detaches the device handlers.
            if (FTM.Shared.DriveDetector.Instance != null)
            {
                FTM.Shared.DriveDetector.Instance.DeviceArrived -= new FTM.Shared.DriveDetectorEventHandler(OnDriveArrived);
                FTM.Shared.DriveDetector.Instance.DeviceRemoved -= new FTM.Shared.DriveDetectorEventHandler(OnDriveRemoved);
            }
        }

        /// <summary>
        /// Opening the list selects the removable option and refreshes, so media inserted since the
        /// last refresh appears.
        /// </summary>
        private void removableDriveList_DropDown(object sender, EventArgs e)
        {
            rbtnRemovableMedia.Checked = true;
            rbtnCustomDirectory.Checked = false;
            rbtnWorkingDirectory.Checked = false;
            SetRemovableDriveList();
        }

        private void rbtnRemovableMedia_CheckedChanged(object sender, EventArgs e)
        {
            // The designer starts the list in gray text; it becomes usable and dark only while the
            // removable option is checked.
            removableDriveList.Enabled = rbtnRemovableMedia.Checked;
            removableDriveList.ForeColor = rbtnRemovableMedia.Checked ? SystemColors.WindowText : SystemColors.GrayText;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Opens the help file at this view's navigator and keyword; ProcessCmdKey also calls
            // this for F1 with null arguments.
            HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this),
            helpProvider.GetHelpKeyword(this));
        }

        private void rbtnWorkingDirectory_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void rbuttonCustomDirectory_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void BackupDialog_MouseMove(object sender, MouseEventArgs e)
        {
        }

        #region moreLess Logic
        private void BackupDialog_Load(object sender, EventArgs e)
        {
        }

        private void BackupDialog_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Toggles the extra text and grows the parent by the label's height. The base height is
        /// captured on the first click so repeated toggles never accumulate: a 300-pixel parent
        /// with a 60-pixel label goes to 360 and back to 300.
        /// </summary>
        private void lblHeading_Click(object sender, EventArgs e)
        {
            if (_initParentHeight == 0)
            {
                _initParentHeight = this.Parent.Height;
            }

            lblMoreText.Visible = !lblMoreText.Visible;

            if (lblMoreText.Visible)
            {
                this.Parent.Height = _initParentHeight + lblMoreText.Height;
            }
            else
            {
                this.Parent.Height = _initParentHeight;
            }
        }
        #endregion

        private void textBackupFileName_TextChanged(object sender, EventArgs e)
        {
            // OK is enabled only when the trimmed name has a non-empty part before its extension:
            // "   " and ".ftmb" disable it, "a.ftmb" enables it.
            btnOK.Enabled = false;
            string backupFileName = textBackupFileName.Text.Trim();
            if (!string.IsNullOrEmpty(backupFileName) && !string.IsNullOrEmpty(Path.GetFileNameWithoutExtension(backupFileName)))
            {
                btnOK.Enabled = true;
            }
        }
    }
}
