using System;
using System.Globalization;

namespace FTM.Shared.Controls.WPFConverters
{
    /// <summary>
    /// The program's one format for a date with its time, e.g. "12 Mar 2024 3:45 PM". A plain
    /// formatter: the WinForms panels call it, so it keeps clear of WPF.
    /// </summary>
    public static class GlobalDateTimeFormatConverter
    {
        /// <summary>The date and time in the program's format; a null provider means the current culture.</summary>
        public static string ConvertToString(DateTime value, IFormatProvider provider)
        {
            return string.Format(provider ?? CultureInfo.CurrentCulture, "{0:d MMM yyyy} {0:t}", value);
        }
    }
}
