using FTM.Shared;
using System;
using System.Globalization;
using System.Windows.Data;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.Converters
{
    /// <summary>
    /// Turns a SortByOptions value into the localized label shown for it, and works only one way.
    /// </summary>
    internal class SortByOptionToTextConverter : IValueConverter
    {
        public object Convert(object value,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
        {
            SortByOptions selectedOption;
            // Any input that is not a SortByOptions value, including null, gives null, so the
            // target shows nothing.
            if (value is SortByOptions)
            {
                selectedOption = (SortByOptions)value;
            }
            else
            {
                return null;
            }

            switch (selectedOption)
            {
                case SortByOptions.Name:
                    return GlobalStrings.TreeName;
                case SortByOptions.ModificationDate:
                    return GlobalStrings.DateModified;
                case SortByOptions.CreationDate:
                    return GlobalStrings.DateCreated;
                // An enum value other than the three named options also gives null.
                default: return null;
            }    
        }

        public object ConvertBack(object value,
                                  Type targetType,
                                  object parameter,
                                  CultureInfo culture)
        {
            // Labels are never mapped back to options, so two-way bindings to this converter are
            // not supported.
            throw new NotSupportedException();
        }
    }
}
