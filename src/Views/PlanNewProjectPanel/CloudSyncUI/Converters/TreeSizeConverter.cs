/*
 * Formats a byte count as a short size string, in megabytes below one gigabyte and in gigabytes
 * from there up, with at most one decimal; a shared Instance serves bindings and converting back
 * is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using FTM.Shared;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.Converters
{
    /// <summary>
    /// Formats a tree's size into either megabytes or gigabytes.
    /// </summary>
    [ValueConversion(typeof(double), typeof(string))]
    class TreeSizeConverter : IValueConverter
    {
        public static TreeSizeConverter Instance { get; } = new TreeSizeConverter();

        private const long BytesInMB = 1048576; //1024 * 1024;
        private const long BytesInGB = 1073741824; //1024 * 1024 * 1024

        private const string FormattedSizeStringFormat = "{0:0.#} {1:S}";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Sizes are raised to a floor of 104857 bytes, so zero or tiny trees still show as 0.1
            // MB rather than 0.
            var treeSize = Math.Max(System.Convert.ToDouble(value), 104857d);

            // Example: 1610612736 bytes reaches the gigabyte branch and shows as 1.5 GB.
            return !(treeSize >= TreeSizeConverter.BytesInGB)
                ? string.Format(TreeSizeConverter.FormattedSizeStringFormat, treeSize / TreeSizeConverter.BytesInMB,
                    GlobalStrings.MB)
                : string.Format(TreeSizeConverter.FormattedSizeStringFormat, treeSize / TreeSizeConverter.BytesInGB,
                    GlobalStrings.GB);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
