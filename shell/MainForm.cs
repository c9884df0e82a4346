/*
 * Builds the main window with a 1024 by 720 client area, centred on the screen and filled by a
 * DeckWorkspace that callers reach through Workspace.
 */
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.WinForms;

namespace FTM
{
    /// <summary>The program's main window: one workspace that fills it.</summary>
    public class MainForm : Form
    {
        public MainForm()
        {
            Text = "Plan";
            ClientSize = new Size(1024, 720);
            StartPosition = FormStartPosition.CenterScreen;
            Workspace = new DeckWorkspace { Dock = DockStyle.Fill };
            Controls.Add(Workspace);
        }

        public DeckWorkspace Workspace { get; }
    }
}
