using System.Windows.Forms;

namespace FTM.UI.Common
{
    /// <summary>A view that shows web pages of the online account.</summary>
    public interface IBrowserView
    {
        WebBrowser IEBrowser { get; }

        void Browse(string url);

        void Login();

        void Logout();
    }
}
