using System.Windows.Forms;

namespace FTM.Shared
{
    /// <summary>The running program: its main window (dialogs of the modules are owned by it).</summary>
    public class FTMApplicationContext
    {
        public static FTMApplicationContext Instance { get; } = new FTMApplicationContext();

        public Form MainForm { get; set; }
    }
}
