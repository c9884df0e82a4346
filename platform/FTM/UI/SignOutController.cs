using System;
using Microsoft.Practices.CompositeUI.Commands;
using WebServiceProxies;

namespace FTM.UI
{
    /// <summary>Handles the Logout command: signs out of the online tree service, and keeps the sign-in dialog closed until the user asks to sign in.</summary>
    public class SignOutController
    {
        [CommandHandler("Logout")]
        public void OnLogout(object sender, EventArgs e)
        {
            FTMSecurity.DisableLoginDialog();
            FTMSecurity.Logout();
        }
    }
}
