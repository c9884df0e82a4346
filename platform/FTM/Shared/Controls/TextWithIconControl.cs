using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>
    /// A text box with an icon at its right: the icon shows while the text has a problem (its tooltip says which), or
    /// always with AlwaysShowIcon. The text is taken (OnTextCommitted) when the box is left, or set through code.
    /// </summary>
    public abstract class TextWithIconControl : UserControl
    {
        private readonly PictureBox _icon = new PictureBox { Dock = DockStyle.Right, Width = 20, SizeMode = PictureBoxSizeMode.CenterImage, Visible = false };
        private readonly ToolTip _tip = new ToolTip();
        private bool _alwaysShowIcon;
        private string _problem;

        protected TextWithIconControl(TextBox textBox)
        {
            TextBox = textBox;
            TextBox.Dock = DockStyle.Fill;
            TextBox.Validated += (sender, e) => OnTextCommitted();
            _icon.Image = new Icon(SystemIcons.Warning, 16, 16).ToBitmap();
            Controls.Add(TextBox);
            Controls.Add(_icon);
            Height = TextBox.PreferredHeight;
        }

        protected TextBox TextBox { get; }

        public bool AlwaysShowIcon
        {
            get => _alwaysShowIcon;
            set
            {
                _alwaysShowIcon = value;
                SetProblem(_problem);
            }
        }

        /// <summary>Empties the box and takes the empty text.</summary>
        public void Clear()
        {
            TextBox.Text = string.Empty;
            OnTextCommitted();
        }

        protected void SetProblem(string problem)
        {
            _problem = problem;
            _tip.SetToolTip(_icon, problem ?? string.Empty);
            _icon.Visible = problem != null || _alwaysShowIcon;
        }

        protected abstract void OnTextCommitted();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _tip.Dispose();
            base.Dispose(disposing);
        }
    }
}
