using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.NextDB;
using FTM.Shared;
using ICSharpCode.SharpZipLib.Zip;
using InLib;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared.Interfaces;

namespace FTM.UI
{
    /// <summary>
    /// Backs up the open tree (the BackupFtmDatabase command: a ControlledWorkItem runs TBackupController,
    /// the backup dialog) and restores a backup (the RestoreFtmDatabase command: the .ftmb named in
    /// State["RestoreFileName"] is unpacked, tree file and media folder, where the user picks, and opened).
    /// </summary>
    public class TreeBackupController<TBackupController> where TBackupController : WorkItemController
    {
        private const string IniName = "backup.ini";

        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        [EventPublication("OpenFtmFile", PublicationScope.Global)]
        public event EventHandler<EventArgs<Tuple<string, bool>>> OpenFtmFile;

        [CommandHandler("BackupFtmDatabase")]
        public void OnBackupFtmDatabase(object sender, EventArgs e)
        {
            if (WorkItem.Services.Get<IDataService>() == null)
                return;
            var activation = WorkItem.Services.Get<IWorkItemActivationService>() as WorkItemActivationService;
            var backup = (activation?.ActiveWorkItem ?? WorkItem).WorkItems.AddNew<ControlledWorkItem<TBackupController>>();
            backup.Run();
            backup.Terminate();
        }

        [CommandHandler("RestoreFtmDatabase")]
        public void OnRestoreFtmDatabase(object sender, EventArgs e)
        {
            string backupFile = (string)WorkItem.RootWorkItem.State["RestoreFileName"];
            WorkItem.RootWorkItem.State["RestoreFileName"] = null;
            BackupIniProperties ini = ReadBackup(backupFile);
            if (ini == null)
                return;
            string extension = Path.GetExtension(ini["Main", "FileName"]);
            Directory.CreateDirectory(Settings.Default.ProjectFolder);
            using (var dialog = new SaveFileDialog
            {
                Title = GlobalStrings.RestoreDialogTitle,
                InitialDirectory = Settings.Default.ProjectFolder,
                FileName = ini["Main", "FileName"],
                Filter = $"*{extension}|*{extension}"
            })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    Restore(backupFile, dialog.FileName);
            }
        }

        /// <summary>
        /// Unpacks the backup into treeFile and its media folder, points the media the backup gathered
        /// into its own media folder at the new one, and opens the tree in place of the open one. False
        /// (told to the user) when the backup is refused or cannot be unpacked there.
        /// </summary>
        public bool Restore(string backupFile, string treeFile)
        {
            BackupIniProperties ini = ReadBackup(backupFile);
            if (ini == null)
                return false;
            string treeName = ini["Main", "FileName"];
            string oldMedia = Path.GetFileNameWithoutExtension(treeName) + " Media/";
            string newMedia = FileUtils.GetMediaDirectory(treeFile);
            try
            {
                WorkItem.Commands["CloseFtmDatabase"].Execute();
                using (var zip = new ZipFile(backupFile))
                {
                    foreach (ZipEntry entry in zip)
                    {
                        string target = !entry.IsFile || entry.Name == oldMedia + IniName ? null
                            : entry.Name == treeName ? treeFile
                            : entry.Name.StartsWith(oldMedia) ? Path.Combine(newMedia, FileUtils.GetValidatedFilePath(entry.Name.Substring(oldMedia.Length)))
                            : null;
                        if (target == null)
                            continue;
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        using (Stream input = zip.GetInputStream(entry), output = File.Create(target))
                            input.CopyTo(output);
                    }
                }

                RelinkMedia(treeFile, ini["Main", "MediaDirectory"]);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is ZipException || e is SQLiteException)
            {
                MessageBox.Show(string.Format(GlobalStrings.RestoreFailed, treeFile, e.Message), GlobalStrings.RestoreDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            OpenFtmFile?.Invoke(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(treeFile, false)));
            return true;
        }

        /// <summary>The backup.ini of a sound, unprotected backup that holds its tree file; else null, told to the user.</summary>
        private static BackupIniProperties ReadBackup(string backupFile)
        {
            string refusal = GlobalStrings.RestoreBackupDamaged;
            try
            {
                using (var zip = new ZipFile(backupFile))
                {
                    ZipEntry iniEntry = zip.Cast<ZipEntry>().FirstOrDefault(entry => entry.IsFile && Path.GetFileName(entry.Name) == IniName);
                    if (zip.Cast<ZipEntry>().Any(entry => entry.IsCrypted))
                    {
                        refusal = GlobalStrings.RestoreBackupPasswordProtected;
                    }
                    else if (iniEntry != null && zip.TestArchive(true))
                    {
                        using (var reader = new StreamReader(zip.GetInputStream(iniEntry)))
                        {
                            BackupIniProperties ini = BackupIniProperties.Load(reader);
                            string treeName = ini["Main", "FileName"];
                            if (!string.IsNullOrEmpty(treeName) && zip.GetEntry(treeName) != null)
                                return ini;
                        }
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is ZipException)
            {
            }

            MessageBox.Show(string.Format(refusal, backupFile), GlobalStrings.RestoreDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return null;
        }

        /// <summary>Media files named by a path in the backed-up tree's media folder are named relative to the tree's own media folder.</summary>
        private static void RelinkMedia(string treeFile, string oldMediaDirectory)
        {
            if (string.IsNullOrEmpty(oldMediaDirectory))
                return;
            var storage = DbProviderFactory.Default.CreateStorageProvider(treeFile);
            if (!storage.Open(false))
                throw new IOException(treeFile);
            var data = new DataManager(DbProviderFactory.Default.CreateDataProvider(storage, true));
            try
            {
                foreach (IMedia media in data.Media.GetAll().Where(m => m.Filename.StartsWith(oldMediaDirectory, StringComparison.OrdinalIgnoreCase)))
                    media.Filename = media.Filename.Substring(oldMediaDirectory.Length);
            }
            finally
            {
                data.Close();
            }
        }
    }
}
