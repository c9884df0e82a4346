// Replaces: the online account's dashboard page (a server page). A plain page beside this assembly
// (Dashboard/dashboard.html) reads the section flags of its query and asks the program, through the
// view's script interface, for the subscription, the trees and the account links.
using System;
using System.IO;

namespace WebServiceProxies
{
    public static class DashboardPage
    {
        public static string Url => new Uri(Path.Combine(Path.GetDirectoryName(typeof(DashboardPage).Assembly.Location), "Dashboard", "dashboard.html")).AbsoluteUri;
    }
}
