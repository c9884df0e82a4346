/*
 * The bound value is ignored, and the result depends only on the converter parameter. The
 * parameter counts only if it is a boxed double. A string parameter such as "10" is treated as 0,
 * so only the scrollbar width is returned.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FTM.UI.PlanModule.WPFCommon {

    /// <summary>
    /// Adds the system vertical scrollbar width to the parameter value.
    /// </summary>
    public class ValuePlusScrollBarWidthConverter : IValueConverter {


        #region IValueConverter Members

        public object Convert( object value,
            Type targetType,
            object parameter,
            CultureInfo culture ) {

            double valuePlusScrollbarWidth = 0;

            if ( parameter is double ) {
                valuePlusScrollbarWidth = (double)parameter;
            }

            // For example, a parameter of 100.0 with a 17-pixel scrollbar gives 117.0.
            return valuePlusScrollbarWidth + SystemParameters.VerticalScrollBarWidth;
        }

        public object ConvertBack( object value,
            Type targetType,
            object parameter,
            CultureInfo culture ) {
            // The converter works one way only, so two-way bindings that use it throw on
            // write-back.
            throw new NotImplementedException();
        }

        #endregion
    }
}
