using System.Drawing;
using FTM.Connectivity;
using FTM.Shared.Helpers;
using FTM.WNotifier;
using Microsoft.Practices.CompositeUI;

namespace FTM.WPFControls
{
    /// <summary>The link-state icon of the sharing panels, with its tooltip; greyed while offline or while the service says sync is not available.</summary>
    public partial class SyncIconControl : System.Windows.Controls.UserControl
    {
        private bool _online = true;
        private bool _syncAvailable = true;

        public SyncIconControl(WorkItem workItem)
        {
            InitializeComponent();
            WorkItem = workItem;
        }

        public WorkItem WorkItem { get; private set; }

        public void SetWorkItem(WorkItem workItem)
        {
            WorkItem = workItem;
        }

        public void SetImage(Bitmap image)
        {
            _image.Source = image?.ToBitmapSource();
        }

        public void SetToolTip(string text)
        {
            ToolTip = text;
        }

        public void HandleWeatherStatusChanged(object sender, WeatherStateChangedEventArgs e)
        {
            _syncAvailable = e.IsSyncAvailable;
            if (!_syncAvailable)
                SetToolTip(e.Message);
            UpdateSettingsValues();
        }

        public void OnConnectivityChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            _online = e.CurrentState == ConnectionState.Online;
            UpdateSettingsValues();
        }

        /// <summary>Applies the state and the program's settings to the icon.</summary>
        public void UpdateSettingsValues()
        {
            Opacity = _online && _syncAvailable ? 1.0 : 0.5;
        }
    }
}
