/*
 * An attached property that makes the first column of a GridView-based ListView fill the width of
 * another element. Setting OwnerControl on a list view stores that list view in a static field. It
 * also subscribes to the owner's SizeChanged and adds a Loaded handler, and both call Resize with
 * the owner's size. Resize gives column 0 the width left after column 1, a margin and a scroll bar
 * allowance, never less than MIN_WIDTH. Because the list view is one static field, Resize acts on
 * whichever ListView most recently received a non-null owner.
 */
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI
{
    public static class AutoSizeListView
    {
        static ListView _listView = null;
        static double kMargin = 20;
        static double kControlHeight = 355;
        static double scrollWidth = 0;
        public static readonly DependencyProperty OwnerControlProperty = DependencyProperty.RegisterAttached("OwnerControl", typeof(FrameworkElement), typeof(AutoSizeListView), new UIPropertyMetadata(null, OnOwnerControlChanged));

        public static FrameworkElement GetOwnerControl(DependencyObject obj)
        {
            return (FrameworkElement)obj.GetValue(OwnerControlProperty);
        }

        public static void SetOwnerControl(DependencyObject obj, FrameworkElement value)
        {
            obj.SetValue(OwnerControlProperty, value);
        }

        const int COLUMNS_MARGIN = 10;
        const int MIN_WIDTH = 40;
        static void OnOwnerControlChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                _listView = (sender as ListView);
                FrameworkElement control = e.NewValue as FrameworkElement;
                control.SizeChanged += OnSizeChanged;
                _listView.Loaded += (o, args) =>
                {
                    Resize(new Size(control.ActualWidth, control.ActualHeight));
                };
            }
            if (e.OldValue != null)
            {
                ((FrameworkElement)e.OldValue).SizeChanged -= OnSizeChanged;
            }
        }

        static void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Resize(e.NewSize);
        }

       
        static void Resize(Size newSize)
        {
            if (_listView == null)
                return;
            var gridView = (_listView.View as GridView);
            // The width is taken from column 1, so at least two columns are needed, and the View
            // must be a GridView.
            if (gridView.Columns.Count > 1)
            {
                var secondWidth = gridView.Columns[1].Width;
                // With an owner 500 wide, column 1 at 150 and a ScrollWidth of 17, the first
                // column gets 500 - 150 - 20 - 22 = 308.
                var newFirstWidth = newSize.Width - secondWidth - kMargin - (SystemParameters.ScrollWidth + 5);
                if (newFirstWidth > MIN_WIDTH)
                {
                    gridView.Columns[0].Width = newFirstWidth;
                }
                else
                {
                    gridView.Columns[0].Width = MIN_WIDTH;
                }
            }
        }
    }
}
