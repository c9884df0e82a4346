/*
 * Turns a Sex value into its display text from GlobalStrings, with one string for each known sex.
 */
using FTM.Shared;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
    /// <summary>The names of the sexes as the program shows them.</summary>
    public static class SexFormatInfo
    {
        public static string Format(Sex sex)
        {
            switch (sex)
            {
                case Sex.Male:
                    return GlobalStrings.Male;
                case Sex.Female:
                    return GlobalStrings.Female;
                case Sex.Other:
                    return GlobalStrings.Other;
                // Any other value, including an undefined number cast to Sex, shows as Unknown.
                default:
                    return GlobalStrings.Unknown;
            }
        }
    }
}
