/*
 * A user control that exposes a HeaderMargin dependency property and passes its own Dispatcher to
 * a NewBackupVM whenever one becomes its data context.
 */
using System.Windows;
using System.Windows.Controls;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI
{
    public partial class NewCloudSyncControl : UserControl
    {
        /// <summary>
        /// Defaults to a Thickness of zero on every side.
        /// </summary>
        public static readonly DependencyProperty HeaderMarginProperty =
            DependencyProperty.Register("HeaderMargin", typeof(Thickness), typeof(NewCloudSyncControl), new PropertyMetadata(new Thickness()));

        public Thickness HeaderMargin
        {
            get { return (Thickness)GetValue(HeaderMarginProperty); }
            set { SetValue(HeaderMarginProperty, value); }
        }

        public NewCloudSyncControl()
        {
            InitializeComponent();
            DataContextChanged += CloudSyncControl_DataContextChanged;
        }

        private void CloudSyncControl_DataContextChanged(object sender,DependencyPropertyChangedEventArgs e)
        {
            // Null and non-NewBackupVM contexts are ignored, and a view model that is replaced
            // keeps the dispatcher it already received.
            if (e.NewValue != null)
            {
                if (e.NewValue is NewBackupVM view)
                {
                    view.Dispatcher = Dispatcher;
                }
            }
        }
    }
}
