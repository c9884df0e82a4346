/*
 * Makes the list box wrap each item in a ListBoxTreeItem, so each row gets its delayed download
 * start.
 */
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel
{
    public class ListBoxTree:ListBox
    {
        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new ListBoxTreeItem();
        }
    }
}
