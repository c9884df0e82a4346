using System.Windows.Forms;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;

namespace FTM.UI.Common.TreeVaultTreeSetup
{
    /// <summary>Asks how the open tree is to be backed up to the cloud.</summary>
    public class TreeSetupWizard
    {
        /// <summary>Whether the media go to the cloud with the tree (null: the user did not say).</summary>
        public bool? IncludeMedia { get; private set; }

        /// <summary>Asks whether to add the tree's media to its cloud backup.</summary>
        public static TreeSetupWizard AddMedia(WorkItem workItem)
        {
            var answer = MessageBox.Show(FTMApplicationContext.Instance.MainForm, GlobalStrings.TreeVaultAddMediaQuestion, GlobalStrings.TreeVaultCloudServices,
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            return new TreeSetupWizard { IncludeMedia = answer == DialogResult.Cancel ? (bool?)null : answer == DialogResult.Yes };
        }
    }
}
