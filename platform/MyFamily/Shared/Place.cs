using System;
using System.Linq;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
    /// <summary>A place name in its parts, from the smallest (Geo3, the town) to the country.</summary>
    public class PlaceName
    {
        public string Geo3 { get; set; }

        public string Geo2 { get; set; }

        public string Geo1 { get; set; }

        public string Country { get; set; }

        public override string ToString() => string.Join(", ", new[] { Geo3, Geo2, Geo1, Country }.Where(p => !string.IsNullOrEmpty(p)));
    }

    /// <summary>A place of a fact, by its name (a place not in the tree: ID 0).</summary>
    public class Place : IPlace
    {
        public Place()
        {
        }

        public Place(PlaceName name)
        {
            Name = name;
        }

        public PlaceName Name { get; set; }

        PlaceID IPlace.ID => 0;

        string IPlace.Name => ToString();

        public override string ToString() => Name?.ToString() ?? string.Empty;
    }

    public static class PlaceNameExtensions
    {
        /// <summary>The parts of a place as the tree stores it ("Town, County, State, Country"; the last part is the country).</summary>
        public static PlaceName DecodePlaceName(this string text)
        {
            var parts = (text ?? string.Empty).Split(',').Select(p => p.Trim()).Reverse().ToArray();
            string Part(int i) => i < parts.Length ? parts[i] : null;
            return new PlaceName { Country = Part(0), Geo1 = Part(1), Geo2 = Part(2), Geo3 = parts.Length > 3 ? string.Join(", ", parts.Skip(3).Reverse()) : null };
        }
    }
}
