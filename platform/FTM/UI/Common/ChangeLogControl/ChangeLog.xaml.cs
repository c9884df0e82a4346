using System.Windows.Controls;

namespace FTM.UI.Common.ChangeLogControl
{
    /// <summary>The change log view: the entries of a ChangeLogViewModel, each one a link to its record.</summary>
    public partial class ChangeLog : UserControl
    {
        public ChangeLog()
        {
            InitializeComponent();
        }

        /// <summary>Draws the entries again, e.g. after the settings they are shown with changed.</summary>
        public void RefreshInnerControls()
        {
            _entries.Items.Refresh();
        }
    }
}
