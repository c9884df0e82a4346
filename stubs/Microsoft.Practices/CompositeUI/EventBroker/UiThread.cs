// Stand-in for the composite UI framework (not served by any registry): runs ThreadOption.UserInterface subscribers on the UI thread.
using System;
using System.Threading;

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    internal static class UiThread
    {
        private static SynchronizationContext _context;
        private static int _threadId;

        // Remembers the first UI synchronization context (WinForms installs one when a control is created).
        internal static void Capture()
        {
            if (_context != null) return;
            var current = SynchronizationContext.Current;
            if (current == null || current.GetType() == typeof(SynchronizationContext)) return;
            _threadId = Thread.CurrentThread.ManagedThreadId;
            _context = current;
        }

        // Inline on the UI thread (or when none is known yet), else sent to it; exceptions come back to the caller.
        internal static void Send(Action action)
        {
            Capture();
            if (_context == null || Thread.CurrentThread.ManagedThreadId == _threadId)
            {
                action();
                return;
            }
            Exception error = null;
            _context.Send(_ =>
            {
                try { action(); }
                catch (Exception ex) { error = ex; }
            }, null);
            if (error != null) Builder.Rethrow(error);
        }
    }
}
