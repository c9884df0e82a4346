using System;
using System.Windows;
using System.Windows.Controls;
using FTM.Connectivity;
using FTM.Shared;

namespace FTM.UI.Common.TreeVaultAccountManagerDialog
{
    /// <summary>The window that shows a page of the cloud backup's web site (account, plans, notices).</summary>
    public class TreeVaultAccountManager : Window
    {
        /// <summary>Opens on the account site's page for the view.</summary>
        public TreeVaultAccountManager(Microsoft.Practices.CompositeUI.WorkItem workItem, TreeVaultManagerView view)
            : this(new Uri(FTM.Services.LocatorService.BaseAddress + "treevault/" + view.ToString().ToLowerInvariant()), workItem.Services.Get<IConnectionManager>())
        {
        }

        public TreeVaultAccountManager(Uri page, IConnectionManager connectionManager)
        {
            Title = GlobalStrings.TreeVault;
            Width = 900;
            Height = 650;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (connectionManager?.ConnectionState == ConnectionState.Online)
            {
                var browser = new WebBrowser();
                browser.Navigate(page);
                Content = browser;
            }
            else
            {
                Content = new TextBlock { Text = GlobalStrings.MakeSureYourComputerIsConnectedToTheInternetAndThenTryAgain, Margin = new Thickness(20), TextWrapping = TextWrapping.Wrap };
            }
        }
    }
}
