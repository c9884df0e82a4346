using System;
using System.Threading;
using Microsoft.Practices.CompositeUI.EventBroker;
using WebServiceProxies;

namespace FTM.Connectivity
{
    /// <summary>Whether the online services can be reached (the callers' several spellings name the same two values).</summary>
    public enum ConnectionState
    {
        Offline,
        Online,
        Connected = Online,
        CONNECTED = Online,
        Established = Online,
        DISCONNECTED = Offline
    }

    public class ConnectionStateChangedEventArgs : EventArgs
    {
        public ConnectionStateChangedEventArgs(ConnectionState currentState)
        {
            CurrentState = currentState;
        }

        public ConnectionState CurrentState { get; }
    }

    /// <summary>Follows whether the online services can be reached (the ConnectivityChanged event tells of a change).</summary>
    public interface IConnectionManager
    {
        ConnectionState ConnectionState { get; }

        /// <summary>The state changed (raised on a timer thread).</summary>
        event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChangedEvent;
    }

    /// <summary>
    /// The connection state, from whether the online tree service answers; asks it every ten
    /// seconds and publishes ConnectivityChanged when the answer changes.
    /// </summary>
    public class ConnectionManager : IConnectionManager, IDisposable
    {
        private readonly Timer _timer;
        private ConnectionState _lastState;

        public ConnectionManager()
        {
            _lastState = ConnectionState;
            _timer = new Timer(_ => Poll(), null, 10000, 10000);
        }

        [EventPublication("ConnectivityChanged")]
        public event EventHandler<ConnectionStateChangedEventArgs> ConnectivityChanged;

        public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChangedEvent;

        public ConnectionState ConnectionState => OnlineTreeStore.IsAvailable ? ConnectionState.Online : ConnectionState.Offline;

        public void Dispose()
        {
            _timer.Dispose();
        }

        private void Poll()
        {
            ConnectionState state = ConnectionState;
            if (state == _lastState)
                return;
            _lastState = state;
            var args = new ConnectionStateChangedEventArgs(state);
            ConnectivityChanged?.Invoke(this, args);
            ConnectionStateChangedEvent?.Invoke(this, args);
        }
    }
}
