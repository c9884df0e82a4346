/*
 * Exposes dashboard actions to COM through IDispatch, so late-bound callers can invoke browse,
 * login, logout and options, and string-returning lookups.
 */
using System.Runtime.InteropServices;

namespace FTM.UI.PlanModule.Views
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDashboardView
    {
        void Browse(string url);
        void Login();
        void Logout();
        void Options();
        string GetLocationByID(int locationID);
        string GetSubscriptionInfo();
        string GetTreeList(int maxCount);
    }
}
