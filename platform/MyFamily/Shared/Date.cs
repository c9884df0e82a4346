using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using FTM.Shared;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
    public enum DateModifier
    {
        None,
        About,
        Before,
        After
    }

    /// <summary>What is wrong with a typed date; a non-critical error leaves the date usable.</summary>
    public sealed class DateParseError
    {
        public DateParseError(string message, bool critical)
        {
            Message = message;
            Critical = critical;
        }

        public string Message { get; }

        public bool Critical { get; }

        public override string ToString() => Message;
    }

    /// <summary>A date as genealogy records give it: a year, with or without month and day, maybe approximate ("Abt. 1850").</summary>
    public sealed class Date : IDate
    {
        internal static readonly string[] MonthNames = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
        private static readonly string[] ModifierNames = { string.Empty, "Abt.", "Bef.", "Aft." };
        private static readonly Regex ModifierPattern = new Regex(
            @"^(?:(?<a>abt|about|circa|ca|c|est)|(?<b>bef|before)|(?<f>aft|after))\.?\s+(?<rest>.+)$", RegexOptions.IgnoreCase);

        public Date(DateModifier modifier, int year, int month = 0, int day = 0)
        {
            Modifier = modifier;
            Year = year;
            Month = month;
            Day = day;
        }

        public DateModifier Modifier { get; }

        public int Year { get; }

        /// <summary>1 to 12; 0 when not known.</summary>
        public int Month { get; }

        /// <summary>0 when not known.</summary>
        public int Day { get; }

        /// <summary>
        /// "1 Mar 1950", "March 1, 1950", "Mar 1950", "1950", "3/1/1950" (in the culture's order), each maybe led by
        /// abt/bef/aft. Null for an empty text; a text that is no date gives a critical error, a date to come a
        /// non-critical one.
        /// </summary>
        public static Date Parse(string text, out DateParseError error)
        {
            var parsed = DateExtensions.ParsedDates.GetOrAdd(text ?? string.Empty, t => Tuple.Create(ParseText(t, out DateParseError e), e));
            error = parsed.Item2;
            return parsed.Item1;
        }

        private static Date ParseText(string text, out DateParseError error)
        {
            error = null;
            string rest = (text ?? string.Empty).Trim();
            if (rest.Length == 0)
                return null;

            DateModifier modifier = DateModifier.None;
            Match m = ModifierPattern.Match(rest);
            if (m.Success)
            {
                modifier = m.Groups["a"].Success ? DateModifier.About : m.Groups["b"].Success ? DateModifier.Before : DateModifier.After;
                rest = m.Groups["rest"].Value;
            }

            Date date = ParseCore(modifier, rest);
            if (date == null)
                error = new DateParseError(string.Format(GlobalStrings.DateNotRecognized, text.Trim()), true);
            else if (new DateTime(date.Year, Math.Max(date.Month, 1), Math.Max(date.Day, 1)) > DateTime.Today)
                error = new DateParseError(string.Format(GlobalStrings.DateInFuture, date), false);
            return date;
        }

        private static Date ParseCore(DateModifier modifier, string text)
        {
            string[] parts = Regex.Split(text, @"[\s,./-]+").Where(p => p.Length > 0).ToArray();
            int month = 0;
            var numbers = parts.Where(p => !IsMonth(p, ref month)).ToList();
            if (numbers.Count + (month > 0 ? 1 : 0) != parts.Length || !numbers.All(n => n.All(char.IsDigit)))
                return null;

            if (month == 0 && numbers.Count == 3)
            {
                return DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime exact)
                    ? new Date(modifier, exact.Year, exact.Month, exact.Day) : null;
            }

            // The year is the last number; a day needs a month name.
            if (numbers.Count == 0 || numbers.Count > (month > 0 ? 2 : 1))
                return null;
            int year = int.Parse(numbers[numbers.Count - 1], CultureInfo.InvariantCulture);
            int day = numbers.Count == 2 ? int.Parse(numbers[0], CultureInfo.InvariantCulture) : 0;
            if (year < 1 || year > 9999 || day > (month > 0 ? DateTime.DaysInMonth(year, month) : 0))
                return null;
            return new Date(modifier, year, month, day);
        }

        private static bool IsMonth(string word, ref int month)
        {
            if (word.Length < 3 || !word.All(char.IsLetter))
                return false;
            int index = Array.FindIndex(MonthNames, name => word.StartsWith(name, StringComparison.OrdinalIgnoreCase));
            if (index < 0 || month > 0)
                return false;
            month = index + 1;
            return true;
        }

        public int CompareTo(IDate other)
        {
            var date = (Date)other;
            return Year != date.Year ? Year.CompareTo(date.Year) : Month != date.Month ? Month.CompareTo(date.Month) : Day.CompareTo(date.Day);
        }

        /// <summary>The date of a text (null when it is none).</summary>
        public static Date CreateInstance(string text)
        {
            return Parse(text, out _);
        }

        /// <summary>The date of a number yyyymmdd (as the tree keeps the dates of deleted facts); null for 0.</summary>
        public static Date CreateInstance(uint value)
        {
            return value == 0 ? null : new Date(DateModifier.None, (int)(value / 10000), (int)(value / 100 % 100), (int)(value % 100));
        }

        public override string ToString()
        {
            return DateExtensions.Format(this, ModifierNames[(int)Modifier], MonthNames);
        }
    }

    public static class DateExtensions
    {
        private static readonly string[] GedcomModifiers = { string.Empty, "ABT", "BEF", "AFT" };

        /// <summary>The dates parsed so far, by their text.</summary>
        internal static readonly System.Collections.Concurrent.ConcurrentDictionary<string, Tuple<Date, DateParseError>> ParsedDates =
            new System.Collections.Concurrent.ConcurrentDictionary<string, Tuple<Date, DateParseError>>();

        /// <summary>Forgets the dates parsed so far, as a tree opens.</summary>
        public static void ClearDateHash()
        {
            ParsedDates.Clear();
        }

        /// <summary>The date as the tree stores it: GEDCOM form ("ABT 1 MAR 1950"), as imported dates are.</summary>
        public static string EncodeDate(Date date)
        {
            return date == null ? null : Format(date, GedcomModifiers[(int)date.Modifier], Date.MonthNames.Select(n => n.ToUpperInvariant()).ToArray());
        }

        internal static string Format(Date date, string modifier, string[] months)
        {
            string text = (date.Day > 0 ? date.Day + " " : string.Empty) + (date.Month > 0 ? months[date.Month - 1] + " " : string.Empty) + date.Year;
            return modifier.Length == 0 ? text : modifier + " " + text;
        }
    }
}
