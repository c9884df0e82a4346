/*
 * A thread-pool timer calls Check five seconds after construction and then every minute. Check
 * reads the service's availability and message, and publishes WeatherStatusChanged only when
 * either one differs from the last reading. Dispose stops the timer.
 */
using System;
using System.Threading;
using Microsoft.Practices.CompositeUI.EventBroker;
using WebServiceProxies.ServiceStatus;

namespace FTM.WNotifier
{
    /// <summary>Reads the online service's status (first once the program has started, then once a minute) and publishes WeatherStatusChanged when what it says changes.</summary>
    public class WeatherNotifier : IDisposable
    {
        private readonly object _lock = new object();
        private readonly Timer _timer;
        /// <summary>
        /// Null until the first reading.
        /// </summary>
        private bool? _available;
        private string _message;

        public WeatherNotifier()
        {
            _timer = new Timer(state => Check(), null, TimeSpan.FromSeconds(5), TimeSpan.FromMinutes(1));
        }

        [EventPublication("WeatherStatusChanged", PublicationScope.Global)]
        public event EventHandler<WeatherStateChangedEventArgs> WeatherStatusChanged;

        public void Check()
        {
            bool available = ServiceStatus.IsSyncAvailable(out string message);
            // The timer and outside callers can run Check at the same time, so the
            // compare-and-store happens under the lock.
            lock (_lock)
            {
                // While _available is null this test fails, so the first reading is always
                // published.
                if (_available == available && _message == message)
                {
                    return;
                }

                _available = available;
                _message = message;
            }

            // Raised outside the lock, on the caller's thread, which is a thread-pool thread when
            // the timer calls.
            WeatherStatusChanged?.Invoke(this, new WeatherStateChangedEventArgs(available, message));
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
