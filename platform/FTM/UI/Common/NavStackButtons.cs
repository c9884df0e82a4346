using System.Windows.Forms;

namespace FTM.UI.Common
{
    /// <summary>The back and forward buttons of a workspace header.</summary>
    public class NavStackButtons : UserControl
    {
    }
}
