namespace FTM.Shared.Services
{
    /// <summary>The service that runs the syncs of the open tree with its online copy, one at a time.</summary>
    public interface IWorkingSyncService
    {
        /// <summary>A sync runs now.</summary>
        bool IsWorking { get; }

        /// <summary>Stops the sync that runs; the tree keeps what the sync wrote so far.</summary>
        void CancelSync();

        event System.Action OnSyncBegin;

        event System.Action OnSyncEnd;
    }
}
