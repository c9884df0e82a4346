/*
 * Drives a modal dialog that lets the user tick which task categories to show. The caller sets
 * Categories first to fill the sorted, checkbox list, then FilteredCategories to tick the current
 * filter, shows the dialog, and reads FilteredCategories back when the result is OK. Select All
 * and Clear only change check marks. F1 and the Help button both open the help topic configured
 * for the form itself.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

using FTM.Shared;



namespace FTM.UI.PlanModule
{
    [ToolboxItem(false)]
    public partial class TaskFilterDialog : Form
    {
        public TaskFilterDialog()
        {
            InitializeComponent();

            // The column starts narrower than the list by one scrollbar width, so no horizontal
            // scrollbar appears if a vertical one is needed.
            listViewCategories.Columns[0].Width = listViewCategories.ClientRectangle.Width - SystemInformation.VerticalScrollBarWidth;
            helpProvider.HelpNamespace = Utils.GetHelpFilePath();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool processed = base.ProcessCmdKey(ref msg, keyData);

            // F1 is treated as handled even when the base class did not handle it.
            if (keyData == Keys.F1)
            {
                buttonHelp_Click(null, null);
                processed = true;
            }

            return processed;
        }

        public IList<string> Categories
        {
            set
            {
                listViewCategories.Items.Clear();
                foreach (string category in value)
                {
                    listViewCategories.Items.Add(category).ToolTipText = category;
                    listViewCategories.GetItemRect(0);
                }

                // With no categories there is nothing to tick, so OK and both bulk buttons are
                // disabled.
                if (listViewCategories.Items.Count <= 0)
                {
                    buttonClearFilter.Enabled = false;
                    buttonSelectAll.Enabled = false;
                    buttonOK.Enabled = false;
                }
                else
                {
                    // If every row fits without a vertical scrollbar, the column takes the full
                    // width. For example, 10 rows of 17 pixels give 170, which is below a height
                    // of 200.
                    if (listViewCategories.Items.Count * listViewCategories.GetItemRect(0).Height < listViewCategories.Height)
                    {
                        listViewCategories.Columns[0].Width = listViewCategories.ClientRectangle.Width;
                    }
                }
            }
        }

        /// <summary>
        /// Getting returns the texts of the checked items in list order. The list is empty when
        /// nothing is ticked.
        /// </summary>
        public IList<string> FilteredCategories
        {
            get
            {
                List<string> categoriesToShow = new List<string> { };

                foreach (ListViewItem item in listViewCategories.CheckedItems)
                {
                    categoriesToShow.Add(item.Text);
                }
                return categoriesToShow;
            }
            set
            {
                // Setting only ticks matching items and never unticks any. A null or empty value
                // leaves the check marks unchanged, and texts that are not in the list are
                // ignored.
                if (value != null && value.Count > 0)
                {
                    foreach (ListViewItem item in listViewCategories.Items)
                    {
                        if (value.Contains(item.Text))
                        {
                            item.Checked = true;
                        }
                    }
                }
            }
        }

        private void buttonSelectAll_Click(object sender, EventArgs e)
        {
            for (int categoryIndex = 0; categoryIndex < listViewCategories.Items.Count; categoryIndex++)
            {
                listViewCategories.Items[categoryIndex].Checked = true;
            }
        }

        private void buttonClearFilter_Click(object sender, EventArgs e)
        {
            for (int categoryIndex = 0; categoryIndex < listViewCategories.Items.Count; categoryIndex++)
            {
                listViewCategories.Items[categoryIndex].Checked = false;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            // The help provider's own namespace, navigator and keyword for the form are used, not
            // those of any single control.
            HelpUtility.ShowHelp(helpProvider.HelpNamespace,
                                    helpProvider.GetHelpNavigator(this),
                                    helpProvider.GetHelpKeyword(this));
        }
    }
}
