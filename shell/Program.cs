using System;
using System.Windows.Forms;
using FTM.Connectivity;
using FTM.Services;
using FTM.Shared;
using FTM.Shared.Controls.ResearchService;
using FTM.Shared.Services;
using FTM.UI;
using FTM.UI.Common.Services;
using FTM.UI.PlanModule.Views.WeatherChecker;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.WinForms;
using Microsoft.Practices.SmartClient.Library;
using Sync.SMK;
using Sync.SMK.FTMCloud;
using Sync.SMK.Services;

namespace FTM
{
    /// <summary>The program's start: the root WorkItem, its services and workspaces, and the main form.</summary>
    public static class Program
    {
        /// <summary>The workspace of the main form that shows the module's main panel.</summary>
        public const string MainWorkspace = "MainWorkspace";

        /// <summary>The workspace that shows dialogs (smart parts with a WindowSmartPartInfo) over the main form.</summary>
        public const string ModalWindows = "ModalWindows";

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            using (MainForm form = new MainForm())
            {
                WorkItem root = CreateRootWorkItem(form);
                // A tree named on the command line ("/F <file>" from "open in new window", or "<file> [<relink>]"
                // from a restore or link) is opened by the main panel as it starts.
                int first = args.Length > 1 && string.Equals(args[0], "/F", StringComparison.OrdinalIgnoreCase) ? 1 : 0;
                if (args.Length > first)
                {
                    root.State["StartupProject"] = args[first];
                    root.State["StartupProjectRelink"] = args.Length > first + 1 ? args[first + 1] : null;
                }

                root.Items.AddNew<LoginStatePublisher>();
                root.Items.AddNew<FTM.WNotifier.WeatherNotifier>();
                CreateModuleWorkItem(root).Items.AddNew<FTM.UI.PlanModule.PlanModuleInit>().Load();
                AddMenu(form, root);
                Application.Run(form);
                Exit(root);
            }
        }

        /// <summary>
        /// The module's own WorkItem under the root, active, as the framework's module loading gives each
        /// module: its panels find what the start shares through their WorkItem's Parent.
        /// </summary>
        public static WorkItem CreateModuleWorkItem(WorkItem root)
        {
            WorkItem module = root.WorkItems.AddNew<WorkItem>("PlanModule");
            module.Activate();
            return module;
        }

        /// <summary>The start's exit path, when the main window has closed: the open tree is closed and the settings saved.</summary>
        public static void Exit(WorkItem root)
        {
            root.Commands["CloseFtmDatabase"].Execute();
            Settings.Default.TrySave();
            root.Terminate();
        }

        /// <summary>Builds the root WorkItem around the main form, as the program and the tests run it.</summary>
        public static WorkItem CreateRootWorkItem(MainForm form)
        {
            WorkItem root = new WorkItem();
            FTMApplicationContext.Instance.MainForm = form;
            root.Services.Add<IWorkItemActivationService>(new WorkItemActivationService());
            root.Services.Add<FTM.UI.Common.Services.IFTMMessageBoxService>(FTM.UI.Common.Services.FTMMessageBoxService.Default);
            root.Services.Add<FTM.Shared.Services.IMessageBoxService>(FTM.UI.Common.Services.FTMMessageBoxService.Default);
            root.Services.Add<FTM.Services.ITransferService>(WebServiceProxies.API3.API3MediaFilesUploader.Instance);
            root.Services.Add<ISyncService>(new FTM.Sync.Composite.SyncManager());
            root.Services.Add<IWorkingSyncService>((FTM.Sync.Manager.SyncManager)root.Services.Get<ISyncService>());
            root.Services.Add<IConnectionManager>(root.Items.AddNew<ConnectionManager>());
            root.Services.Add<ILocatorService>(new LocatorService());
            root.Services.AddNew<WeatherChecker, IWeatherChecker>();
            root.Services.Add<ICloudSyncService>(new CloudSyncService());
            root.Services.Add<ITreeDownloadAggregatorService>(new TreeDownloadAggregatorService());
            root.Services.AddNew<TreeVaultSharingService, ITreeVaultSharingService>();
            root.Services.Add<ISmkCloudTreeUploadService>(root.Items.AddNew<TreeVaultUploadService>());
            root.Services.Add<MyFamily.Shared.IFileSyncSmkCloudServiceController>((TreeVaultUploadService)root.Services.Get<ISmkCloudTreeUploadService>());
            root.Services.Add<FTM.Shared.TreeVault.IExistenceOriginalFileWatcher>(root.Items.AddNew<ExistenceOriginalFileWatcher>());
            root.Services.Add<IFamilySearchService>(new FamilySearchService());
            root.Workspaces.Add(form.Workspace, MainWorkspace);
            root.Workspaces.Add(new WindowWorkspace(form), ModalWindows);
            root.Items.Add(form);
            root.Items.AddNew<TreeFileController>();
            root.Items.AddNew<FTM.UI.SignOutController>();
            root.Items.AddNew<FTM.UI.SyncLinkController>();
            root.Items.AddNew<FTM.UI.FileStatisticsController>();
            root.Items.AddNew<FTM.UI.TreeVaultAccountController>();
            root.Items.AddNew<TreeBackupController<FTM.UI.PlanModule.BackupFileController>>();
            root.Items.AddNew<InitialSyncController>().CreateDialog = () => new FTM.UI.PlanModule.BulkUploadProgressDialog(false, root.Services.Get<FTM.Shared.Services.IMessageBoxService>());
            FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.TreeVault.TreeVaultWidgetInstance.AddTo(root);
            var incrementalSync = root.Items.AddNew<IncrementalSyncController>();
            incrementalSync.CreateChangeLogDialog = (data, amtName, amtChanges, ftmName, ftmChanges, invitees, sync) =>
            {
                var dialog = new FTM.UI.PlanModule.Views.SyncUI.IncrementalSyncChangeLogDialog(data, amtName, amtChanges, ftmName, ftmChanges, invitees, sync);
                root.Items.Add(dialog);
                dialog.Disposed += (sender, e) => root.Items.Remove(dialog);
                return dialog;
            };
            incrementalSync.CreateConflictsDialog = () =>
            {
                var dialog = root.Items.AddNew<FTM.UI.PlanModule.Views.SyncUI.AutoResolveConflictsDialog>();
                dialog.Disposed += (sender, e) => root.Items.Remove(dialog);
                return dialog;
            };
            incrementalSync.PairDuplicates = (sync, ftmChanges, amtChanges) => new FTM.UI.PlanModule.Views.SyncUI.SyncDuplicate.DuplicateResolver(sync).FixDuplicate(ftmChanges, amtChanges);
            incrementalSync.ShowChangeDetails = (data, amtChanges, ftmChanges) =>
            {
                using (var dialog = new FTM.UI.PlanModule.Views.SyncUI.IncrementalSyncChangeDetailsDialog(data, amtChanges, ftmChanges))
                    dialog.ShowDialog(form);
            };
            root.Activate();
            return root;
        }

        /// <summary>The main window's menu: the module's commands that nothing else in the program runs.</summary>
        private static void AddMenu(MainForm form, WorkItem root)
        {
            var menu = new MenuStrip();
            var file = new ToolStripMenuItem("&File");
            var commands = new[]
            {
                ("&Open Tree...", "OpenFtmDialog"), ("&Export...", "FileExport"), ("&Back Up...", "BackupFtmDatabase"),
                ("&Restore...", "RestoreFtmDatabase"), ("Import &Books...", "ImportBooks"), ("Import from Online &Gallery...", "OpenAlbumWalkGallery"),
                ("&Tree Dashboard", "OpenTreeDashBoard"), ("Dashboard &Options...", "DashboardOptions")
            };
            foreach (var (text, command) in commands)
            {
                ToolStripItem item = file.DropDownItems.Add(text, null, (sender, e) => Run(root, command));
                if (command == "ImportBooks")
                {
                    // Books are imported into the open tree.
                    file.DropDownOpening += (sender, e) => item.Enabled = root.Services.Get<MyFamily.Shared.Interfaces.IDataService>() != null;
                }
            }

            menu.Items.Add(file);
            form.Controls.Add(menu);
            form.MainMenuStrip = menu;
        }

        /// <summary>Runs the menu's command; a restore first asks for the backup, as the panels' open dialogs do.</summary>
        private static void Run(WorkItem root, string command)
        {
            if (command == "RestoreFtmDatabase")
            {
                using (var dialog = new OpenFileDialog { Title = GlobalStrings.RestoreDialogTitle, Filter = GlobalStrings.PlanOpenDialogFileFilter, FilterIndex = 3, InitialDirectory = Settings.Default.ProjectFolder })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return;
                    root.State["RestoreFileName"] = dialog.FileName;
                }
            }

            root.Commands[command].Execute();
        }
    }
}
