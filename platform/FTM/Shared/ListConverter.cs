using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace FTM.Shared
{
    /// <summary>
    /// Converts a list to the text "a,b,c" and back, for settings that hold a list. Reading keeps the
    /// spaces around the commas.
    /// </summary>
    public class ListConverter<T> : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>A List&lt;T&gt; of the comma-separated items of the text.</summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                return text.Split(',').Select(item => (T)Convert.ChangeType(item, typeof(T), CultureInfo.InvariantCulture)).ToList();
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is IEnumerable<T> list)
            {
                return string.Join(",", list.Select(item => Convert.ToString(item, CultureInfo.InvariantCulture)));
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
