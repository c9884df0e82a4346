// Replaces: the sign-in to the online tree service (a server). It signs in the user that the
// FTM_ONLINE_USER environment variable names (the system user when unset); nothing leaves this machine.
using System;
using System.Collections.Generic;

namespace WebServiceProxies
{
    /// <summary>Signs the user in to and out of the online tree service.</summary>
    public static class FTMSecurity
    {
        private static string _userName;
        private static bool _loginDialogEnabled = true;

        /// <summary>Raised when the user signs in or out.</summary>
        public static event EventHandler LoginChanged;

        public static bool IsLoggedIn => _userName != null;

        /// <summary>
        /// Signs in the configured user (no dialog is shown, silent or not) unless the sign-in
        /// dialog is disabled, as it is after the user signed out, until EnableLoginDialog.
        /// </summary>
        public static bool Login(bool silent)
        {
            if (IsLoggedIn)
                return true;
            if (!_loginDialogEnabled)
                return false;
            string user = Environment.GetEnvironmentVariable("FTM_ONLINE_USER");
            _userName = string.IsNullOrEmpty(user) ? Environment.UserName : user;
            LoginChanged?.Invoke(null, EventArgs.Empty);
            return true;
        }

        public static void Logout()
        {
            if (!IsLoggedIn)
                return;
            _userName = null;
            LoginChanged?.Invoke(null, EventArgs.Empty);
        }

        public static void EnableLoginDialog()
        {
            _loginDialogEnabled = true;
        }

        public static void DisableLoginDialog()
        {
            _loginDialogEnabled = false;
        }

        /// <summary>The signed-in user's credentials, or null when signed out.</summary>
        public static Credentials GetCredentials()
        {
            return IsLoggedIn ? new Credentials { UserName = new UserNameToken { UserName = _userName } } : null;
        }

        /// <summary>The signed-in user's subscription (none when signed out).</summary>
        public static List<SubscriptionInfo> GetSubscriptionInfo()
        {
            var list = new List<SubscriptionInfo>();
            if (IsLoggedIn)
                list.Add(new SubscriptionInfo { UserName = _userName, Status = "Active" });
            return list;
        }

        public class Credentials
        {
            public UserNameToken UserName { get; set; }
        }

        public class UserNameToken
        {
            public string UserName { get; set; }
        }

        public class SubscriptionInfo
        {
            public string UserName { get; set; }
            public string Status { get; set; }
        }
    }
}
