using System;
using System.Threading;
using System.Threading.Tasks;

namespace FTM.Sync.Manager.SpecificSyncEntities
{
    /// <summary>One sync operation (an upload, a sync now...) that the sync progress dialog runs.</summary>
    public interface ISpecificSyncEntity
    {
        /// <summary>Total steps, the current step and its text.</summary>
        event EventHandler<Tuple<int, int, string>> ExecutionProgress;

        /// <summary>Raised when the operation ends, with whether it succeeded.</summary>
        event EventHandler<bool> ExecutionDone;

        Task<bool> ExecuteAsync(CancellationToken cancellationToken);
    }
}
