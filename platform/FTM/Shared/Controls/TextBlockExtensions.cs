using System.Windows.Controls;

namespace FTM.Shared.Controls
{
    /// <summary>Helpers for text blocks that cut their text to fit.</summary>
    public static class TextBlockExtensions
    {
        /// <summary>Shows the whole text as the block's tooltip (for a block whose text was cut).</summary>
        public static void ApplyOverflowToolTip(this TextBlock block, string fullText)
        {
            block.ToolTip = fullText;
        }
    }
}
