using System;
using System.Windows.Forms;
using FTM.Connectivity;
using Microsoft.Practices.CompositeUI;

namespace FTM.UI.Common
{
    /// <summary>
    /// A smart part that shows the pages of the online account in a browser; Browse and Wait may be
    /// called from any thread.
    /// </summary>
    public class IEBrowserView : UserControl, IBrowserView
    {
        private ConnectionState _connectionState = ConnectionState.Online;

        public IEBrowserView()
        {
            Browser = new WebBrowser { Dock = DockStyle.Fill };
            Browser.Navigating += (sender, e) => OnNavigating(e);
            Browser.DocumentCompleted += (sender, e) => OnDocumentCompleted(e);
            Controls.Add(Browser);
            if (System.Runtime.InteropServices.Marshal.IsTypeVisibleFromCom(GetType()))
            {
                Browser.ObjectForScripting = this;
            }
        }

        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        public WebBrowser Browser { get; }

        WebBrowser IBrowserView.IEBrowser
        {
            get { return Browser; }
        }

        /// <summary>Offline, the browser shows a notice instead of the account pages.</summary>
        public ConnectionState ConnectionState
        {
            get { return _connectionState; }
            set
            {
                _connectionState = value;
                if (value != ConnectionState.Online)
                {
                    RunOnUiThread(() => Browser.DocumentText = "<html><body><p>You are offline. Connect to the internet to see your account.</p></body></html>");
                }
            }
        }

        public void Browse(string url)
        {
            RunOnUiThread(() => Browser.Navigate(url));
        }

        /// <summary>Shows or clears the wait cursor while a page is asked for.</summary>
        public void Wait(bool wait)
        {
            RunOnUiThread(() => UseWaitCursor = wait);
        }

        public void Login()
        {
            WebServiceProxies.FTMSecurity.Login(false);
        }

        public void Logout()
        {
            WebServiceProxies.FTMSecurity.Logout();
        }

        protected virtual void OnNavigating(WebBrowserNavigatingEventArgs e)
        {
        }

        protected virtual void OnDocumentCompleted(WebBrowserDocumentCompletedEventArgs e)
        {
        }

        private void RunOnUiThread(Action action)
        {
            if (InvokeRequired)
            {
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
