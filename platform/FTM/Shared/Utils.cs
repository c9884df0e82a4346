using System;
using System.IO;
using System.Linq;
using System.Text;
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

        // Characters a file name may hold that the program still keeps out of the names it makes.
        private static readonly char[] ExtraFileNameChars = { '#', '%', '&', ';', '{', '}', '~' };

        /// <summary>The program's help file, beside the program.</summary>
        public static string GetHelpFilePath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", "FTM.chm");
        }

        /// <summary>Whether the name can stand as a file name: not empty, and none of the characters a file name cannot hold.</summary>
        public static bool IsFileNameValid(string name)
        {
            return !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && name.IndexOfAny(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) < 0;
        }

        /// <summary>
        /// The name made fit for a file name of at most maxLength characters: each character a file name
        /// cannot hold (and, with extraClean, each one the program keeps out) becomes "_". replacements
        /// lists the characters replaced, empty when the name was kept.
        /// </summary>
        public static string CleanFileName2(string name, int maxLength, out string replacements, bool extraClean = false)
        {
            var bad = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' });
            if (extraClean)
                bad = bad.Concat(ExtraFileNameChars);
            var badSet = bad.ToList();

            var cleaned = new StringBuilder();
            var replaced = new StringBuilder();
            foreach (char c in name ?? string.Empty)
            {
                if (badSet.Contains(c))
                {
                    cleaned.Append('_');
                    if (replaced.ToString().IndexOf(c) < 0)
                        replaced.Append(c);
                }
                else
                {
                    cleaned.Append(c);
                }
            }

            string result = cleaned.Length > maxLength ? cleaned.ToString(0, maxLength) : cleaned.ToString();
            replacements = replaced.ToString();
            return result;
        }
    }
}
