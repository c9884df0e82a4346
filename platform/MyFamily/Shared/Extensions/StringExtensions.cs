/*
 * Computes the edit distance by dynamic programming over two rows, so memory grows only with the
 * target's length; null counts as an empty string.
 */
using System;

namespace MyFamily.Shared.Extensions
{
    /// <summary>String helpers for name matching.</summary>
    public static class StringExtensions
    {
        /// <summary>The Levenshtein distance: the fewest one-letter inserts, deletes or changes that turn one string into the other.</summary>
        public static int EditDistanceLevenshtein(this string source, string target)
        {
            source = source ?? string.Empty;
            target = target ?? string.Empty;
            var previous = new int[target.Length + 1];
            var current = new int[target.Length + 1];
            for (var j = 0; j <= target.Length; j++)
            {
                previous[j] = j;
            }

            for (var i = 1; i <= source.Length; i++)
            {
                current[0] = i;
                for (var j = 1; j <= target.Length; j++)
                {
                    var cost = source[i - 1] == target[j - 1] ? 0 : 1;
                    // Takes the cheapest of an insert, a delete or a change, where a change is
                    // free when the letters match; "kitten" to "sitting" ends at 3.
                    current[j] = Math.Min(Math.Min(current[j - 1] + 1, previous[j] + 1), previous[j - 1] + cost);
                }

                // Swapping the rows leaves the finished row in previous, which is why the result
                // is read from there, also when source is empty.
                var swap = previous;
                previous = current;
                current = swap;
            }

            return previous[target.Length];
        }
    }
}
