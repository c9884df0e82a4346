/*
 * Wraps an action as an IDisposable; Empty holds none, and each object runs its action at most
 * once, on its first Dispose.
 */
using System;

namespace FTM.Shared.Disposables
{
    /// <summary>Disposables made from an action.</summary>
    public static class Disposable
    {
        /// <summary>Does nothing when disposed.</summary>
        public static IDisposable Empty { get; } = new ActionDisposable(null);

        /// <summary>Runs the action when first disposed.</summary>
        public static IDisposable Create(Action dispose) => new ActionDisposable(dispose);

        private sealed class ActionDisposable : IDisposable
        {
            private Action _dispose;

            public ActionDisposable(Action dispose)
            {
                _dispose = dispose;
            }

            public void Dispose()
            {
                // Swapping in null atomically means only one of several concurrent Dispose calls
                // gets the action to run.
                System.Threading.Interlocked.Exchange(ref _dispose, null)?.Invoke();
            }
        }
    }
}
