using System.Drawing;
using System.Windows.Forms;
using FTM.Shared;

namespace FTM.UI.PlanModule
{
    /// <summary>Asks what to do with a downloaded online tree: make a new tree of it, merge it into the open tree, or cancel.</summary>
    public class AncestryTreeImportMergeDialog : Form
    {
        public AncestryTreeImportMergeDialog()
        {
            Text = GlobalStrings.ProductName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(420, 130);
            Controls.Add(new Label
            {
                Text = "The online tree has been downloaded. Create a new tree from it, or merge it into the tree that is open?",
                Location = new Point(12, 12), Size = new Size(396, 60)
            });
            AddButton("New tree", DownloadedTreeAction.Import, 144);
            AddButton("Merge", DownloadedTreeAction.Merge, 234);
            CancelButton = AddButton("Cancel", DownloadedTreeAction.Cancel, 324);
        }

        /// <summary>The user's choice; Cancel when the dialog was closed.</summary>
        public DownloadedTreeAction Result { get; private set; } = DownloadedTreeAction.Cancel;

        private Button AddButton(string text, DownloadedTreeAction action, int x)
        {
            var button = new Button { Text = text, Location = new Point(x, 90), Size = new Size(84, 26), DialogResult = action == DownloadedTreeAction.Cancel ? DialogResult.Cancel : DialogResult.OK };
            button.Click += (sender, e) => Result = action;
            Controls.Add(button);
            return button;
        }
    }
}
