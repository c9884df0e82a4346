using System;
using System.Drawing;
using System.Windows.Forms;
using FTM.Connectivity;
using FTM.Services;
using FTM.Shared;
using FTM.UI.Common.TreeVaultAccountManagerDialog;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Sync.SMK;

namespace FTM.UI
{
    /// <summary>
    /// The cloud backup account's commands: sign in and out of the cloud store, its account, plan and
    /// service-history pages (in the account window, on the site the locator names), and the program's
    /// cloud backup setting.
    /// </summary>
    public class TreeVaultAccountController
    {
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        private ICloudSyncService Cloud => WorkItem.Services.Get<ICloudSyncService>();

        /// <summary>Signs the store's user in; when there is none to sign in, the site's sign-in page is shown.</summary>
        [CommandHandler("LoginWindowTreeVault")]
        public void OnLogin(object sender, EventArgs e)
        {
            if (Cloud?.Login() != true)
            {
                ShowPage(TreeVaultManagerView.Login);
            }
        }

        [CommandHandler("LogoutTreeVault")]
        public void OnLogout(object sender, EventArgs e)
        {
            Cloud?.Logout();
        }

        [CommandHandler("ManageTreeVault")]
        public void OnManageAccount(object sender, EventArgs e)
        {
            ShowPage(TreeVaultManagerView.ManageAccount);
        }

        /// <summary>The plans page: it shows the account's plan as the store tells it (the free one here).</summary>
        [CommandHandler("ManageTreeVaultSubscription")]
        public void OnManageSubscription(object sender, EventArgs e)
        {
            ShowPage(TreeVaultManagerView.ManageSub);
        }

        /// <summary>The history of the store's service status.</summary>
        [CommandHandler("HistoricalWeather")]
        public void OnHistoricalWeather(object sender, EventArgs e)
        {
            Show(new Uri(LocatorService.BaseAddress + "treevault/historicalweather"));
        }

        [EventSubscription("ShowUrlOnManageTreeVaultWindow", ThreadOption.UserInterface)]
        public void OnShowUrl(object sender, EventArgs<TreeVaultManagerView> e)
        {
            ShowPage(e.Data);
        }

        /// <summary>The program's cloud backup setting (TreeVaultEnabled), which the summary's widget follows.</summary>
        [CommandHandler("LaunchTreeVaultSettings")]
        public void OnSettings(object sender, EventArgs e)
        {
            using (var form = new Form { Text = GlobalStrings.TreeVault, FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(360, 100) })
            {
                var enabled = new CheckBox { Text = "Back up my trees to the cloud", Checked = Settings.Default.TreeVaultEnabled, Location = new Point(12, 16), AutoSize = true };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, 64) };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 64) };
                form.Controls.AddRange(new Control[] { enabled, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog(FTMApplicationContext.Instance.MainForm) == DialogResult.OK && enabled.Checked != Settings.Default.TreeVaultEnabled)
                {
                    Settings.Default.TreeVaultEnabled = enabled.Checked;
                    Settings.Default.TrySave();
                }
            }
        }

        private void ShowPage(TreeVaultManagerView view)
        {
            Show(new Uri(LocatorService.BaseAddress + "treevault/" + view.ToString().ToLowerInvariant()));
        }

        /// <summary>Shows the page in the account window (WPF only inside, so that this class loads where WPF is missing).</summary>
        private void Show(Uri page)
        {
            var window = new TreeVaultAccountManager(page, WorkItem.Services.Get<IConnectionManager>());
            var helper = new System.Windows.Interop.WindowInteropHelper(window);
            helper.EnsureHandle();
            helper.Owner = FTMApplicationContext.Instance.MainForm.Handle;
            window.ShowDialog();
        }
    }
}
