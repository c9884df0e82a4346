using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Export;
using FTM.Services;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.Sync.Data;
using FTM.Sync.Manager;
using FTM.Sync.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared.Interfaces;
using WebServiceProxies;

namespace FTM.UI
{
    /// <summary>The dialog that lists the conflicts of a sync and resolves them (keep desktop, keep online, or by hand).</summary>
    public interface IConflictsDialog : IDisposable
    {
        ConflictCollection Conflicts { get; set; }

        Project OriginalAmtProject { get; set; }

        bool IsSyncConflict { get; set; }

        DialogResult ShowDialog();

        /// <summary>The online changes with the conflicts' resolutions merged in.</summary>
        Project AmtProject(Project amtChanges);

        Project FtmProject(Project ftmChanges);
    }

    /// <summary>The dialog that shows the counts of a sync's changes before they are made (OK goes on).</summary>
    public interface IChangeLogDialog : IDisposable
    {
        DialogResult ShowDialog();
    }

    /// <summary>
    /// Syncs the open linked tree with its online tree (the IncrementalSyncDown command): the local
    /// changes since the last sync go online and the online ones come into the tree file, through the
    /// mappings; conflicts are resolved in the module's conflicts dialog, the changes shown in its
    /// change log first (both made by the factories the start sets).
    /// </summary>
    public class IncrementalSyncController
    {
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        public Func<IConflictsDialog> CreateConflictsDialog { get; set; }

        /// <summary>Pairs the records new on both sides (the sync manager, the local changes, the online changes).</summary>
        public Action<SyncManager, Project, Project> PairDuplicates { get; set; }

        /// <summary>Makes the change log: the data, the online tree's name and changes, the tree file's name and changes, the invitees, the sync manager.</summary>
        public Func<DataManager, string, Project, string, Project, Dictionary<Guid, TreeInvitee>, SyncManager, IChangeLogDialog> CreateChangeLogDialog { get; set; }

        /// <summary>Shows the details of the change log's changes (data, online changes, local changes).</summary>
        public Action<DataManager, Project, Project> ShowChangeDetails { get; set; }

        [EventPublication("SyncUIComplete", PublicationScope.Global)]
        public event EventHandler<EventArgs<FtmSyncState>> SyncUIComplete;

        [CommandHandler("IncrementalSyncDown")]
        public void OnIncrementalSyncDown(object sender, EventArgs e)
        {
            SyncNow();
        }

        [EventSubscription("Publish_SyncChangeLog")]
        public void OnPublishSyncChangeLog(object sender, EventArgs<Tuple<string, Project, string, Project, Dictionary<Guid, TreeInvitee>>> e)
        {
            ShowChangeDetails?.Invoke(WorkItem.Services.Get<IDataService>() as DataManager, e.Data.Item2, e.Data.Item4);
        }

        /// <summary>Syncs the open tree; true when both sides were brought up to date.</summary>
        public bool SyncNow()
        {
            var data = WorkItem.Services.Get<IDataService>() as DataManager;
            if (data == null)
                return false;
            var sync = (SyncManager)WorkItem.Services.Get<ISyncService>();
            sync.OpenDatabase(data.NextDB.Storage, data.Settings.ProjectID, false);
            var state = sync.GetCurrentState();
            if (state == null || state.TreeId == 0)
                return false;
            var tree = sync.GetTreeAttributes(state.TreeId, true);
            if (!sync.AuthorizeSync(SyncOperation.Download) || tree == null || tree.TreeId == 0)
            {
                MessageBox.Show(sync.Error?.Message ?? Settings.Default.SyncNotAvailableMessage, GlobalStrings.SyncStatus, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            var exporter = new VeldaniaSyncExportGenerator { GenerateProjectOnly = true, IncludeGUID = true, SyncManager = sync };
            if (!exporter.InitExport(data, Path.Combine(FileUtils.GetNextTempDir(), "sync.tmp"), false))
                return false;
            exporter.IncludeLivingPeople = true;
            exporter.IncludeMedia = true;
            if (!exporter.RunExport())
                return false;
            var conflicts = sync.GetIncrementalChanges(exporter.Project, out Project ftmChanges, out Project amtChanges);
            PairDuplicates?.Invoke(sync, ftmChanges, amtChanges);
            if (conflicts.People.Count + conflicts.Repositories.Count + conflicts.Sources.Count + conflicts.Artifacts.Count > 0)
            {
                if (CreateConflictsDialog == null)
                    return false;
                // The dialog gives a person of a conflict the conflict's note: a note changed on one side only is kept.
                var notes = ftmChanges.People.Concat(amtChanges.People).Where(p => p.Note != null && !conflicts.People.Any(c => c.Person.Id == p.Id && c.Person.Note != null)).Select(p => Tuple.Create(p, p.Note)).ToList();
                using (var dialog = CreateConflictsDialog())
                {
                    dialog.IsSyncConflict = true;
                    dialog.OriginalAmtProject = amtChanges;
                    dialog.Conflicts = conflicts;
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return false;
                    ftmChanges = dialog.FtmProject(ftmChanges);
                    amtChanges = dialog.AmtProject(amtChanges);
                    notes.ForEach(n => n.Item1.Note = n.Item2);
                }
            }
            if (Settings.Default.SyncShowChangeLog && CreateChangeLogDialog != null)
            {
                var invitees = new Dictionary<Guid, TreeInvitee>();
                using (var log = CreateChangeLogDialog(data, tree.Name, amtChanges, Path.GetFileNameWithoutExtension(data.FileName), ftmChanges, invitees, sync))
                {
                    if (log.ShowDialog() != DialogResult.OK)
                        return false;
                }
            }

            sync.ApplyToOnline(ftmChanges);
            var media = sync.ApplyToTree(data, amtChanges);
            (sync as FTM.Sync.Composite.SyncManager)?.AddMediaToDownload(media, true);
            state.LastSync = DateTime.Now;
            state.TaskType = SyncType.ExplicitDownload;
            sync.UpdateOnlineTreeModified(state);
            state.Status = new SyncStatus { State = SyncState.Completed, Progress = 100 };
            sync.UpdateFtmState(state, true);
            SyncUIComplete?.Invoke(this, new EventArgs<FtmSyncState>(state));
            return true;
        }
    }
}
