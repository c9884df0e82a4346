/*
 * Builds a delete confirmation for a tree file. The caller sets ProjectName to fill the heading
 * and MediaList to fill a checked list, then shows the form and reads FileList for the entries
 * still checked. The buttons set the dialog result, so ShowDialog returns OK or Cancel without any
 * click handlers.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using FTM.Shared;

namespace FTM.UI.PlanModule
{
    /// <summary>
    /// Asks before a tree is deleted and lists its media files; the checked ones are deleted too.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    public class DeleteDialog : Form
    {
        private readonly Label _labelTree = new Label { Dock = DockStyle.Top, Height = 48, Padding = new Padding(8) };
        private readonly Label _labelMedia = new Label { Dock = DockStyle.Top, Height = 24, Padding = new Padding(8, 4, 8, 0), Text = GlobalStrings.DeleteDialog_Media };
        /// <summary>
        /// CheckOnClick lets one click toggle an entry, and IntegralHeight off lets the list fill
        /// its docked area exactly.
        /// </summary>
        private readonly CheckedListBox _listMedia = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };

        public DeleteDialog()
        {
            Text = GlobalStrings.PlanDeleteDB;
            ClientSize = new Size(460, 320);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = ShowIcon = false;

            var buttonOk = new Button { Text = GlobalStrings.OK, DialogResult = DialogResult.OK, Size = new Size(80, 26), Location = new Point(276, 8) };
            var buttonCancel = new Button { Text = GlobalStrings.Cancel, DialogResult = DialogResult.Cancel, Size = new Size(80, 26), Location = new Point(364, 8) };
            var panelButtons = new Panel { Dock = DockStyle.Bottom, Height = 42 };
            panelButtons.Controls.AddRange(new Control[] { buttonOk, buttonCancel });
            var panelList = new Panel { Dock = DockStyle.Fill, Padding = new Padding(8, 0, 8, 0) };
            panelList.Controls.Add(_listMedia);

            // WinForms docks controls from the last one added to the first, so the buttons take
            // the bottom, the tree label takes the top, the media label sits under it, and the
            // list fills what is left.
            Controls.AddRange(new Control[] { panelList, _labelMedia, _labelTree, panelButtons });
            AcceptButton = buttonOk;
            // Enter and Esc press these buttons, which closes ShowDialog with their DialogResult.
            CancelButton = buttonCancel;
        }

        /// <summary>The tree file to delete.</summary>
        public string ProjectName
        {
            // The format gets the bare name as its first argument and the full path as its second,
            // e.g. "Family" and the full path for a file named Family.ftm.
            set { _labelTree.Text = string.Format(GlobalStrings.DeleteDialog_Tree, Path.GetFileNameWithoutExtension(value), value); }
        }

        /// <summary>The media files of the tree, all checked at first; null or empty shows none.</summary>
        public IList<string> MediaList
        {
            set
            {
                // Clearing first makes a second set replace the entries instead of adding to them.
                _listMedia.Items.Clear();
                foreach (string file in value ?? new string[0])
                    _listMedia.Items.Add(file, true);
                // With no media, both the caption and the list are hidden.
                _labelMedia.Visible = _listMedia.Visible = _listMedia.Items.Count > 0;
            }
        }

        /// <summary>The media files the user left checked for deletion.</summary>
        public List<string> FileList => _listMedia.CheckedItems.Cast<string>().ToList();
    }
}
