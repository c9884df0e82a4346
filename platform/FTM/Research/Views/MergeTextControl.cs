/*
 * Offers one merge field as up to three radio buttons: the tree's value, the one merged in, and
 * both. The choice is read back as ResultFlag. The starting choice comes from the merge flag
 * through MergeFact.GetMergeAction. Each later choice raises MergeTextModified, which subclasses
 * and wrappers turn into their own events.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.Research.Views
{
    /// <summary>One field of a merge: the tree's value and the one merged in, one to keep (or both, when AllowAppend).</summary>
    public class MergeTextControl : UserControl
    {
        private readonly Label _title = new Label { AutoSize = true, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold), Location = new Point(4, 4) };
        private readonly RadioButton _using = new RadioButton { AutoEllipsis = true, Location = new Point(12, 24), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
        private readonly RadioButton _target = new RadioButton { AutoEllipsis = true, Location = new Point(12, 48), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
        private readonly RadioButton _append = new RadioButton { AutoEllipsis = true, Location = new Point(12, 72), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, Text = "Keep both" };

        /// <summary>hostText: the tree's value (kept by KeepUsing); importText: the one merged in (KeepTarget).</summary>
        public MergeTextControl(string hostText, string importText, MergeFlag flag)
        {
            Size = new Size(400, 98);
            foreach (var radio in new[] { _using, _target, _append })
            {
                // Width is 376 here (400 − 24, from the size set just above); the anchors then
                // stretch the radios along with the control.
                radio.Width = Width - 24;
                radio.CheckedChanged += (sender, e) =>
                {
                    // Only the newly checked radio raises the event, so one pick gives one
                    // MergeTextModified.
                    if (((RadioButton)sender).Checked)
                        MergeTextModified?.Invoke(this, EventArgs.Empty);
                };
            }
            SetTexts(hostText, importText);
            // KeepTarget checks the online radio, Append checks keep-both, and anything else
            // checks the desktop one. Nothing outside can have subscribed yet, so this raises no
            // outside event.
            var action = MergeFact.GetMergeAction(flag);
            (action == MergeFlag.KeepTarget ? _target : action == MergeFlag.Append ? _append : _using).Checked = true;
            Controls.AddRange(new Control[] { _title, _using, _target, _append });
        }

        /// <summary>A choice was made.</summary>
        public event EventHandler MergeTextModified;

        public string Title
        {
            get => _title.Text;
            set => _title.Text = value;
        }

        public bool AllowAppend
        {
            get => _append.Visible;
            set
            {
                // Hiding keep-both drops the control from 98 to 74 pixels, which ends just above
                // that row at 72.
                _append.Visible = value;
                Height = value ? 98 : 74;
            }
        }

        /// <summary>What the user chose to keep.</summary>
        public MergeFlag ResultFlag => _target.Checked ? MergeFlag.KeepTarget : _append.Checked ? MergeFlag.Append : MergeFlag.KeepUsing;

        protected void SetTexts(string hostText, string importText)
        {
            // An empty or null value shows as "(blank)", so the radio still names its side.
            _using.Text = "Desktop: " + (string.IsNullOrEmpty(hostText) ? "(blank)" : hostText);
            _target.Text = "Online: " + (string.IsNullOrEmpty(importText) ? "(blank)" : importText);
        }
    }
}
