using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
    public enum NameParseError
    {
        None,

        /// <summary>Slashes that do not enclose one surname ("John /Smith").</summary>
        SurnameMarks
    }

    /// <summary>A person's name in parts; Text is the stored form "Given /Surname/ Suffix".</summary>
    public sealed class PersonName : IPersonName
    {
        private static readonly string[] Titles = { "Dr", "Rev", "Mr", "Mrs", "Ms", "Miss", "Sir", "Dame", "Capt", "Col", "Lt", "Sgt", "Prof", "Hon" };
        private static readonly string[] Suffixes = { "Jr", "Sr", "II", "III", "IV", "V" };
        private static readonly Regex Nickname = new Regex("\"(?<n>[^\"]+)\"|\\((?<n>[^)]+)\\)");

        public PersonName(string givenName, string familyName, string suffix)
        {
            GivenName = givenName ?? string.Empty;
            FamilyName = familyName ?? string.Empty;
            Suffix = suffix ?? string.Empty;
        }

        public string GivenName { get; }

        public string FamilyName { get; }

        public string Suffix { get; }

        public string NameSuffix => Suffix;

        public string Text => (GivenName + " /" + FamilyName + "/ " + Suffix).Trim();

        /// <summary>
        /// The name typed in a name box: the last word is the surname unless slashes mark it, a closing Jr./Sr./III is the
        /// suffix. The fixes take a leading title (Dr., Rev.) and a nickname in quotes or brackets out of the name as
        /// facts of their own. Null for an empty text.
        /// </summary>
        public static PersonName Parse(string text, out Dictionary<FactTypeID, string> fixes, out NameParseError error)
        {
            fixes = new Dictionary<FactTypeID, string>();
            error = NameParseError.None;
            text = text ?? string.Empty;
            Match nick = Nickname.Match(text);
            if (nick.Success)
            {
                fixes[FactTypeID.Nickname] = nick.Groups["n"].Value.Trim();
                text = text.Remove(nick.Index, nick.Length);
            }

            List<string> words = Regex.Split(text.Replace("/", " / "), @"\s+").Where(w => w.Length > 0).ToList();
            if (words.Count > 1 && Titles.Contains(words[0].TrimEnd('.'), StringComparer.OrdinalIgnoreCase))
            {
                fixes[FactTypeID.Title] = words[0];
                words.RemoveAt(0);
            }

            int first = words.IndexOf("/"), last = words.LastIndexOf("/");
            if (first >= 0 && (first == last || words.Skip(first + 1).Take(last - first - 1).Contains("/")))
            {
                error = NameParseError.SurnameMarks;
                words.RemoveAll(w => w == "/");
                first = -1;
            }

            if (words.Count == 0)
                return null;
            if (first >= 0)
            {
                return new PersonName(string.Join(" ", words.Take(first)), string.Join(" ", words.Skip(first + 1).Take(last - first - 1)),
                    string.Join(" ", words.Skip(last + 1)));
            }

            string suffix = words.Count > 2 && Suffixes.Contains(words[words.Count - 1].TrimEnd('.', ','), StringComparer.OrdinalIgnoreCase) ? words[words.Count - 1] : string.Empty;
            if (suffix.Length > 0)
                words.RemoveAt(words.Count - 1);
            string family = words.Count > 1 ? words[words.Count - 1].TrimEnd(',') : string.Empty;
            return new PersonName(string.Join(" ", words.Take(words.Count - (family.Length > 0 ? 1 : 0))), family, suffix);
        }

        public string ToString(string format) => ToString();

        public string ToString(IFormatProvider formatProvider) =>
            (formatProvider?.GetFormat(typeof(ICustomFormatter)) as ICustomFormatter)?.Format(null, this, formatProvider) ?? ToString();

        public override string ToString() => string.Join(" ", new[] { GivenName, FamilyName, Suffix }.Where(p => p.Length > 0));
    }
}
