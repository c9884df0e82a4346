using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using FTM.Data.NextDB;
using FTM.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.Import
{
    /// <summary>How an import writes into its tree.</summary>
    public enum ImportMode
    {
        /// <summary>A file imported into a new tree.</summary>
        FileImport,

        /// <summary>Records added to the open tree.</summary>
        Normal,
        FromFTW6,
        New,
        Merge,
        Append
    }

    /// <summary>Where the imported data comes from.</summary>
    public enum ImportSource
    {
        Gedcom,
        FTW,
        FamilyTreeMaker,
        CollectionDownload
    }

    public enum ImportExceptionType
    {
        /// <summary>The file is of a format or version that this program cannot read.</summary>
        UnsupportedVersion
    }

    /// <summary>An import that cannot go on; the import dialogs tell the user by its Type.</summary>
    public class ImportException : Exception
    {
        public ImportException(ImportExceptionType type, string message)
            : base(message)
        {
            Type = type;
        }

        public ImportExceptionType Type { get; }
    }

    /// <summary>What the progress dialog shows before an import starts: "key|flags|label|value" lines.</summary>
    public class ImportPreviewInfo
    {
        public string Title { get; set; }

        public int Maximum { get; set; }

        public string[] Labels { get; set; }
    }

    /// <summary>The counts of a finished import, for the summary dialog and the log.</summary>
    public class ImportSummaryInfo
    {
        public string ImportFileName { get; set; }

        public string DatabaseFilename { get; set; }

        public string LogFilename { get; set; }

        public int NumIndividuals { get; set; }

        public int NumFamilies { get; set; }

        public int NumSources { get; set; }

        public int NumMedia { get; set; }

        public int NumRecords { get; set; }

        public int NumErrors { get; set; }

        /// <summary>The time the import took, in seconds.</summary>
        public double ImportTime { get; set; }

        public TimeSpan Timespan { get; set; }
    }

    /// <summary>
    /// Reads a file of another format into a tree. The dialogs call InitImport, GetImportPreviewInfo and then
    /// DoImport on a worker thread; the provider reports its progress and counts through its events and keeps
    /// a log of what it could not import beside the tree file.
    /// </summary>
    public abstract class ImportProvider
    {
        private readonly Stopwatch _stopwatch = new Stopwatch();
        private StreamWriter _log;
        private int _individuals;
        private int _families;
        private int _sources;
        private int _media;
        private int _other;
        private int _errors;

        protected ImportProvider(string fileToImport)
        {
            ImportFileName = fileToImport;
        }

        /// <summary>Raised when the file has been read through, with the number of records to import.</summary>
        public event EventHandler<EventArgs<int>> PreProcessingCompleted;

        public event EventHandler IncrementRecordsProcessed;

        public event EventHandler<EventArgs<int>> RecordsProcessed;

        public event EventHandler<EventArgs<int>> RecordsToProcessUpdated;

        public event EventHandler<EventArgs<int>> IncrementedErrors;

        public event EventHandler<EventArgs<int>> IncrementedIndividuals;

        public event EventHandler<EventArgs<int>> IncrementedFamilies;

        public event EventHandler<EventArgs<int>> IncrementedSources;

        public event EventHandler<EventArgs<int>> IncrementedMedia;

        public event EventHandler<EventArgs<int>> IncrementedOther;

        /// <summary>Raised at the end of DoImport: true when the import went through.</summary>
        public event Action<bool> ImportHasBeenCompleted;

        public string ImportFileName { get; }

        /// <summary>The tree file the import writes (its log goes beside it).</summary>
        public string DatabaseFilename { get; set; }

        public ImportSource ImportSource { get; protected set; }

        /// <summary>The provider reads the whole file before it imports (PreProcessingCompleted ends that).</summary>
        public bool PerformsPreProcessing { get; protected set; }

        /// <summary>Set to stop the import at the next record.</summary>
        public bool IsCancelling { get; set; }

        /// <summary>Why the import failed, when it did for a reason the user must know.</summary>
        public string CriticalError { get; protected set; }

        public int HomePersonId { get; protected set; }

        public int CurrentPersonId { get; protected set; }

        /// <summary>Some imported fact has media of its own.</summary>
        public bool HasFactMedia { get; protected set; }

        /// <summary>The records processed so far.</summary>
        public int NumItems { get; private set; }

        public string LogFilename { get; private set; }

        public bool IsLogOpen => _log != null;

        protected IFtmDatabaseNext Db { get; private set; }

        /// <summary>Readies the import into db; openLog starts the log ("tree name.log" beside the tree).</summary>
        public virtual bool InitImport(ImportMode mode, IFtmDatabaseNext db, IDataService dataService, bool openLog = false)
        {
            Db = db;
            if (openLog && !string.IsNullOrEmpty(DatabaseFilename))
            {
                LogFilename = Path.ChangeExtension(DatabaseFilename, ".log");
                _log = new StreamWriter(LogFilename, false);
                WriteLog(string.Format(ImportStrings.LogHeader, ImportFileName, DatabaseFilename, DateTime.Now));
                WriteLog();
            }

            return true;
        }

        public abstract ImportPreviewInfo GetImportPreviewInfo();

        /// <summary>Imports the file; false when it was cancelled or failed (CriticalError tells why).</summary>
        public bool DoImport(CancellationToken cancellationToken)
        {
            _stopwatch.Restart();
            var done = false;
            try
            {
                done = Import(cancellationToken) && !IsCancelling && !cancellationToken.IsCancellationRequested;
            }
            finally
            {
                _stopwatch.Stop();
                FlushLog();
                ImportHasBeenCompleted?.Invoke(done);
            }

            return done;
        }

        public ImportSummaryInfo GetImportSummaryInfo()
        {
            return new ImportSummaryInfo
            {
                ImportFileName = ImportFileName,
                DatabaseFilename = DatabaseFilename,
                LogFilename = LogFilename,
                NumIndividuals = _individuals,
                NumFamilies = _families,
                NumSources = _sources,
                NumMedia = _media,
                NumRecords = NumItems,
                NumErrors = _errors,
                ImportTime = _stopwatch.Elapsed.TotalSeconds,
                Timespan = _stopwatch.Elapsed
            };
        }

        /// <summary>Ends the import; after a failure (success false) the log is closed too.</summary>
        public virtual void Cleanup(bool success)
        {
            if (!success)
            {
                CloseLog();
            }
        }

        public void WriteLog(string text = "")
        {
            _log?.WriteLine(text);
        }

        public void FlushLog()
        {
            _log?.Flush();
        }

        public void CloseLog()
        {
            _log?.Dispose();
            _log = null;
        }

        /// <summary>Does the work of DoImport.</summary>
        protected abstract bool Import(CancellationToken cancellationToken);

        protected void OnPreProcessingCompleted(int records)
        {
            PreProcessingCompleted?.Invoke(this, new EventArgs<int>(records));
        }

        protected void OnRecordProcessed()
        {
            NumItems++;
            IncrementRecordsProcessed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Imports each record; false when the import is cancelled.</summary>
        protected bool Each<T>(IEnumerable<T> records, Action<T> import, CancellationToken cancellationToken)
        {
            foreach (var record in records)
            {
                if (IsCancelling || cancellationToken.IsCancellationRequested)
                {
                    return false;
                }

                import(record);
                OnRecordProcessed();
            }

            return true;
        }

        protected void OnError(string message)
        {
            WriteLog(message);
            IncrementedErrors?.Invoke(this, new EventArgs<int>(++_errors));
        }

        protected void OnIndividual() => IncrementedIndividuals?.Invoke(this, new EventArgs<int>(++_individuals));

        protected void OnFamily() => IncrementedFamilies?.Invoke(this, new EventArgs<int>(++_families));

        protected void OnSource() => IncrementedSources?.Invoke(this, new EventArgs<int>(++_sources));

        protected void OnMedia() => IncrementedMedia?.Invoke(this, new EventArgs<int>(++_media));

        protected void OnOther() => IncrementedOther?.Invoke(this, new EventArgs<int>(++_other));
    }
}
