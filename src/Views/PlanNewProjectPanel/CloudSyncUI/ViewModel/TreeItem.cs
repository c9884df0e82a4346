/*
 * Represents a cloud tree entry tied to a backup manager. It holds a loading flag, a linked flag,
 * and an auto-backup switch that reads and writes the settings of the manager's data manager. An
 * external cancellation token can be linked to the item's own cancellation source. Update copies a
 * cloud document's id, last machine, name, summary and local dates onto the item.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using FTM.Services.Contracts.TreeVault.Model;
using FTM.Shared;
using FTM.Shared.IO;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared;
using Sync.SMK.FTMCloud.Model;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel
{
    public class TreeItem : BaseTreeItem
    {
        public IBackupManager BackupManager { get; }

        public TreeItem(IBackupManager backupManager) : base(backupManager)
        {
            BackupManager = backupManager;
        }

        public TreeItem(IBackupManager backupManager, CancellationToken token) : this(backupManager)
        {
            // When the outside token is cancelled, the item's own source is cancelled too. If that
            // source is null at the moment of cancellation, nothing happens.
            token.Register(CancelHandler);
        }

        void CancelHandler() => _cancellationToken?.Cancel();


        public void CancelLoadSnapshotsHandler()
        {
            CancelHandler();
            // Besides cancelling, this also clears the rendered flag held by the base class.
            _isRendered = false;
        }

        private CancellationTokenSource _cancellationToken;

        private bool _loading;
        public bool Loading
        {
            get => _loading;
            set
            {
                _loading = value;
                RaisePropertyChanged(nameof(Loading));
            }
        }

        public override bool IsRendered { get => base.IsRendered; set => base.IsRendered = value; }

        public override bool IsExpanded { get => base.IsExpanded; set => base.IsExpanded = value; }

        public bool IsBackupAutomatically
        {
            // Reads true only for an item that IsFtmOpenTree marks and only when the settings flag
            // is set. A missing data manager or missing settings reads as false.
            get => this.IsFtmOpenTree && (BackupManager.DataManager?.Settings?.TreeVaultAutoBackup ?? false) == true;
            set
            {
                // Writes go to the settings object reached through the manager, not to this item.
                // Without settings the write is dropped and no change is raised.
                var settings = this.BackupManager.DataManager?.Settings;

                if (settings == null)
                    return;

                settings.TreeVaultAutoBackup = value;
                this.RaisePropertyChanged(nameof(this.IsBackupAutomatically));
            }
        }

        public bool Linked
        {
            get => Get<bool>();
            set => Set(value);
        }

        #region Custom


        /// <summary>
        /// The parameterless overload refreshes the computed auto-backup value, whose inputs live
        /// outside this object.
        /// </summary>
        public override void RaisePropertyChanged()
        {
            RaisePropertyChanged("IsBackupAutomatically");
        }

        /// <summary>
        /// A null document is accepted. The ids and name become null, the summary keeps its
        /// defaults, and both dates fall back to DateTime.MinValue.
        /// </summary>
        internal virtual void Update(DocumentGetResponse doc, Dispatcher dispatcher)
        {
            this.DocumentID = doc?.SyncId;
            this.LastMergedToTreeVaultMachine = doc?.LastMachine;
            this.Name = doc?.DocName;
            this.TreeInfo = new TreeInfo(doc, dispatcher);
            var utcNow = DateTime.UtcNow;
            LastBackup = doc?.GetModifyDateRelativeToClientTime(utcNow).ToLocalTime() ?? DateTime.MinValue;
            Created = doc?.GetCreateDateRelativeToClientTime(utcNow).ToLocalTime() ?? DateTime.MinValue;
        }

        #endregion
    }
}
