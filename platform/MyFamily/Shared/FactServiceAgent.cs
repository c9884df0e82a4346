using System;
using System.IO;

namespace MyFamily.Shared
{
    /// <summary>The historical facts the program shows beside a person's facts (a timeline of world events).</summary>
    public static class FactServiceAgent
    {
        /// <summary>The file of historical facts, kept with the program's data; a backup may hold a copy.</summary>
        public static readonly string _historicalFactsPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "FTM", "HistoricalFacts.xml");
    }
}
