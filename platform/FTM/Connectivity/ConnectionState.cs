using System;

namespace FTM.Connectivity
{
    /// <summary>Whether the online services can be reached.</summary>
    public enum ConnectionState
    {
        Offline,
        Online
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
    }
}
