/*
 * A sign-in page of the sync wizard. It exposes its register and sign-in commands and the username
 * and password as dependency properties, so its markup and its host can bind to them. It holds no
 * logic of its own; the host supplies the commands.
 */
using FTM.Shared;
using FTM.Shared.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.SyncUI.Wizard
{
    /// <summary>
    /// Interaction logic for Auth.xaml
    /// </summary>
    public partial class Auth : UserControl
    {
        public Auth()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stored in a dependency property instead of a field, so it can be the target of a
        /// binding.
        /// </summary>
        public RelayCommand RegisterCommand
        {
            get { return (RelayCommand)GetValue(RegisterCommandProperty); }
            set { SetValue(RegisterCommandProperty, value); }
        }

        public RelayCommand SignInCommand
        {
            get { return (RelayCommand)GetValue(SignInCommandProperty); }
            set { SetValue(SignInCommandProperty, value); }
        }

        public string Username
        {
            get { return (string)GetValue(UsernameProperty); }
            set { SetValue(UsernameProperty, value); }
        }

        /// <summary>
        /// Held as a plain string dependency property, so it can be bound like Username.
        /// </summary>
        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        /// <summary>
        /// Registered with no metadata, so each of these properties defaults to null.
        /// </summary>
        public static readonly DependencyProperty RegisterCommandProperty =
            DependencyProperty.Register("RegisterCommand", typeof(RelayCommand), typeof(Auth));

        public static readonly DependencyProperty SignInCommandProperty =
            DependencyProperty.Register("SignInCommand", typeof(RelayCommand), typeof(Auth));

        public static readonly DependencyProperty UsernameProperty =
            DependencyProperty.Register("Username", typeof(string), typeof(Auth));

        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof(string), typeof(Auth));
    }
}
