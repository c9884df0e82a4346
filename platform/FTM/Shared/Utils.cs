using System;
using MyFamily.Shared.Interfaces;

namespace FTM.Shared
{
    /// <summary>Small helpers shared by the program's modules.</summary>
    public static class Utils
    {
        /// <summary>
        /// A sex stored as text (its name, its number, or M/F) as a Sex; anything else is Unknown.
        /// </summary>
        public static Sex TranslateSex(string sex)
        {
            if (string.IsNullOrWhiteSpace(sex))
                return Sex.Unknown;

            sex = sex.Trim();
            if (string.Equals(sex, "M", StringComparison.OrdinalIgnoreCase))
                return Sex.Male;
            if (string.Equals(sex, "F", StringComparison.OrdinalIgnoreCase))
                return Sex.Female;
            return Enum.TryParse(sex, true, out Sex result) && Enum.IsDefined(typeof(Sex), result) ? result : Sex.Unknown;
        }
    }
}
