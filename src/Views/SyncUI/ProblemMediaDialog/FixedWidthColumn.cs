/*
 * A GridView column whose Width is pinned to the FixedWidth value. Width is coerced through
 * OnCoerceWidth, so any value set on Width, including one from dragging the header, is replaced by
 * FixedWidth. Changing FixedWidth re-runs that coercion. The default is NaN, which a
 * GridViewColumn treats as auto-size.
 */
using MC = System.Windows.Controls;
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.SyncUI.ProblemMediaDialog
{
    public class FixedWidthColumn : GridViewColumn
    {
        public static readonly DependencyProperty FixedWidthProperty =
            DependencyProperty.Register(
                "FixedWidth",
                typeof(double),
                typeof(FixedWidthColumn),
                new FrameworkPropertyMetadata
                {
                    DefaultValue = double.NaN,
                    PropertyChangedCallback = OnFixedWidthChanged
                });

        static FixedWidthColumn()
        {
            // Overriding the inherited Width metadata for this type only attaches the coercion
            // without touching other GridViewColumn instances.
            WidthProperty.OverrideMetadata(
                typeof(FixedWidthColumn),
                new FrameworkPropertyMetadata
                {
                    CoerceValueCallback = OnCoerceWidth
                });
        }

        private static object OnCoerceWidth(DependencyObject o, object baseValue)
        {
            var col = o as FixedWidthColumn;
            if (col != null)
            {
                return col.FixedWidth;
            }
            return baseValue;
        }

        public double FixedWidth
        {
            get
            {
                return (double)GetValue(FixedWidthProperty);
            }
            set { SetValue(FixedWidthProperty, value); }
        }

        private static void OnFixedWidthChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var col = o as FixedWidthColumn;
            if (col != null)
            {
                // Forces Width to be coerced again at once, so the new FixedWidth takes effect
                // without waiting for something else to set Width.
                col.CoerceValue(WidthProperty);
            }
        }
    }
}
