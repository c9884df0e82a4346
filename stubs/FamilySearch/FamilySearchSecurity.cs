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

        /// <summary>Signs in the configured user; false when none is configured or the store has no such person.</summary>
        public static bool Login()
        {
            if (!IsLoggedIn)
            {
                UserPersonId = FamilySearchStore.Get(Environment.GetEnvironmentVariable("FTM_FS_USER"))?.Id;
            }

            return IsLoggedIn;
        }
    }
}
