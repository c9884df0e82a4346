using System.Windows.Forms;
using FTM.Shared;
using WebServiceProxies.ServiceStatus;

namespace FTM.UI.PlanModule.Views.WeatherChecker
{
    /// <summary>Checks the service status before a sync; a status that says no stops it with its message.</summary>
    public class WeatherChecker : IWeatherChecker
    {
        public bool CanContinueSync()
        {
            string message = null;
            try
            {
                Check(out message);
                return true;
            }
            catch (WeatherException)
            {
                MessageBox.Show(message, GlobalStrings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>Throws WeatherException (with the status queried) when the service says sync may not run; message says why.</summary>
        public static void Check(out string message)
        {
            if (!ServiceStatus.IsSyncAvailable(out message))
            {
                throw new WeatherException(ServiceStatus.StatusUri);
            }
        }
    }
}
