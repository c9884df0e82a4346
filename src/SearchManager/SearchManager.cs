using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FTM.Shared;
using Sync.SMK;
using FTM.Sync.Manager;
using FTM.UI.PlanModule.SearchManager.Interfaces;

namespace FTM.UI.PlanModule.SearchManager
{
    /// <summary>
    /// Searches the trees on this computer, the online trees and the cloud backups for a tree name, in the background.
    /// </summary>
    public class SearchManager
    {
        private readonly LocalSearchEngine _localEngine = new LocalSearchEngine();
        private readonly AncestrySearchEngine _ancestryEngine;
        private readonly BackupsSearchEngine _backupsEngine;

        /// <summary>Raised for each tree found, on the search's thread.</summary>
        public event EventHandler<EventArgs<ITreeInfoModelBase>> FoundSomething;

        /// <summary>Raised once the search ends, whether it ran through, failed or was cancelled.</summary>
        public event EventHandler SearchFinished;

        public SearchManager(SyncManager syncManager, ICloudSyncService cloudSyncService)
        {
            _ancestryEngine = syncManager == null ? null : new AncestrySearchEngine { SyncManager = syncManager };
            _backupsEngine = cloudSyncService == null ? null : new BackupsSearchEngine { CloudSyncService = cloudSyncService };
        }

        /// <summary>Starts the search and returns at once.</summary>
        public void StartSearch(string text, CancellationToken cancellationToken)
        {
            Task.Run(() =>
            {
                try
                {
                    Report(() => _localEngine.Search(text, cancellationToken).Where(model => model != null), cancellationToken);
                    if (_ancestryEngine != null)
                        Report(() => _ancestryEngine.Search(text, cancellationToken), cancellationToken);
                    if (_backupsEngine != null)
                        Report(() => _backupsEngine.Search(text, cancellationToken), cancellationToken);
                }
                finally
                {
                    SearchFinished?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>Raises FoundSomething for each hit of one engine; an engine that fails ends only its own part.</summary>
        private void Report(Func<IEnumerable<ITreeInfoModelBase>> search, CancellationToken cancellationToken)
        {
            try
            {
                foreach (var model in search())
                {
                    if (cancellationToken.IsCancellationRequested)
                        return;
                    FoundSomething?.Invoke(this, new EventArgs<ITreeInfoModelBase>(model));
                }
            }
            catch (Exception e)
            {
                Trace.TraceWarning("Tree search: " + e.Message);
            }
        }
    }
}
