// Replaces: the FamilySearch family tree (a server). Its people are kept as JSON files, one a person
// ("person-<ID>.json"), in a folder on this machine that the FTM_FS_STORE environment variable names.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace FTM.Communication
{
    /// <summary>A person of the FamilySearch tree: names, sex, facts, source titles and the IDs of the people linked to them.</summary>
    public class FamilySearchPerson
    {
        public string Id { get; set; }

        public string GivenName { get; set; }

        public string Surname { get; set; }

        /// <summary>"Male", "Female" or "Unknown".</summary>
        public string Gender { get; set; }

        public List<FamilySearchFact> Facts { get; set; } = new List<FamilySearchFact>();

        public List<string> Sources { get; set; } = new List<string>();

        public List<string> Parents { get; set; } = new List<string>();

        public List<string> Spouses { get; set; } = new List<string>();

        public List<string> Children { get; set; } = new List<string>();

        [JsonIgnore]
        public string FullName => ((GivenName ?? string.Empty) + " " + (Surname ?? string.Empty)).Trim();
    }

    /// <summary>A fact of a person: its type ("Birth", "Death", "Residence"...), date, place and text.</summary>
    public class FamilySearchFact
    {
        public string Type { get; set; }

        public string Date { get; set; }

        public string Place { get; set; }

        public string Value { get; set; }
    }

    /// <summary>The FamilySearch tree, kept in a folder.</summary>
    public static class FamilySearchStore
    {
        /// <summary>The store's folder: FTM_FS_STORE, or FamilySearch under the user's local application data.</summary>
        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("FTM_FS_STORE");
                return string.IsNullOrEmpty(folder)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FTM", "FamilySearch")
                    : folder;
            }
        }

        /// <summary>The person of that ID, or null when the tree has none.</summary>
        public static FamilySearchPerson Get(string id)
        {
            if (string.IsNullOrWhiteSpace(id) || id.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return null;
            }

            string path = Path.Combine(Folder, "person-" + id.Trim().ToUpperInvariant() + ".json");
            return File.Exists(path) ? JsonConvert.DeserializeObject<FamilySearchPerson>(File.ReadAllText(path)) : null;
        }

        /// <summary>Adds or replaces the person.</summary>
        public static void Save(FamilySearchPerson person)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, "person-" + person.Id.ToUpperInvariant() + ".json"), JsonConvert.SerializeObject(person, Formatting.Indented));
        }
    }
}
