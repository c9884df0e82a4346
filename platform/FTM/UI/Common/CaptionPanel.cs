/*
 * A WinForms panel that paints its own body, caption bar and border, and can shrink to the bar and
 * grow back. The caption's height is kept as the panel's top padding, so child controls sit below
 * the bar. Setting IsExpanded, or a click in the bar when Exapandable is on, saves the height
 * before a collapse and calls AnimateTo, which either sets Height at once or steps it on a timer,
 * raising PanelExpandedCollapsed when the target is reached. With FixResize, SetBoundsCore holds a
 * collapsed panel at its collapsed height and keeps the height it was given for the next
 * expansion.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FTM.UI.Common
{
    /// <summary>
    /// A panel with a caption bar: the caption shows its text, and with Exapandable a click on the
    /// bar collapses the panel to the bar or expands it again, step by step when animated.
    /// </summary>
    public class CaptionPanel : Panel
    {
        /// <summary>
        /// Never null, since the CaptionText setter turns null into an empty string.
        /// </summary>
        private string _captionText = string.Empty;
        private int _captionHeight = 27;
        private bool _captionVisible = true;
        private bool _isExpanded = true;
        /// <summary>
        /// The height to return to on expanding; 0 until the first collapse or FixResize resize, in
        /// which case expanding keeps the current Height.
        /// </summary>
        private int _expandedHeight;
        /// <summary>
        /// The step timer while an animation runs, else null; SetBoundsCore checks it so the
        /// timer's own height changes are not taken for outside resizes.
        /// </summary>
        private Timer _animation;

        public CaptionPanel()
        {
            // ResizeRedraw repaints the whole panel on every size change, which the gradients and
            // the border need.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            // The caption bar's room is reserved as top padding from the start.
            UpdatePadding();
        }

        /// <summary>Raised before a collapsed panel starts to expand.</summary>
        public event EventHandler PanelBeginExpand;

        /// <summary>Raised when the panel has finished expanding or collapsing.</summary>
        public event EventHandler PanelExpandedCollapsed;

        /// <summary>Raised when the caption is shown or hidden.</summary>
        public event EventHandler CaptionVisibleChanged;

        [DefaultValue("")]
        public string CaptionText
        {
            get { return _captionText; }
            set { _captionText = value ?? string.Empty; Invalidate(); }
        }

        [DefaultValue(27)]
        public int CaptionHeight
        {
            get { return _captionHeight; }
            // Moving the padding with the height keeps docked children under the bar.
            set { _captionHeight = value; UpdatePadding(); Invalidate(); }
        }

        [DefaultValue(true)]
        public bool CaptionVisible
        {
            get { return _captionVisible; }
            set
            {
                // Compared before the store so CaptionVisibleChanged fires only on a real change,
                // while padding and repaint happen every time.
                bool changed = _captionVisible != value;
                _captionVisible = value;
                UpdatePadding();
                Invalidate();
                if (changed)
                    CaptionVisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The caption's font; null takes the panel's font in bold.</summary>
        public Font CaptionFont { get; set; }

        public Color CaptionForeColor { get; set; } = SystemColors.ControlText;

        public Color CaptionGradientBegin { get; set; } = SystemColors.ControlLight;

        public Color CaptionGradientEnd { get; set; } = SystemColors.ControlDark;

        /// <summary>Whether the caption is painted as a gradient; else in CaptionGradientBegin.</summary>
        public bool CaptionGradientPaint { get; set; }

        /// <summary>The width the caption text may take; -1 takes the whole bar.</summary>
        [DefaultValue(-1)]
        public int CaptionTextWidth { get; set; } = -1;

        public Color BorderColor { get; set; } = SystemColors.ControlDark;

        public bool BorderRoundedTop { get; set; }

        public bool BorderRoundedBottom { get; set; }

        /// <summary>Whether the body is painted as a gradient of the caption colours.</summary>
        public bool PanelGradientPaint { get; set; }

        /// <summary>Whether a click on the caption collapses and expands the panel.</summary>
        public bool Exapandable { get; set; }

        /// <summary>Whether the expander sign shows in the caption of an expandable panel.</summary>
        public bool ExpanderVisibility { get; set; } = true;

        public int ExpanderShiftX { get; set; }

        public int ExpanderShiftY { get; set; }

        public bool AnimationEnabled { get; set; }

        public int AnimationInterval { get; set; } = 10;

        public int AnimationHeightStep { get; set; } = 30;

        /// <summary>Whether the panel keeps its expanded height when its parent resizes it while collapsed.</summary>
        public bool FixResize { get; set; }

        [DefaultValue(true)]
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value)
                    return;
                _isExpanded = value;
                if (value)
                {
                    PanelBeginExpand?.Invoke(this, EventArgs.Empty);
                    // Uses the saved height only when it is taller than the bar; e.g. with no
                    // earlier collapse _expandedHeight is 0, so the panel stays at its current
                    // Height.
                    AnimateTo(_expandedHeight > CollapsedHeight ? _expandedHeight : Height);
                }
                else
                {
                    _expandedHeight = Height;
                    AnimateTo(CollapsedHeight);
                }
            }
        }

        /// <summary>
        /// E.g. a visible 27-pixel caption with a border gives 27 + 2 = 29; a hidden caption and no
        /// border gives 0.
        /// </summary>
        private int CollapsedHeight => (_captionVisible ? _captionHeight : 0) + (BorderStyle == BorderStyle.None ? 0 : 2);

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Only clicks within the bar's height toggle; clicks in the body go to the base
            // handler alone.
            if (Exapandable && _captionVisible && e.Y < _captionHeight)
                IsExpanded = !IsExpanded;
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // A collapsed panel that keeps its size remembers the height it is given for its next expansion.
            if (FixResize && !_isExpanded && _animation == null && height != CollapsedHeight)
            {
                // The new height is kept for the next expansion instead of being applied now.
                _expandedHeight = height;
                height = CollapsedHeight;
            }

            base.SetBoundsCore(x, y, width, height, specified);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle body = ClientRectangle;
            // The size check matters because LinearGradientBrush throws on an empty rectangle.
            if (PanelGradientPaint && body.Width > 0 && body.Height > 0)
            {
                // The body fades from CaptionGradientBegin at the top to BackColor at the bottom.
                using (var brush = new LinearGradientBrush(body, CaptionGradientBegin, BackColor, LinearGradientMode.Vertical))
                    g.FillRectangle(brush, body);
            }
            else
            {
                using (var brush = new SolidBrush(BackColor))
                    g.FillRectangle(brush, body);
            }

            if (_captionVisible && _captionHeight > 0 && body.Width > 0)
            {
                var bar = new Rectangle(0, 0, body.Width, _captionHeight);
                using (Brush brush = CaptionGradientPaint
                    ? (Brush)new LinearGradientBrush(bar, CaptionGradientBegin, CaptionGradientEnd, LinearGradientMode.Vertical)
                    : new SolidBrush(CaptionGradientBegin))
                    g.FillRectangle(brush, bar);

                // The default leaves 8 pixels, as the text starts at x = 6; e.g. a 200-pixel bar
                // gives a 192-pixel text area.
                int textWidth = CaptionTextWidth < 0 ? bar.Width - 8 : CaptionTextWidth;
                // When CaptionFont is null, a bold copy of the panel's Font is built on each
                // paint.
                Font font = CaptionFont ?? new Font(Font, FontStyle.Bold);
                // Math.Max turns the negative width of a bar narrower than 8 pixels into 0.
                TextRenderer.DrawText(g, _captionText, font, new Rectangle(6, 0, Math.Max(0, textWidth), _captionHeight), CaptionForeColor,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
                if (Exapandable && ExpanderVisibility)
                {
                    // One sign shows while expanded and another while collapsed, in the panel's
                    // Font, in a 20-pixel box at the bar's right edge moved by the shift values;
                    // e.g. a 200-pixel bar with no shift puts it at x = 180.
                    TextRenderer.DrawText(g, _isExpanded ? "\u25B2" : "\u25BC", Font,
                        new Rectangle(bar.Width - 20 + ExpanderShiftX, ExpanderShiftY, 20, _captionHeight - ExpanderShiftY), CaptionForeColor,
                        TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
                }
            }

            if (BorderStyle != BorderStyle.None)
            {
                using (var pen = new Pen(BorderColor))
                    g.DrawRectangle(pen, 0, 0, body.Width - 1, body.Height - 1);
            }
        }

        private void UpdatePadding()
        {
            // Only Top follows the caption; the other three sides keep their values.
            Padding = new Padding(Padding.Left, _captionVisible ? _captionHeight : 0, Padding.Right, Padding.Bottom);
        }

        private void AnimateTo(int target)
        {
            // A new target stops any running animation, and that animation's
            // PanelExpandedCollapsed is never raised.
            _animation?.Dispose();
            _animation = null;
            // Without a handle, with animation off or with a step of 0 or less, the panel jumps
            // straight to the target and raises the event at once.
            if (!AnimationEnabled || AnimationHeightStep <= 0 || !IsHandleCreated)
            {
                Height = target;
                PanelExpandedCollapsed?.Invoke(this, EventArgs.Empty);
                return;
            }

            _animation = new Timer { Interval = Math.Max(1, AnimationInterval) };
            _animation.Tick += (sender, e) =>
            {
                // The last step is cut to the distance left so Height lands exactly on the target;
                // e.g. from 200 to 29 with step 30: five steps to 50, then 21.
                int step = Math.Min(AnimationHeightStep, Math.Abs(target - Height));
                Height += target > Height ? step : -step;
                if (Height == target)
                {
                    _animation.Dispose();
                    _animation = null;
                    PanelExpandedCollapsed?.Invoke(this, EventArgs.Empty);
                }
            };
            _animation.Start();
        }

        protected override void Dispose(bool disposing)
        {
            // The timer goes with the panel, so no tick runs on a disposed control.
            if (disposing)
                _animation?.Dispose();
            base.Dispose(disposing);
        }
    }
}
