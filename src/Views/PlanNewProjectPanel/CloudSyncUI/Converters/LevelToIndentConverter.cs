/*
 * Turns a tree item's nesting level into a left margin so columns line up with the status tree
 * view's indentation; it converts one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.Converters
{
    /// <Summary>
    /// A simple IndentConverter to align the columns with the status treeview
    /// </Summary>
    public class LevelToIndentConverter : IValueConverter
    {
        #region Constants

        private const double c_IndentSize = 19.0;

        #endregion


        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            // The value must be a boxed int, or the cast throws; level 2 gives a left margin of
            // 38.
            return new Thickness(
                (int)o * c_IndentSize,
                0,
                0,
                0);
        }


        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
