/*
 * The host window of the sync wizard. It owns the commands the pages bind to and switches between
 * the welcome, auth, setup and done pages by collapsing all of them and showing one. Sign-in leads
 * to setup, Next leads to done and Back returns to auth. The welcome command closes the wizard and
 * then runs the caller's getStarted action, while Done closes the window passed to it.
 */
using FTM.Shared;
using FTM.Shared.ViewModels;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FTM.UI.PlanModule.Views.SyncUI.Wizard
{
    /// <summary>
    /// Interaction logic for WizardDialog.xaml
    /// </summary>
    public partial class WizardDialog : Window
    {
        public WizardDialog(Action getStarted)
        {
            // Closes the wizard before running getStarted, so the action runs after the wizard is
            // gone. A null action is skipped.
            WelcomeCommand = new RelayCommand(() =>
            {
                Close();

                getStarted?.Invoke();
            });

            DoneCommand = new RelayCommand<object>(w =>
            {
                (w as Window)?.Close();
            });

            BackCommand = new RelayCommand(() =>
            {
                ShowView(auth);
            });

            NextCommand = new RelayCommand(() =>
            {
                ShowView(done);
            });

            SignInCommand = new RelayCommand(() =>
            {
                ShowView(setup);
            });

            // These three commands are created with empty bodies, so running them has no effect.
            RegisterCommand = new RelayCommand(() =>
            {
            });

            GoPrev = new RelayCommand(() =>
            {
            });

            GoNext = new RelayCommand(() =>
            {
            });

            // The commands are assigned before this call, so they already hold values when the
            // markup is loaded. They are get-only and raise no change notice.
            InitializeComponent();

            // Built after InitializeComponent because the named page elements exist only once the
            // markup has been loaded.
            _views = new List<Control>()
            {
                welcome,
                auth,
                setup,
                done,
            };
            
            var color = Settings.Default.UseSystemColors ? System.Drawing.SystemColors.Window : Settings.Default.WindowColor;
            Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A,color.R,color.G,color.B));
        }

        public RelayCommand WelcomeCommand { get; }

        public RelayCommand<object> DoneCommand { get; }

        public RelayCommand BackCommand { get; }

        public RelayCommand NextCommand { get; }

        public RelayCommand SignInCommand { get; }

        public RelayCommand RegisterCommand { get; }

        public RelayCommand GoNext { get; }

        public RelayCommand GoPrev { get; }

        /// <summary>
        /// Hides all wizard views and shows the given one
        /// </summary>
        /// <param name="view"></param>
        public void ShowView(UserControl view)
        {
            // Null entries are skipped. Passing a null view collapses every page and shows none.
            foreach (var v in _views)
            {
                if (v != null)
                {
                    v.Visibility = Visibility.Collapsed;
                }
            }
            if (view != null)
                view.Visibility = Visibility.Visible;
        }

        #region Private Fields
        private List<Control> _views;
        #endregion
    }
}
