// Replaces: the sign-in to FamilySearch (a server). It signs in the user that the FTM_FS_USER
// environment variable names by the person ID of the user in the FamilySearch store; nothing leaves this machine.
using System;
using FTM.Communication;

namespace WebServiceProxies.FamilySearch
{
    /// <summary>Signs the user in to FamilySearch.</summary>
    public static class FamilySearchSecurity
    {
        /// <summary>The person ID of the signed-in user, null when nobody is signed in.</summary>
        public static string UserPersonId { get; private set; }

        public static bool IsLoggedIn => UserPersonId != null;

        /// <summary>Raised when the user signs in or out.</summary>
        public static event EventHandler LoginChanged;

        /// <summary>Signs in the configured user; false when none is configured or the store has no such person.</summary>
        public static bool Login()
        {
            if (!IsLoggedIn)
            {
                UserPersonId = FamilySearchStore.Get(Environment.GetEnvironmentVariable("FTM_FS_USER"))?.Id;
                if (IsLoggedIn)
                    LoginChanged?.Invoke(null, EventArgs.Empty);
            }

            return IsLoggedIn;
        }

        public static void Logout()
        {
            if (!IsLoggedIn)
                return;
            UserPersonId = null;
            LoginChanged?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>The signed-in user's credentials (the user name FTM_FS_USER gives), or null when signed out.</summary>
        public static FTMSecurity.Credentials GetCredentials()
        {
            return IsLoggedIn ? new FTMSecurity.Credentials { UserName = new FTMSecurity.UserNameToken { UserName = Environment.GetEnvironmentVariable("FTM_FS_USER") } } : null;
        }
    }
}
