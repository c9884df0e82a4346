using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FTM.Shared;

namespace InLib
{
    /// <summary>
    /// backup.ini, which a tree backup holds in the tree's media folder: the tree file and media folder
    /// it was made from, and the extras the backup holds (media, historical facts, web favorites, sync).
    /// </summary>
    public class BackupIniProperties
    {
        private readonly Dictionary<string, Dictionary<string, string>> _sections = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>The value of a key of a section; null when there is none.</summary>
        public string this[string section, string key]
        {
            get => _sections.TryGetValue(section, out var values) && values.TryGetValue(key, out var value) ? value : null;
            private set
            {
                if (!_sections.TryGetValue(section, out var values))
                    _sections.Add(section, values = new Dictionary<string, string>());
                values[key] = value;
            }
        }

        /// <summary>Reads the sections of an ini text ("[Section]" lines, then "Key=Value" lines).</summary>
        public static BackupIniProperties Load(TextReader reader)
        {
            var ini = new BackupIniProperties();
            string section = string.Empty, line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2);
                else if (equals > 0)
                    ini[section, line.Substring(0, equals)] = line.Substring(equals + 1);
            }

            return ini;
        }

        /// <summary>The tree file's name, its media folder and the time of the backup.</summary>
        public void ProcessMainSection(string treeFileName, string mediaDirectory)
        {
            this["Main", "FileName"] = Path.GetFileName(treeFileName);
            this["Main", "MediaDirectory"] = mediaDirectory;
            this["Main", "Date"] = DateTime.Now.ToString("s");
        }

        public void ProcessMediaOption()
        {
            this["Media", "Included"] = "1";
        }

        public void ProcessHistoricalFactsOption(string historicalFactsPath)
        {
            this["HistoricalFacts", "FileName"] = Path.GetFileName(historicalFactsPath);
        }

        /// <summary>The web favorites as name and URL pairs.</summary>
        public void ProcessWebFavoritesOption(List<KeyValuePair<string, string>> favorites)
        {
            this["WebFavorites", "Count"] = favorites.Count.ToString();
            for (int i = 0; i < favorites.Count; i++)
            {
                this["WebFavorites", "Name" + i] = favorites[i].Key;
                this["WebFavorites", "URL" + i] = favorites[i].Value;
            }
        }

        /// <summary>The tree's link to its online copy, and the sync mappings file the backup holds (empty: none).</summary>
        public void ProcessSyncOption(FtmSyncState syncState, string syncMappingsFile)
        {
            this["Sync", "FtmId"] = syncState.FtmId.ToString();
            this["Sync", "TreeId"] = syncState.TreeId.ToString();
            if (!string.IsNullOrEmpty(syncMappingsFile))
                this["Sync", "MappingsFile"] = Path.GetFileName(syncMappingsFile);
        }

        public void Save(string path)
        {
            var text = new StringBuilder();
            foreach (var section in _sections)
            {
                text.Append('[').Append(section.Key).AppendLine("]");
                foreach (var value in section.Value)
                    text.Append(value.Key).Append('=').AppendLine(value.Value);
            }

            File.WriteAllText(path, text.ToString(), Encoding.UTF8);
        }
    }
}
