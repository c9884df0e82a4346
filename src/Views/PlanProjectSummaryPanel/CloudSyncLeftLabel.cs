/*
 * A Label that paints its own text so each ® sign can be drawn in a separate, optional font,
 * placed right after the text before it. The Text setter keeps the value in a private field and
 * asks for a repaint. OnPaint lets the base Label paint while that field is empty, then draws the
 * text segment by segment with TextRenderer. A running x offset, starting 3 pixels in, places each
 * segment. When TradeMarkFont is null, the sign uses the label's Font.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.PlanModule.Views.PlanProjectSummaryPanel
{
    /// <summary>
    /// Draw device 8(tm) icon differently in association with the text
    /// </summary>
    public class CloudSyncLeftLabel : Label
    {
        // using old form allows us not to modify resources
        private const char TMSign = '®';
        /// <summary>
        /// Backing store for Text; the base Label's own text storage is bypassed, so this field is
        /// the only copy.
        /// </summary>
        private string _text = string.Empty;

        public CloudSyncLeftLabel()
        {
            // UserPaint with double buffering lets OnPaint do all the drawing off-screen.
            SetStyle(ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        public override string Text
        {
            get => _text;
            set
            {
                // The base setter is not called, so TextChanged has to be raised here by hand
                // after the repaint request.
                _text = value;
                Invalidate();
                OnTextChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Optional font for the ® sign only; null falls back to Font at both uses below.
        /// </summary>
        public Font TradeMarkFont { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            var tmpText = _text;
            // Emptying the field directly, rather than through Text, avoids a repaint and
            // TextChanged, and the base paint sees empty text so it draws only the background.
            _text = string.Empty;
            base.OnPaint(e);
            _text = tmpText;
            // Nothing but the background to draw for null or empty text.
            if (string.IsNullOrEmpty(tmpText))
            {
                return;
            }

            // Left edge of the next segment, relative to ClientRectangle.Left; it grows by each
            // segment's width.
            var devicePosXOffset = 3;
            var segmentStartIdx = 0; // middle text without icon start index
            var hasTMSign = tmpText.Contains(TMSign.ToString());
            var flags = TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
            // draw text as is if text does not contain icon
            if (!hasTMSign)
            {
                // Without a sign the whole text is drawn once, shifted 3 pixels right, at full
                // client width.
                var midTextRect = new Rectangle(
                         ClientRectangle.Left + devicePosXOffset,
                         ClientRectangle.Top,
                         ClientRectangle.Width,
                         ClientRectangle.Height);

                TextRenderer.DrawText(e.Graphics, tmpText,  Font, midTextRect, ForeColor, TextFormatFlags.Default | flags);
                return;
            }

            // else draw text and icon with proper offsets
            for (var i = 0; i < tmpText.Length; i++)
            {
                if (tmpText[i] == TMSign)
                {
                    // get middle string
                    var segmentString = tmpText.Substring(segmentStartIdx, i - segmentStartIdx);


                    // Example: "Abc®Def" where "Abc" measures 20 and ® measures 8 gives a rect at
                    // x=3 with width 28; the next segment then starts at 31.
                    var strSize = TextRenderer
                        .MeasureText(e.Graphics, segmentString, Font, Size.Empty, flags)
                        .Width;
                    var tmSize = TextRenderer
                        .MeasureText(e.Graphics, TMSign.ToString(), TradeMarkFont ?? Font, Size.Empty, flags)
                        .Width;
                    var midTextRect = new Rectangle(
                        ClientRectangle.Left + devicePosXOffset,
                        ClientRectangle.Top,
                        strSize + tmSize,
                        ClientRectangle.Height);
                    // The offset must advance before the next sign, and the segment restarts just
                    // past the sign so the sign itself is never drawn in Font.
                    devicePosXOffset += midTextRect.Width;
                    segmentStartIdx = i + 1;
                    TextRenderer.DrawText(e.Graphics, segmentString, Font, midTextRect, ForeColor, TextFormatFlags.Default | flags);
                    // Right alignment in the same rect puts the sign flush against the end of the
                    // segment measured into its width.
                    TextRenderer.DrawText(e.Graphics, TMSign.ToString(), TradeMarkFont ?? Font, midTextRect, ForeColor, TextFormatFlags.Right | flags);
                }
            }

            // the text after the last sign
            var tailRect = new Rectangle(ClientRectangle.Left + devicePosXOffset, ClientRectangle.Top,
                Math.Max(0, ClientRectangle.Width - devicePosXOffset), ClientRectangle.Height);
            // Draws whatever follows the last sign, or nothing if the text ends with one; the
            // width is clamped at 0 when the offset passes the client width.
            TextRenderer.DrawText(e.Graphics, tmpText.Substring(segmentStartIdx), Font, tailRect, ForeColor, TextFormatFlags.Default | flags);
        }
    }
}
