/*
 * Shows a rooted file path in a TextBlock, shortened so it fits the block's width by keeping the
 * path root and replacing a growing run of characters after it with "...". The text is recomputed
 * when SourcePath changes and whenever the block is resized. On mouse enter, the full path is
 * offered as a tooltip only when the shown text is shorter than the source. Widths are measured
 * with FormattedText using the block's own font settings. Handlers are hooked in OnAttached and
 * removed in OnDetaching.
 */
using FTM.Shared.Controls;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.Behaviors
{
    internal class PathTrimBehavior : Behavior<TextBlock>
    {
        public static readonly DependencyProperty SourcePathProperty = DependencyProperty.Register("SourcePath",
                                                                                                    typeof(string),
                                                                                                    typeof(PathTrimBehavior),
                                                                                                    new PropertyMetadata(SourcePathChanged));

        public string SourcePath
        {
            get => (string)GetValue(SourcePathProperty);
            set => SetValue(SourcePathProperty,
                            value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Text that UpdateText does not shorten, for example a path that is not rooted, still
            // ends in an ellipsis when it overflows.
            AssociatedObject.TextTrimming = TextTrimming.CharacterEllipsis;

            AssociatedObject.SizeChanged += AssociatedObject_SizeChanged;
            AssociatedObject.MouseEnter += AssociatedObject_MouseEnter;
        }

        private static void AssociatedObject_MouseEnter(object sender,
                                                        MouseEventArgs e)
        {
            // The handler is static, so it finds its behavior instance through the block's
            // attached behaviors rather than through this.
            if (sender is not TextBlock block)
            {
                return;
            }

            var behavior = Interaction.GetBehaviors(block)
                                      .OfType<PathTrimBehavior>()
                                      .FirstOrDefault();

            // Shown text at least as long as the source means nothing was trimmed, so any old
            // tooltip is cleared.
            if (behavior?.SourcePath == null || block.Text == null || block.Text.Length >= behavior.SourcePath.Length)
            {
                block.ToolTip = null;
                return;
            }

            block.ApplyOverflowToolTip(behavior.SourcePath);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.SizeChanged -= AssociatedObject_SizeChanged;
            AssociatedObject.MouseEnter -= AssociatedObject_MouseEnter;

            base.OnDetaching();
        }

        private static void SourcePathChanged(DependencyObject d,
                                              DependencyPropertyChangedEventArgs e)
        {
            var behavior = (PathTrimBehavior)d;
            // Before the behavior is attached, or before layout, the width comes through as 0.
            var width = behavior.AssociatedObject?.ActualWidth ?? 0;

            behavior.UpdateText(width);
        }

        private void AssociatedObject_SizeChanged(object sender,
                                                  SizeChangedEventArgs e)
        {
            UpdateText(e.NewSize.Width);
        }

        private void UpdateText(double width)
        {
            if (AssociatedObject == null)
            {
                return;
            }

            // A zero width is treated as unlimited, so the full path is shown until a real size
            // arrives through SizeChanged.
            if (width == 0)
            {
                width = double.MaxValue;
            }

            if (!string.IsNullOrEmpty(SourcePath) && Path.IsPathRooted(SourcePath))
            {
                var adjustedDisplayPath = SourcePath;

                try
                {
                    // With the root "C:\", the first pass shows "C:\..." followed by the path from
                    // its ninth character on, and each further pass drops five more characters.
                    var trimStartIndex = 8;
                    var typeFace = new Typeface(AssociatedObject.FontFamily, AssociatedObject.FontStyle, AssociatedObject.FontWeight, AssociatedObject.FontStretch);
                    while (MeasureTextWidth(adjustedDisplayPath, typeFace) > width)
                    {
                        // Every pass is built from the full SourcePath rather than the previous
                        // result, so the root and the "..." never pile up.
                        adjustedDisplayPath = Path.GetPathRoot(adjustedDisplayPath) + "..." + SourcePath.Substring(trimStartIndex,
                                                                                                                   SourcePath.Length - trimStartIndex);
                        trimStartIndex += 5;
                    }

                    // When trimStartIndex passes the path's length, Substring throws, and the
                    // empty catch keeps the last string built, which the assignment after the try
                    // block then shows.
                    AssociatedObject.Text = adjustedDisplayPath;
                }
                catch
                {
                }

                AssociatedObject.Text = adjustedDisplayPath;
            }
        }

        private double MeasureTextWidth(string text,
                                        Typeface typeface)
        {
            var formattedText = new FormattedText(text,
                                                  System.Globalization.CultureInfo.CurrentCulture,
                                                  FlowDirection.LeftToRight,
                                                  typeface,
                                                  AssociatedObject.FontSize,
                                                  AssociatedObject.Foreground,
                                                  new NumberSubstitution(),
                                                  TextOptions.GetTextFormattingMode(AssociatedObject));
            return formattedText.Width;
        }
    }
}
