/*
 * Hosts the details view of a tree and exposes five commands plus a nullable warning flag as
 * dependency properties, so a parent view can bind its view model's commands and state into the
 * control's XAML. The code-behind only loads the XAML and registers these properties; every action
 * runs through whatever commands are bound, and the control itself holds no other state.
 */
using System.Windows;
using System.Windows.Controls;
using FTM.Data.NextDB;
using FTM.Shared;
using System.Windows.Threading;
using FTM.Services.Contracts;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using FTM.UI.Common.Services;
using FTM.UI.Common.TreeVaultAccountManagerDialog;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI
{
    /// <summary>
    /// Interaction logic for OriginalTreeDetailsControl.xaml
    /// </summary>
    public partial class OriginalTreeDetailsControl : UserControl
    {
        public OriginalTreeDetailsControl()
        {
            InitializeComponent();
        }



        /// <summary>
        /// Like the other wrappers here, this only forwards to GetValue and SetValue; WPF bindings
        /// and XAML set the dependency property directly and skip the wrapper, so logic added to a
        /// setter would not run for them.
        /// </summary>
        public ICommand OpenTreeCommand
        {
            get { return (ICommand)GetValue(OpenTreeCommandProperty); }
            set { SetValue(OpenTreeCommandProperty, value); }
        }

        public ICommand ShowInFolderCommand
        {
            get { return (ICommand)GetValue(ShowInFolderCommandProperty); }
            set { SetValue(ShowInFolderCommandProperty, value); }
        }

        public ICommand FindFtmTreeCommand
        {
            get { return (ICommand)GetValue(FindFtmTreeCommandProperty); }
            set { SetValue(FindFtmTreeCommandProperty, value); }
        }

        public ICommand RestoreCommand
        {
            get { return (ICommand)GetValue(RestoreCommandProperty); }
            set { SetValue(RestoreCommandProperty, value); }
        }


        public ICommand CancelDownloadCommand
        {
            get { return (ICommand)GetValue(CancelDownloadCommandProperty); }
            set { SetValue(CancelDownloadCommandProperty, value); }
        }


        public bool? DoNotWarnChecked
        {
            get { return (bool?)GetValue(DoNotWarnCheckedProperty); }
            set { SetValue(DoNotWarnCheckedProperty, value); }
        }

        /// <summary>
        /// Each property is registered with no metadata, so its default is null and a change
        /// triggers no callback; the registered name must match the wrapper's name for XAML binding
        /// to work.
        /// </summary>
        public static readonly DependencyProperty OpenTreeCommandProperty = DependencyProperty.Register("OpenTreeCommand", typeof(ICommand), typeof(OriginalTreeDetailsControl));
        public static readonly DependencyProperty ShowInFolderCommandProperty = DependencyProperty.Register("ShowInFolderCommand", typeof(ICommand), typeof(OriginalTreeDetailsControl));

        public static readonly DependencyProperty FindFtmTreeCommandProperty = DependencyProperty.Register("FindFtmTreeCommand", typeof(ICommand), typeof(OriginalTreeDetailsControl));

        public static readonly DependencyProperty RestoreCommandProperty = DependencyProperty.Register("RestoreCommand", typeof(ICommand), typeof(OriginalTreeDetailsControl));

        public static readonly DependencyProperty CancelDownloadCommandProperty = DependencyProperty.Register("CancelDownloadCommand", typeof(ICommand), typeof(OriginalTreeDetailsControl));

        /// <summary>
        /// Typed as bool? so it can hold its null default as well as true or false.
        /// </summary>
        public static readonly DependencyProperty DoNotWarnCheckedProperty = DependencyProperty.Register("DoNotWarnChecked", typeof(bool?), typeof(OriginalTreeDetailsControl));
    }
}
