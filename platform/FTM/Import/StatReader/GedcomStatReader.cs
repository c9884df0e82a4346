/*
 * Scans a GEDCOM file line by line without building any records, counting the individual records
 * and FILE tags and taking the name and sex of the first individual. Parse resets every result
 * property before reading, so it can be called again and should be called before the properties
 * are read. Only the first INDI record is examined for NAME and SEX; the flag that marks it is
 * cleared at the next level-0 line.
 */
using System;
using System.IO;
using FTM.Services;

namespace FTM.Import.StatReader
{
    /// <summary>
    /// Reads the summary of a GEDCOM file without importing it: the number of individuals and of
    /// media files, and the first individual, whom GEDCOM files put first as the root person.
    /// </summary>
    public class GedcomStatReader
    {
        private readonly string _path;

        public GedcomStatReader(string path)
        {
            _path = path;
        }

        public int Peoples { get; private set; }

        public int Files { get; private set; }

        public string HomePerson { get; private set; }

        public SexType HomePersonSex { get; private set; }

        public void Parse()
        {
            // Reset so that a second call does not add to the counts of the first.
            Peoples = 0;
            Files = 0;
            HomePerson = null;
            HomePersonSex = SexType.Unknown;

            bool inFirstPerson = false;
            // The second argument lets StreamReader pick the encoding from a byte order mark, if
            // the file has one.
            using (var reader = new StreamReader(_path, true))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // At most three parts: level, tag or cross-reference, and the rest. "0 @I1@
                    // INDI" gives ["0","@I1@","INDI"], and "1 NAME John /Smith/" gives
                    // ["1","NAME","John /Smith/"].
                    string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length < 2)
                        continue;

                    string level = parts[0];
                    if (level == "0")
                    {
                        inFirstPerson = false;
                        // A level-0 line counts as an individual only if it has a cross-reference
                        // and the INDI tag. The flag is true only for the first such record.
                        if (parts.Length == 3 && parts[1].StartsWith("@") && parts[2].Trim() == "INDI")
                        {
                            Peoples++;
                            inFirstPerson = Peoples == 1;
                        }
                        continue;
                    }

                    string tag = parts[1];
                    string value = parts.Length == 3 ? parts[2].Trim() : string.Empty;
                    // FILE is counted at any level and in any record, not just in the first
                    // person's record.
                    if (tag == "FILE")
                    {
                        Files++;
                    }
                    else if (inFirstPerson && level == "1" && tag == "NAME" && HomePerson == null)
                    {
                        // Only the first NAME is taken. "John /Smith/" becomes "John  Smith "
                        // after the slashes are replaced, then "John Smith " after the double
                        // space is collapsed, and "John Smith" after trimming.
                        HomePerson = value.Replace("/", " ").Replace("  ", " ").Trim();
                    }
                    else if (inFirstPerson && level == "1" && tag == "SEX")
                    {
                        // Case-insensitive mapping: "M…" gives Male and "F…" gives Female. A value
                        // starting with "U", or an empty value, gives Unknown, and any other value
                        // such as "X" gives Other. A later SEX line overwrites an earlier one.
                        HomePersonSex = value.StartsWith("M", StringComparison.OrdinalIgnoreCase) ? SexType.Male
                            : value.StartsWith("F", StringComparison.OrdinalIgnoreCase) ? SexType.Female
                            : value.Length > 0 && !value.StartsWith("U", StringComparison.OrdinalIgnoreCase) ? SexType.Other
                            : SexType.Unknown;
                    }
                }
            }
        }
    }
}
