using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace FTM.Research.Properties
{
    /// <summary>The user settings of the research workspace.</summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>The user's favorite web sites, one a line: the name, a tab, then the URL.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string PersonalFavoriteSites
        {
            get { return (string)this[nameof(PersonalFavoriteSites)]; }
            set { this[nameof(PersonalFavoriteSites)] = value; }
        }

        public List<FavoriteSite> GetPersonalFavoriteSites()
        {
            return (PersonalFavoriteSites ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Split('\t'))
                .Where(parts => parts.Length == 2)
                .Select(parts => new FavoriteSite { Name = parts[0], URL = parts[1] })
                .ToList();
        }
    }

    /// <summary>A web site the user keeps among the favorites of the research workspace.</summary>
    public class FavoriteSite
    {
        public string Name { get; set; }

        public string URL { get; set; }
    }
}
