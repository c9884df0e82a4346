using System;
using System.Windows.Forms;

namespace FTM.UI.Common
{
    /// <summary>
    /// A text box for a tree name: with LeaveOnEnter, Return moves on to the next control (after the
    /// KeyDown handlers ran); with ResetTextOnEscape, Escape first brings back the text it had on entry.
    /// </summary>
    public class ProjectNameTextBox : TextBox
    {
        private string _textOnEnter = string.Empty;

        public bool LeaveOnEnter { get; set; }

        public bool ResetTextOnEscape { get; set; }

        protected override void OnEnter(EventArgs e)
        {
            _textOnEnter = Text;
            base.OnEnter(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return (keyData == Keys.Return && LeaveOnEnter)
                || (keyData == Keys.Escape && ResetTextOnEscape && Text != _textOnEnter)
                || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
            {
                return;
            }

            if (e.KeyCode == Keys.Escape && ResetTextOnEscape && Text != _textOnEnter)
            {
                Text = _textOnEnter;
                SelectAll();
                e.Handled = e.SuppressKeyPress = true;
            }
            else if (e.KeyCode == Keys.Return && LeaveOnEnter)
            {
                Parent?.SelectNextControl(this, true, true, true, true);
                e.Handled = e.SuppressKeyPress = true;
            }
        }
    }
}
