/*
 * A setup page of the sync wizard. It exposes Back and Next commands as bindable dependency
 * properties and leaves navigation to whoever supplies the commands.
 */
using FTM.Shared;
using FTM.Shared.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.SyncUI.Wizard
{
    /// <summary>
    /// Interaction logic for Setup.xaml
    /// </summary>
    public partial class Setup : UserControl
    {
        public Setup()
        {
            InitializeComponent();
        }

        public RelayCommand BackCommand
        {
            get { return (RelayCommand)GetValue(BackCommandProperty); }
            set { SetValue(BackCommandProperty, value); }
        }

        public RelayCommand NextCommand
        {
            get { return (RelayCommand)GetValue(NextCommandProperty); }
            set { SetValue(NextCommandProperty, value); }
        }

        public static readonly DependencyProperty BackCommandProperty =
            DependencyProperty.Register("BackCommand", typeof(RelayCommand), typeof(Setup));

        public static readonly DependencyProperty NextCommandProperty =
            DependencyProperty.Register("NextCommand", typeof(RelayCommand), typeof(Setup));
    }
}
