/*
 * Picks the image for a tree thumbnail from two bound values. The first value is used as is when
 * it is an ImageSource. Otherwise the second value, a sex, selects the male or female placeholder
 * image. Anything else falls back to the unknown-sex image. The placeholders are plain properties,
 * set on the converter instance.
 */
using FTM.Services;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.Converters
{
    internal class TreeThumbnailImageConverter : IMultiValueConverter
    {
        public ImageSource UnknownSexHomePersonImage
        {
            get;
            set;
        }

        public ImageSource FemaleHomePersonImage
        {
            get;
            set;
        }

        public ImageSource MaleHomePersonImage
        {
            get;
            set;
        }

        public object Convert(object[] values,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
        {
            // A non-image value in the first slot is treated the same as no image.
            var source = values[0] as ImageSource;

            if (source == null && values.Length > 1 && values[1] != null)
            {
                var sexType = SexType.Unknown;
                // The value is parsed through ToString, so both a SexType value and its name as a
                // string work. If parsing fails, sexType holds default(SexType).
                Enum.TryParse(values[1].ToString(),
                              out sexType);
                switch (sexType)
                {
                    case SexType.Unknown:
                        break;
                    case SexType.Male:
                        source = MaleHomePersonImage;
                        break;
                    case SexType.Female:
                        source = FemaleHomePersonImage;
                        break;
                    default:
                        break;
                }
            }

            // Also covers a sex whose placeholder property was never set, which would otherwise
            // give a null image.
            return source ?? UnknownSexHomePersonImage;
        }

        public object[] ConvertBack(object value,
                                    Type[] targetTypes,
                                    object parameter,
                                    CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
