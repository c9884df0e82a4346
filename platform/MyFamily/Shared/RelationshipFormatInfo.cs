using System.Text.RegularExpressions;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
    /// <summary>Writes relationship natures: "n" gives the nature in words ("ImmigrationSponsor" gives "Immigration Sponsor").</summary>
    public static class RelationshipFormatInfo
    {
        public static string Format(string format, RelationshipNature nature)
        {
            return Regex.Replace(nature.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
        }
    }
}
