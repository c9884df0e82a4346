using System.Windows.Forms;

namespace FTM.Shared
{
    /// <summary>The program's application context: its main window is the owner of the module's dialogs.</summary>
    public class FTMApplicationContext : ApplicationContext
    {
        public static FTMApplicationContext Instance { get; } = new FTMApplicationContext();
    }
}
