using System;
using System.Windows;
using System.Windows.Controls;
using FTM.Shared;

namespace FTM.UI.Extra
{
    /// <summary>The signed-in user's name and a button that signs in or out of one online service.</summary>
    public class LoginLogoutControl : UserControl
    {
        private readonly TextBlock _name = new TextBlock { Margin = new Thickness(0, 0, 6, 0), VerticalAlignment = VerticalAlignment.Center };
        private readonly Button _button = new Button { Padding = new Thickness(6, 1, 6, 1) };
        private string _userAccount;

        public LoginLogoutControl(SearchService service)
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            panel.Children.Add(_name);
            panel.Children.Add(_button);
            Content = panel;
            _button.ToolTip = service.ToString();
            _button.Click += (sender, e) => LoggedStateChanged?.Invoke(this, new EventArgs<bool>(_userAccount == null));
            UpdateState();
        }

        /// <summary>Raised when the user asks to sign in (true) or out (false).</summary>
        public event EventHandler<EventArgs<bool>> LoggedStateChanged;

        /// <summary>The signed-in user's name; null or empty when signed out.</summary>
        public string UserAccount
        {
            get { return _userAccount; }
            set
            {
                _userAccount = string.IsNullOrEmpty(value) ? null : value;
                UpdateState();
            }
        }

        private void UpdateState()
        {
            _name.Text = _userAccount ?? string.Empty;
            _button.Content = _userAccount == null ? "Sign in" : "Sign out";
        }
    }
}
