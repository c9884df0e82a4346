/*
 * Builds a resizable dialog in code. A list box fills the middle with the missing file paths,
 * between a top label and a bottom row of buttons. Retry and Cancel close the dialog through their
 * DialogResult values. Open Media sets Cancel itself and then runs the root work item's Media_View
 * command, so the work item passed in must not be null for that button to work.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;

namespace FTM.UI.PlanModule
{
    /// <summary>
    /// Lists the media files a sync could not find. Retry (DialogResult.Retry) queues them again; Open Media
    /// opens the Media workspace, where moved files are relinked.
    /// </summary>
    public class SyncMediaNotFoundDialog : Form
    {
        private readonly WorkItem _workItem;
        private readonly ListBox _listMissing = new ListBox { Dock = DockStyle.Fill, HorizontalScrollbar = true, IntegralHeight = false };

        public SyncMediaNotFoundDialog(WorkItem workItem)
        {
            _workItem = workItem;
            Text = GlobalStrings.SyncMediaNotFoundTitle;
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(520, 320);
            MinimumSize = new Size(360, 240);
            Padding = new Padding(10);

            var label = new Label { Dock = DockStyle.Top, Height = 48, Text = GlobalStrings.SyncMediaNotFoundText };
            // With right-to-left flow, the first button added, Cancel, sits at the right edge,
            // then Retry, then Open Media.
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 38, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(0, 8, 0, 0) };
            var cancel = new Button { Text = Properties.Resources.Cancel, DialogResult = DialogResult.Cancel, AutoSize = true };
            var retry = new Button { Text = GlobalStrings.SyncMediaNotFoundRetry, DialogResult = DialogResult.Retry, AutoSize = true };
            var openMedia = new Button { Text = GlobalStrings.SyncMediaNotFoundOpenMedia, AutoSize = true };
            openMedia.Click += (s, e) => OpenMedia();
            buttons.Controls.AddRange(new Control[] { cancel, retry, openMedia });
            // Docked controls are laid out in reverse order of adding. The Fill list box is added
            // first, so it takes only the space the top label and the bottom button row leave.
            Controls.Add(_listMissing);
            Controls.Add(label);
            Controls.Add(buttons);
            AcceptButton = retry;
            CancelButton = cancel;
        }

        /// <summary>The full paths of the missing files.</summary>
        public List<string> MissingMedia
        {
            set
            {
                _listMissing.Items.Clear();
                // Clearing first makes each assignment replace the list rather than add to it.
                foreach (string path in value)
                    _listMissing.Items.Add(path);
            }
        }

        /// <summary>Closes the dialog (nothing is retried now) and opens the Media workspace.</summary>
        internal void OpenMedia()
        {
            DialogResult = DialogResult.Cancel;
            _workItem.RootWorkItem.Commands["Media_View"].Execute();
        }
    }
}
