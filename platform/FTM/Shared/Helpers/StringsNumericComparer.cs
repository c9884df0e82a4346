using System;

namespace FTM.Shared.Helpers
{
    /// <summary>Natural order of strings: runs of digits compare by value, so "Tree 2" comes before "Tree 10".</summary>
    public static class StringsNumericComparer
    {
        /// <summary>Negative, zero or positive as a comes before, with or after b; case is ignored, null comes first.</summary>
        public static int NumericCompare(string a, string b)
        {
            if (a == null || b == null)
                return (a == null ? 0 : 1) - (b == null ? 0 : 1);
            int i = 0, j = 0;
            while (i < a.Length && j < b.Length)
            {
                if (char.IsDigit(a[i]) && char.IsDigit(b[j]))
                {
                    int startA = i, startB = j;
                    while (i < a.Length && char.IsDigit(a[i])) i++;
                    while (j < b.Length && char.IsDigit(b[j])) j++;
                    string numberA = a.Substring(startA, i - startA).TrimStart('0'), numberB = b.Substring(startB, j - startB).TrimStart('0');
                    var result = numberA.Length != numberB.Length ? numberA.Length - numberB.Length : string.CompareOrdinal(numberA, numberB);
                    if (result != 0)
                        return result;
                }
                else
                {
                    var result = string.Compare(a[i].ToString(), b[j].ToString(), StringComparison.CurrentCultureIgnoreCase);
                    if (result != 0)
                        return result;
                    i++;
                    j++;
                }
            }

            return (a.Length - i) - (b.Length - j);
        }
    }
}
