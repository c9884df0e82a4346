using System.Windows.Forms;

namespace FTM.Shared
{
    /// <summary>The program's application context: its MainForm is the main window (the owner of the program's message boxes).</summary>
    public class FTMApplicationContext : ApplicationContext
    {
        public static FTMApplicationContext Instance { get; } = new FTMApplicationContext();
    }
}
