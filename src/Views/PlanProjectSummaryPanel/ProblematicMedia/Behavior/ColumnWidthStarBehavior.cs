/*
 * Widens one GridView column of a ListView so the columns together fill the list's width, never
 * going below MinWidth. After the list loads, it recomputes on load and on every size change. It
 * looks up the header row presenter, the first Grid and the first ScrollViewer in the visual tree
 * on first use and caches them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;

namespace FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.ProblematicMedia.Behavior
{
    public class ColumnWidthStarBehavior : Behavior<ListView>
    {
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.Register("Column", typeof(GridViewColumn), typeof(ColumnWidthStarBehavior), new PropertyMetadata(null));
        public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Register("MinWidth", typeof(double), typeof(ColumnWidthStarBehavior), new PropertyMetadata(100d));

        private GridViewHeaderRowPresenter _rowPresenter;
        private Grid _clientArea;
        private ScrollViewer _scrollViewer;
        
        public GridViewColumn Column
        {
            get { return (GridViewColumn)GetValue(ColumnProperty); }
            set { SetValue(ColumnProperty, value); }
        }

        public double MinWidth
        {
            get { return (double)GetValue(MinWidthProperty); }
            set { SetValue(MinWidthProperty, value); }
        }

        protected override void OnAttached()
        {
            this.AssociatedObject.Loaded += OnAssociatedObjectLoaded;
        }

        private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            // Subscribed only after Loaded, when the visual tree exists and can be searched.
            this.AssociatedObject.SizeChanged += (s, a) => { UpdateColumnWidth(); };
            this.UpdateColumnWidth();
        }

        public GridViewHeaderRowPresenter RowPresenter
        {
            get
            {
                // The result is cached only once it is non-null, so the search repeats on each
                // call until the header row appears.
                return _rowPresenter ?? (_rowPresenter = this.AssociatedObject.FindVisualChildren<GridViewHeaderRowPresenter>().FirstOrDefault());
            }
        }

        private Grid ClientArea
        {
            get
            {
                return _clientArea ?? (_clientArea = this.AssociatedObject.FindVisualChildren<Grid>().FirstOrDefault());
            }
        }

        private ScrollViewer Scroll
        {
            get
            {
                return _scrollViewer ?? (_scrollViewer = this.AssociatedObject.FindVisualChildren<ScrollViewer>().FirstOrDefault());
            }
        }

        private void UpdateColumnWidth()
        {
            // Does nothing until a column is bound and the header row is in the visual tree.
            if (this.Column == null || this.RowPresenter == null)
                return;

            int margin = Scroll.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible ? 24 : 6;
            // Subtracting all column widths, then adding this column back, gives the room this
            // column can take. Example: client area 500, columns 120, 200 and this one 100 (sum
            // 420), scroll bar visible (margin 24). That gives 500 - 420 + 100 - 24 = 156, which
            // is above the default minimum of 100, so the width becomes 156.
            double spacingInUse = this.ClientArea.ActualWidth - RowPresenter.Columns.Sum(x => x.ActualWidth) + (this.Column.ActualWidth) - margin;
            this.Column.Width = Math.Max(MinWidth, spacingInUse);
        }
    }
}
