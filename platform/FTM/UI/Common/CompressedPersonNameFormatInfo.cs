using System;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    /// <summary>
    /// Formats a person's name to fit a width in a font: the full name when it fits, else with the
    /// middle names, then all given names, cut to initials ("John P. Smith", "J. P. Smith").
    /// </summary>
    public class CompressedPersonNameFormatInfo : IFormatProvider, ICustomFormatter
    {
        // A stored name: "Given names /Surname/ suffix".
        private static readonly Regex NameParts = new Regex(@"^(?<given>[^/]*)/(?<surname>[^/]*)/(?<suffix>.*)$");

        private readonly Font _font;
        private readonly int _width;

        public CompressedPersonNameFormatInfo(Font font, int width)
        {
            _font = font;
            _width = width;
        }

        public object GetFormat(Type formatType)
        {
            return formatType == typeof(ICustomFormatter) ? this : null;
        }

        /// <summary>The shortest form is given when none fits; the label showing it cuts it with an ellipsis.</summary>
        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            IPersonName name = arg as IPersonName;
            string full = name?.ToString() ?? arg?.ToString() ?? string.Empty;
            Match parts = NameParts.Match(name?.Text ?? string.Empty);
            if (Fits(full) || !parts.Success)
                return full;

            string[] given = parts.Groups["given"].Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string tail = (parts.Groups["surname"].Value.Trim() + " " + parts.Groups["suffix"].Value.Trim()).Trim();
            string shorter = full;
            for (int keep = given.Length - 1; keep >= 0; keep--)
            {
                shorter = string.Join(" ", given.Select((word, i) => i < keep ? word : word.Substring(0, 1) + ".").Concat(new[] { tail }).Where(word => word.Length > 0));
                if (Fits(shorter))
                    break;
            }

            return shorter;
        }

        private bool Fits(string text)
        {
            return TextRenderer.MeasureText(text, _font).Width <= _width;
        }
    }
}
