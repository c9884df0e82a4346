/*
 * Runs the interactive compact flow for the open tree: a dialog gathers the options, then an
 * optional backup, an analysis and finally compaction run as child work items. The tree's storage
 * is resolved once in the constructor; when it is null, analysis reports cancelled and compaction
 * is skipped. Each step creates its controlled work item, runs it and terminates it before the
 * next starts.
 */
using FTM.Data;
using FTM.Data.DB;
using FTM.Services;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared.Interfaces;
using System.Windows.Forms;

namespace FTM.UI.PlanModule.Services
{
    /// <summary>
    /// Analyze and/or compact a Database
    /// </summary>
    public class CompactHelper
    {
        private readonly WorkItem _workItem;
        private readonly IFtmFileDatabase _ftmFileDatabase;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="workItem">The parent WorkItem</param>
        public CompactHelper(WorkItem workItem)
        {
            _workItem = workItem;
            // Null when the data service is not a DataManager or has no NextDB, which makes
            // AnalyzeCurrentTree return true and stops CompactTree.
            _ftmFileDatabase = (_workItem.Services.Get<IDataService>() as DataManager)?.NextDB?.Storage;
        }

        /// <summary>
        /// Compact the current tree, possibly after optionally creating a backup. Optionally
        /// do an extended analysis first
        /// </summary>
        public void CompactTree()
        {
            using (var compactForm = new CompactFileView { AllowBackup = true })
            {
                compactForm.ShowDialog();

                if (compactForm.DialogResult != DialogResult.OK)
                    return;
                var backup = compactForm.BackupBeforeCompacting;
                var extendedAnalyze = compactForm.ExtendedAnalysis;
                // The order is fixed: back up first, then analyze, and compact only when the
                // analysis was not cancelled.
                if (backup)
                    BackupCurrentTree();
                if (AnalyzeCurrentTree(extendedAnalyze))
                    return;
                CompactCurrentTree();
            }
        }

        /// <summary>
        /// Backs up the current tree
        /// </summary>
        private void BackupCurrentTree()
        {
            // If the registered activation service is not a WorkItemActivationService, the backup
            // is silently skipped.
            WorkItemActivationService wkactvsvc
                                          = _workItem.Services.Get<IWorkItemActivationService>(true)
                                                as WorkItemActivationService;
            if (wkactvsvc == null)
                return;
            // The backup controller runs under the currently active work item, not under this
            // helper's work item.
            var controlledWorkItem
                                          = wkactvsvc.ActiveWorkItem.WorkItems.AddNew<ControlledWorkItem<BackupFileController>>();
            controlledWorkItem.Run();
            controlledWorkItem.Terminate();
        }

        /// <summary>
        /// Compacts the current tree
        /// </summary>
        private void CompactCurrentTree()
        {
            if (_ftmFileDatabase == null)
                return;
            var controlledWorkItem
                                          = _workItem.WorkItems.AddNew<ControlledWorkItem<CompactFileController>>();
            // The storage goes into the work item's state under Plan_Storage before Run;
            // AnalyzeCurrentTree uses the same key.
            controlledWorkItem.State["Plan_Storage"] = _ftmFileDatabase;
            object initialFileSize = null;
            // InitialFileSize is stored as an explicit null.
            controlledWorkItem.State["InitialFileSize"] = initialFileSize;
            controlledWorkItem.Controller.ShowSummary = true;
            controlledWorkItem.Controller.UseCompactLite = true;
            controlledWorkItem.Run();
            controlledWorkItem.Terminate();
        }

        /// <summary>
        /// Analyzes the current tree
        /// </summary>
        /// <param name="useExtendedAnalyze">True to use the more extensive
        /// analysis provided in "Extended" mode</param>
        /// <returns>True if the analysis was canceled, else false</returns>
        private bool AnalyzeCurrentTree(bool useExtendedAnalyze)
        {
            // With no storage there is nothing to analyze; returning true makes CompactTree stop
            // without compacting.
            if (_ftmFileDatabase == null)
                return true;
            var controlledWorkItem
                                          = _workItem.WorkItems.AddNew<ControlledWorkItem<AnalyzeFileController>>();
            controlledWorkItem.State["Plan_Storage"] = _ftmFileDatabase;
            controlledWorkItem.Controller.Extended = useExtendedAnalyze;
            controlledWorkItem.Run();
            // A missing key, null or any non-bool value reads as null, so only a boxed true counts
            // as cancelled.
            var cancelled
                                          = controlledWorkItem.State["Cancelled"] as bool?;
            var bCancelled = (cancelled == true);
            controlledWorkItem.Terminate();
            return bCancelled;
        }
    }
}
