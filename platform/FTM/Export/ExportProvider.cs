using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FTM.Data;
using FTM.Data.NextDB;
using FTM.Shared;
using ICSharpCode.SharpZipLib.Zip;
using MyFamily.Shared.Interfaces;
using TableID = FTM.Data.NextDB.NextDbUtil.TableID;

namespace FTM.Export
{
    /// <summary>Why the last export failed.</summary>
    public enum ExportErrorType
    {
        None,

        /// <summary>The file could not be written: no room left, no rights, or the device went away.</summary>
        farFileException,

        Unknown
    }

    /// <summary>
    /// Writes the open tree, or chosen people of it, to a file: InitExport, set the options, then RunExport
    /// (on a worker thread: progress is told through the events). The file is made in a temporary folder
    /// and put in place (packed in a zip when asked) only when the export ends well; IsCancelling stops it.
    /// </summary>
    public abstract class ExportProvider
    {
        private readonly int[] _counts = new int[6];

        /// <summary>The analysis is done; the data is the number of records to write.</summary>
        public event EventHandler<EventArgs<int>> PreProcessingCompleted;

        /// <summary>One more record is written.</summary>
        public event EventHandler IncrementRecordsProcessed;

        /// <summary>The position in the current phase's range.</summary>
        public event EventHandler<EventArgs<int>> RecordsProcessed;

        public event EventHandler<EventArgs<int>> RecordsToProcessUpdated;

        /// <summary>The counters: the data is the count so far.</summary>
        public event EventHandler<EventArgs<int>> IncrementedIndividuals, IncrementedFamilies, IncrementedSources, IncrementedMedia, IncrementedOther, IncrementedErrors;

        /// <summary>The records are gathered and the file is being written; the data is the range of that phase.</summary>
        public event EventHandler<EventArgs<int>> SaveToFileStarted;

        /// <summary>The copy is being turned into the older format (FileConverter).</summary>
        public event EventHandler FileDowngradeStarted;

        /// <summary>The files are being packed; the data is the number of files.</summary>
        public event EventHandler<EventArgs<int>> ZipStarted;

        /// <summary>A kind of record is all written (the counters are final for it).</summary>
        public event EventHandler PhaseCompleted;

        /// <summary>The counters that Count raises.</summary>
        protected enum Counter
        {
            Individuals,
            Families,
            Sources,
            Media,
            Other,
            Errors
        }

        /// <summary>The extension of the kind of file asked for, without its dot ("ged", "gedz", "ftmb").</summary>
        public string FileExt { get; set; }

        /// <summary>The password of the zip package; none when empty.</summary>
        public string ZipPassword { get; set; }

        /// <summary>Packs the file in a zip even where the kind of export would not (a protected GEDCOM file).</summary>
        public bool PackToZip { get; set; }

        /// <summary>Turns an exported tree into an older format; null keeps the current one.</summary>
        public FileConverter FileConverter { get; set; }

        public bool Include2017Features { get; set; }

        public bool Include2019Features { get; set; }

        public bool ExportHighResolutionImages { get; set; }

        /// <summary>The people to export; null exports everyone.</summary>
        public IList<IPerson> SelectedPeople { get; set; }

        /// <summary>Writes only the sources, repositories and media that the people written use.</summary>
        public bool IncludeOnlySelectedItems { get; set; }

        /// <summary>False writes living people privatized: "Living" for the given names, no facts, notes, sources or media.</summary>
        public bool IncludeLivingPeople { get; set; } = true;

        // The tree marks no fact, note or media file private, so these keep everything either way.
        public bool IncludePrivateFacts { get; set; } = true;

        public bool IncludePrivateNotes { get; set; } = true;

        public bool IncludePrivateMedia { get; set; } = true;

        /// <summary>Writes the media: links to the files in GEDCOM, the files themselves in a tree package.</summary>
        public bool IncludeMedia { get; set; } = true;

        public bool IncludePublications { get; set; } = true;

        public bool IncludeTasks { get; set; } = true;

        public bool IncludeStickyNotes { get; set; } = true;

        public bool UseWatermarkForMedia { get; set; }

        /// <summary>Set to stop the export; it then ends as failed and leaves no file.</summary>
        public bool IsCancelling { get; set; }

        /// <summary>The records written so far.</summary>
        public int NumItems { get; private set; }

        /// <summary>Whether the export analyses the tree first (PreProcessingCompleted ends that phase).</summary>
        public virtual bool PerformsPreProcessing => false;

        public ExportErrorType ExportError { get; private set; }

        protected DataManager Data { get; private set; }

        /// <summary>The file asked for.</summary>
        protected string FileName { get; private set; }

        protected bool CreateZip { get; private set; }

        /// <summary>The extension of the file written (inside the package when there is one).</summary>
        protected abstract string EntryExtension { get; }

        /// <summary>False when there is no tree or the folder of the file does not exist.</summary>
        public bool InitExport(DataManager data, string fileName, bool createZip)
        {
            Data = data;
            FileName = fileName;
            CreateZip = createZip;
            return data != null && !string.IsNullOrEmpty(fileName) && Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(fileName)));
        }

        /// <summary>Writes the file; false when it failed (ExportError tells why) or was cancelled.</summary>
        public bool RunExport()
        {
            ExportError = ExportErrorType.None;
            NumItems = 0;
            Array.Clear(_counts, 0, _counts.Length);
            var folder = FileUtils.GetNextTempDir();
            var placing = false;
            var done = false;
            try
            {
                var file = Path.Combine(folder, Path.GetFileNameWithoutExtension(FileName) + "." + EntryExtension);
                var extras = new List<KeyValuePair<string, string>>();
                if (!Write(file, extras) || IsCancelling)
                {
                    return false;
                }

                placing = true;
                if (CreateZip || PackToZip)
                {
                    Pack(file, extras);
                }
                else
                {
                    File.Copy(file, FileName, true);
                }

                done = !IsCancelling;
                return done;
            }
            catch (Exception e)
            {
                ExportError = e is IOException || e is UnauthorizedAccessException ? ExportErrorType.farFileException : ExportErrorType.Unknown;
                return false;
            }
            finally
            {
                Directory.Delete(folder, true);
                if (placing && !done && File.Exists(FileName))
                {
                    File.Delete(FileName);
                }
            }
        }

        /// <summary>
        /// Writes the export to file (named for the package entry); extras gets the other files to pack
        /// with it (file, entry name). False when cancelled.
        /// </summary>
        protected abstract bool Write(string file, List<KeyValuePair<string, string>> extras);

        /// <summary>Counts one record of a kind (errors are no record).</summary>
        protected void Count(Counter counter)
        {
            var count = ++_counts[(int)counter];
            var handler = new[] { IncrementedIndividuals, IncrementedFamilies, IncrementedSources, IncrementedMedia, IncrementedOther, IncrementedErrors }[(int)counter];
            handler.Raise(this, new EventArgs<int>(count));
            if (counter != Counter.Errors)
            {
                NumItems++;
                IncrementRecordsProcessed.Raise(this);
            }
        }

        protected void OnPreProcessingCompleted(int records)
        {
            RecordsToProcessUpdated.Raise(this, new EventArgs<int>(records));
            PreProcessingCompleted.Raise(this, new EventArgs<int>(records));
        }

        protected void OnPhaseCompleted() => PhaseCompleted.Raise(this);

        protected void OnSaveToFileStarted(int range) => SaveToFileStarted.Raise(this, new EventArgs<int>(range));

        protected void OnRecordsProcessed(int position) => RecordsProcessed.Raise(this, new EventArgs<int>(position));

        protected void OnFileDowngradeStarted() => FileDowngradeStarted.Raise(this);

        /// <summary>The IDs of the people to write: the chosen ones, or everyone.</summary>
        protected HashSet<int> PeopleToWrite()
        {
            return new HashSet<int>(SelectedPeople?.Where(person => person != null).Select(person => (int)person.ID)
                ?? Data.Db.Query("SELECT ID FROM Person").Select(row => Convert.ToInt32(row[0])));
        }

        /// <summary>
        /// The people of the set that are written privatized: with IncludeLivingPeople off, those who have
        /// no death fact and were born less than 100 years ago or have no known birth year.
        /// </summary>
        protected HashSet<int> LivingPeople(HashSet<int> people)
        {
            var living = new HashSet<int>();
            if (IncludeLivingPeople)
            {
                return living;
            }

            var rows = Data.Db.Query("SELECT Person.ID, (SELECT count(*) FROM Fact WHERE LinkTableID = @p0 AND LinkID = Person.ID AND FactTypeID = @p1), "
                + "(SELECT Date FROM Fact WHERE LinkTableID = @p0 AND LinkID = Person.ID AND FactTypeID = @p2 ORDER BY Preferred DESC LIMIT 1) FROM Person",
                TableID.PERSON, FactTypeID.Death, FactTypeID.Birth);
            foreach (var row in rows)
            {
                var year = Regex.Match(row[2] as string ?? string.Empty, @"\d{4}");
                if (people.Contains(Convert.ToInt32(row[0])) && Convert.ToInt32(row[1]) == 0
                    && (!year.Success || int.Parse(year.Value) > DateTime.Now.Year - 100))
                {
                    living.Add(Convert.ToInt32(row[0]));
                }
            }

            return living;
        }

        /// <summary>"Living /Surname/" for a stored name "Given /Surname/ suffix".</summary>
        protected static string PrivateName(string name)
        {
            var parts = (name ?? string.Empty).Split('/');
            return parts.Length > 1 ? "Living /" + parts[1] + "/" : "Living";
        }

        /// <summary>Packs the file and the extras in FileName, with ZipPassword when there is one.</summary>
        private void Pack(string file, List<KeyValuePair<string, string>> extras)
        {
            extras.Insert(0, new KeyValuePair<string, string>(file, Path.GetFileName(file)));
            ZipStarted.Raise(this, new EventArgs<int>(extras.Count));
            using (var zip = new ZipOutputStream(File.Create(FileName)))
            {
                if (!string.IsNullOrEmpty(ZipPassword))
                {
                    zip.Password = ZipPassword;
                }

                for (var i = 0; i < extras.Count && !IsCancelling; i++)
                {
                    zip.PutNextEntry(new ZipEntry(ZipEntry.CleanName(extras[i].Value)) { DateTime = File.GetLastWriteTime(extras[i].Key) });
                    using (var input = File.OpenRead(extras[i].Key))
                    {
                        input.CopyTo(zip);
                    }

                    zip.CloseEntry();
                    OnRecordsProcessed(i + 1);
                }
            }
        }
    }
}
