using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MyFamily.Shared.Interfaces;

namespace FTM.Shared
{
    /// <summary>Small helpers shared by the program's modules.</summary>
    public static class Utils
    {
        /// <summary>The text with each word capitalized ("call number" gives "Call Number").</summary>
        public static string ToProper(this string text)
        {
            return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text ?? string.Empty);
        }

        /// <summary>Whether a person of a sync's changes has any: new or deleted, or a fact, citation, note or (includeRelationships) relationship the sync changes.</summary>
        public static bool SyncPersonHasChanges(FTM.Sync.Data.Person person, bool includeRelationships, FTM.Sync.Data.Project changes = null, Func<FTM.Sync.Data.Relationship, bool> isRelationshipChanged = null)
        {
            bool Changed(FTM.Sync.Data.Identity identity) => identity != null && identity.Operation != FTM.Sync.Data.OperationType.None && identity.Operation != FTM.Sync.Data.OperationType.Nothing;
            return person.Operation == FTM.Sync.Data.OperationType.Add || person.Operation == FTM.Sync.Data.OperationType.Delete
                || person.Facts.Any(Changed) || person.Citations.Any(Changed) || Changed(person.Note) || Changed(person.ResearchNote)
                || includeRelationships && person.Relationships.Any(isRelationshipChanged ?? Changed);
        }

        /// <summary>What the sync does to the citation of the fact (citation: the person's citation that supports it; None when there is none).</summary>
        public static FTM.Sync.Data.OperationType SyncGetFactCitationRef(FTM.Sync.Data.Fact fact, FTM.Sync.Data.Person person, out FTM.Sync.Data.Citation citation)
        {
            citation = person.Citations.FirstOrDefault(c => c.References.Any(r => r.FactId == fact.Id || !string.IsNullOrEmpty(r.AmtId) && r.AmtId == fact.AmtId));
            return citation?.Operation ?? FTM.Sync.Data.OperationType.None;
        }

        /// <summary>The two texts (plain or RTF) as one plain text, the second after the first (on a new line, or after a space).</summary>
        public static string RtfAppend(string first, string second, bool newLine)
        {
            string Plain(string text) => text != null && text.Contains("rtf1") ? MyFamily.Shared.Data.RtfUtils.RtfToText(text, false) : text ?? string.Empty;
            string a = Plain(first), b = Plain(second);
            return a.Length == 0 ? b : b.Length == 0 ? a : a + (newLine ? Environment.NewLine : " ") + b;
        }

        /// <summary>Opens the page in the user's browser.</summary>
        public static void OpenUrlInBrowser(this string url)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
        }

        /// <summary>The program's language, as its locale ID.</summary>
        public static int GetLocalization()
        {
            return System.Globalization.CultureInfo.CurrentUICulture.LCID;
        }

        /// <summary>
        /// A sex stored as text (its name, its number, or M/F) as a Sex; anything else is Unknown.
        /// </summary>
        public static Sex TranslateSex(string sex)
        {
            if (string.IsNullOrWhiteSpace(sex))
                return Sex.Unknown;

            sex = sex.Trim();
            if (string.Equals(sex, "M", StringComparison.OrdinalIgnoreCase))
                return Sex.Male;
            if (string.Equals(sex, "F", StringComparison.OrdinalIgnoreCase))
                return Sex.Female;
            return Enum.TryParse(sex, true, out Sex result) && Enum.IsDefined(typeof(Sex), result) ? result : Sex.Unknown;
        }

        // Characters a file name may hold that the program still keeps out of the names it makes.
        private static readonly char[] ExtraFileNameChars = { '#', '%', '&', ';', '{', '}', '~' };

        /// <summary>A folder the program may always write to: the user's documents folder.</summary>
        public static string GetAllowedSpecialFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        /// <summary>Whether a file can be made in the folder: makes one and deletes it; when it cannot, tells the user so.</summary>
        public static bool TestFileCreation(string folder)
        {
            try
            {
                string file = Path.Combine(folder, Path.GetRandomFileName());
                File.Create(file).Close();
                File.Delete(file);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                MessageBox.Show(string.Format(GlobalStrings.CannotCreateAFileInBecauseYouDoNotHaveRightsInThatDirectory, folder),
                    GlobalStrings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>The free bytes, for this user, of the drive that holds the path.</summary>
        public static ulong AvailableDiskSpace(string path)
        {
            return (ulong)new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))).AvailableFreeSpace;
        }

        public static bool IsOSVistaOrNewer()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;
        }

        /// <summary>Records what the user does with the program in the trace source "FTM.Instrumentation" (off unless the configuration turns it on).</summary>
        public static class InstrumentationTracer
        {
            private static readonly TraceSource Source = new TraceSource("FTM.Instrumentation", SourceLevels.Off);

            /// <summary>The configuration turned the tracing on.</summary>
            public static bool InstrumentationOn => Source.Switch.Level != SourceLevels.Off;

            public static void TraceEvent(TraceEventType eventType, int id, string message, object data = null)
            {
                if (data == null)
                    Source.TraceEvent(eventType, id, message);
                else
                    Source.TraceData(eventType, id, message, data);
            }
        }

        /// <summary>Starts count tasks that each run the action (which takes its work from a shared queue); the caller waits for them.</summary>
        public static System.Threading.Tasks.Task[] RunParallelTasksWithAction(Action action, int count)
        {
            return Enumerable.Range(0, Math.Max(1, count)).Select(_ => System.Threading.Tasks.Task.Factory.StartNew(action, System.Threading.Tasks.TaskCreationOptions.LongRunning)).ToArray();
        }

        /// <summary>The end (exclusive) of the batch of count items from start, within total.</summary>
        public static int GetEndItem(int start, int count, int total)
        {
            return Math.Min(start + count, total);
        }

        /// <summary>The path of a file of that name and extension in the folder that does not exist yet: "name.ext" (unless allowZeroEnd is false), else "name-1.ext", "name-2.ext"...</summary>
        public static string FindNextAvailableFileName(string folder, string name, string extension, string separator = "-", bool allowZeroEnd = true)
        {
            string path = Path.Combine(folder, name + (allowZeroEnd ? string.Empty : separator + 1) + extension);
            for (int n = allowZeroEnd ? 1 : 2; File.Exists(path); n++)
            {
                path = Path.Combine(folder, name + separator + n + extension);
            }

            return path;
        }

        public static string GetComputerName()
        {
            return Environment.MachineName;
        }

        /// <summary>Opens the tree file in another run of the program (relinkPath: the file its cloud backup is to be linked to).</summary>
        public static void StartFTMFileInNewProcess(string filePath, string relinkPath)
        {
            Process.Start(System.Windows.Forms.Application.ExecutablePath, "\"" + filePath + "\"" + (string.IsNullOrEmpty(relinkPath) ? string.Empty : " \"" + relinkPath + "\""));
        }

        /// <summary>Copies the folder's files and subfolders into the target folder (made when missing), replacing files of the same name.</summary>
        public static void CopyFolder(string sourceFolder, string targetFolder)
        {
            Directory.CreateDirectory(targetFolder);
            foreach (string file in Directory.GetFiles(sourceFolder))
                File.Copy(file, Path.Combine(targetFolder, Path.GetFileName(file)), true);
            foreach (string folder in Directory.GetDirectories(sourceFolder))
                CopyFolder(folder, Path.Combine(targetFolder, Path.GetFileName(folder)));
        }

        /// <summary>As above, also skipping the paths in reserved; alwaysNumber starts at "name-1"; isTaken says of a path whether it is taken too.</summary>
        public static string FindNextAvailableFileName(string folder, string name, string extension, string separator, System.Collections.Generic.ICollection<string> reserved,
            bool alwaysNumber, Func<string, bool> isTaken)
        {
            string path = alwaysNumber ? Path.Combine(folder, name + separator + 1 + extension) : Path.Combine(folder, name + extension);
            for (int n = alwaysNumber ? 2 : 1; File.Exists(path) || reserved?.Contains(path) == true || isTaken?.Invoke(path) == true; n++)
            {
                path = Path.Combine(folder, name + separator + n + extension);
            }

            return path;
        }

        /// <summary>A path of a file that does not exist yet, in the folder of path: its name, else "name-1", "name-2"...; defaultName names a nameless file.</summary>
        public static string GetUniqueFilename(string path, Func<string> defaultName)
        {
            string name = Path.GetFileNameWithoutExtension(path);
            return FindNextAvailableFileName(Path.GetDirectoryName(path), string.IsNullOrWhiteSpace(name) ? defaultName() : name, Path.GetExtension(path));
        }

        public static string FileNameWithoutExtension(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }

        /// <summary>The path without a separator at its end (a drive's root keeps it).</summary>
        public static string PathRemoveSeparator(string path)
        {
            string trimmed = path?.TrimEnd('\\', '/');
            return string.IsNullOrEmpty(trimmed) || trimmed.EndsWith(":") ? path : trimmed;
        }

        /// <summary>Whether the folder of the file exists; createIfDirNotExists makes it (failing as Directory.CreateDirectory fails).</summary>
        public static bool CheckIfPathForFileExists(string filePath, bool createIfDirNotExists)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
            if (!Directory.Exists(folder) && createIfDirNotExists)
            {
                Directory.CreateDirectory(folder);
            }

            return Directory.Exists(folder);
        }

        /// <summary>Whether the program runs in English, or in the other language given (e.g. "de").</summary>
        public static bool CurrentLangIsEnglish(string otherLanguage)
        {
            string language = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return language == "en" || language == otherLanguage;
        }

        /// <summary>The program's help file, beside the program.</summary>
        public static string GetHelpFilePath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", "FTM.chm");
        }

        /// <summary>Whether the name can stand as a file name: not empty, and none of the characters a file name cannot hold.</summary>
        public static bool IsFileNameValid(string name)
        {
            return !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && name.IndexOfAny(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) < 0;
        }

        /// <summary>
        /// The name made fit for a file name of at most maxLength characters: each character a file name
        /// cannot hold (and, with extraClean, each one the program keeps out) becomes "_". replacements
        /// lists the characters replaced, empty when the name was kept.
        /// </summary>
        public static string CleanFileName2(string name, int maxLength, out string replacements, bool extraClean = false)
        {
            var bad = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' });
            if (extraClean)
                bad = bad.Concat(ExtraFileNameChars);
            var badSet = bad.ToList();

            var cleaned = new StringBuilder();
            var replaced = new StringBuilder();
            foreach (char c in name ?? string.Empty)
            {
                if (badSet.Contains(c))
                {
                    cleaned.Append('_');
                    if (replaced.ToString().IndexOf(c) < 0)
                        replaced.Append(c);
                }
                else
                {
                    cleaned.Append(c);
                }
            }

            string result = cleaned.Length > maxLength ? cleaned.ToString(0, maxLength) : cleaned.ToString();
            replacements = replaced.ToString();
            return result;
        }
    }
}
