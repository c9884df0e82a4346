using System;

namespace FTM.WNotifier
{
    /// <summary>The WeatherStatusChanged event: whether the online service lets sync run now, and why not.</summary>
    public class WeatherStateChangedEventArgs : EventArgs
    {
        public WeatherStateChangedEventArgs(bool isSyncAvailable, string message)
        {
            IsSyncAvailable = isSyncAvailable;
            Message = message;
        }

        public bool IsSyncAvailable { get; }

        public string Message { get; }
    }
}
