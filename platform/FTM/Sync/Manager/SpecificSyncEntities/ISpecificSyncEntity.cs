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

    /// <summary>A new text of a step, a step restarted with its bar's range, or the bar's new value.</summary>
    public class ProcessEventArgs : EventArgs
    {
        public ProcessEventArgs(string processText, int value = 0, int maxValue = 0)
        {
            ProcessText = processText;
            Value = value;
            MaxValue = maxValue;
        }

        public ProcessEventArgs(int value) : this(null, value)
        {
        }

        public string ProcessText { get; }

        public int Value { get; }

        public int MaxValue { get; }
    }
}
