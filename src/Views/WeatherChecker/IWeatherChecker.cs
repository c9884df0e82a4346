namespace FTM.UI.PlanModule.Views.WeatherChecker
{
    /// <summary>Asks the online service whether a sync may start now.</summary>
    public interface IWeatherChecker
    {
        /// <summary>False when the service says no (the user has been told why).</summary>
        bool CanContinueSync();
    }
}
