using System;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
    /// <summary>Formats a person, or a person's name, as lists show it: the display name ("Given Surname").</summary>
    public class PersonFormatInfo : IFormatProvider, ICustomFormatter
    {
        public static PersonFormatInfo Default { get; } = new PersonFormatInfo();

        public object GetFormat(Type formatType) => formatType == typeof(ICustomFormatter) ? this : null;

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            return (arg as IPerson)?.Name.ToString() ?? (arg as IPersonName)?.ToString(format) ?? arg?.ToString() ?? string.Empty;
        }
    }
}
