/*
 * The final page of the sync wizard. It exposes a Done command and the parameter passed to it as
 * bindable dependency properties. WizardDialog's DoneCommand closes the parameter when that is a
 * Window.
 */
using FTM.Shared;
using FTM.Shared.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.SyncUI.Wizard
{
    /// <summary>
    /// Interaction logic for Done.xaml
    /// </summary>
    public partial class Done : UserControl
    {
        public Done()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Takes an object argument, which is meant to be fed from CommandParameter.
        /// </summary>
        public RelayCommand<object> DoneCommand
        {
            get { return (RelayCommand<object>)GetValue(DoneCommandProperty); }
            set { SetValue(DoneCommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public static readonly DependencyProperty DoneCommandProperty =
            DependencyProperty.Register("DoneCommand", typeof(RelayCommand<object>), typeof(Done));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(Done));
    }
}
